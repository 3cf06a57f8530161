/*
 * Base class for per-item processors over a typed data container. The public Initialize stores the
 * provider and container and then calls the subclass setup, so that setup can already use both.
 * After that, Process runs once per item, and the base Process does nothing.
 */
using DraveVo.Data.Containers;
using DraveVo.Data.Providers;

namespace DraveVo.In.ProteomeDiscoverer.Processors;

public abstract class ContainerProcessor<T>
{
    #region Public properties

    public bool IsEnabled { get; protected set; } = true;

    protected DataProvider Provider { get; private set; }

    protected DataContainer<T> Container { get; private set; }

    #endregion

    #region Public methods

    public void Initialize(DataProvider provider, DataContainer<T> container)
    {
        Provider = provider;
        Container = container;
        Initialize();
    }


    public abstract void Initialize();


    public virtual void Process(T item)
    {
    }

    #endregion
}
