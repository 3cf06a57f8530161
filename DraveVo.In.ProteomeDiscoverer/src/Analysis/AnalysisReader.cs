/*
 * Turns each sample of the study definition into a sample item that holds its single raw file and
 * is keyed by its study key.
 */
using DraveVo.Core.Analysis;
using DraveVo.In.ProteomeDiscoverer.Model;
using DraveVo.In.ProteomeDiscoverer.ORM;

namespace DraveVo.In.ProteomeDiscoverer.Analysis;

/// <summary>
/// Reads the samples of a result's study.
/// </summary>
public class AnalysisReader
{
    private readonly ResultContext context;

    public AnalysisReader(ResultContext context)
    {
        this.context = context;
    }

    /// <summary>
    /// The Select is deferred, so each enumeration builds new items, and changes made to items from
    /// an earlier pass are lost.
    /// </summary>
    public IEnumerable<PdDisplayableSampleItem> Samples =>
        context.AnalysisDefinition.StudyDefinition.Samples.Select(info =>
            new PdDisplayableSampleItem(new ProteomicsSample(info.Name, new List<string> { info.FileName }), new[] { info }, info.Key));
}
