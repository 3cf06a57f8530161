using DraveVo.Core.Analysis;
using DraveVo.Core.Model;
using DraveVo.In.ProteomeDiscoverer.ORM.Model.Analysis;

namespace DraveVo.In.ProteomeDiscoverer.Model;

/// <summary>
/// A sample of a Proteome Discoverer study with the study's entries it stands for.
/// </summary>
public class PdDisplayableSampleItem : GenericDisplayableSampleItem
{
    public PdDisplayableSampleItem(ProteomicsSample sample, IEnumerable<SampleInfo> sampleInfos, string? key = null)
        : base(key ?? sample.Name, sample)
    {
        SampleInfos = sampleInfos.ToArray();
    }

    public SampleInfo[] SampleInfos { get; }

    /// <summary>
    /// The quantification channel a TMT sample was measured in.
    /// </summary>
    public string? ChannelName => SampleInfos.FirstOrDefault()?.ChannelName;
}

/// <summary>
/// The chosen filter subset of each entity type, by the type's identifier.
/// </summary>
public class SubsetMap : Dictionary<Guid, DraveVo.In.ProteomeDiscoverer.ORM.Model.View.DataTypeSubsetDetail>
{
}
