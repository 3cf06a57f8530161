/*
 * Loads a result database into the data provider. A result context is opened from the configured
 * result and view files, and a SQLite reader fills the provider using the configured samples and
 * the injected subset map.
 */
using System.Linq;
using DraveVo.Core.Configuration;
using DraveVo.Core.Model;
using DraveVo.Core.Tasks;
using DraveVo.Data.Containers;
using DraveVo.Data.Providers;
using DraveVo.In.ProteomeDiscoverer.Model;
using DraveVo.In.ProteomeDiscoverer.ORM;

namespace DraveVo.In.ProteomeDiscoverer.Tasks;

public class PdReadResultTask(SubsetMap subsetMap) : DraveVoTask
{
    #region Protected methods

    protected override async Task Process()
    {
        var configuration = DataProvider.GetData<ProcessingConfiguration>();

        // The context is disposed when Process returns, after the reader has finished loading.
        using var context = new ResultContext(
            configuration.ProteomicsResultFileName,
            configuration.ViewFileName,
            CancellationToken);
        // The as cast turns any sample that is not a PdDisplayableSampleItem into null.
        var sampleItems = configuration.Samples
            .Select(x => x as PdDisplayableSampleItem)
            .ToArray();

        var reader = new SqliteResultReader(context, sampleItems!, subsetMap);

        reader.LoadDataInto(DataProvider, CancellationToken);

        await Task.CompletedTask;
    }

    #endregion
}
