/*
 * Local paths of the design and protein outputs, plus an optional extra folder. All are settable
 * only at initialization.
 */
namespace DraveVo.ExternalInterface.MsReportAnalysis.Model
{
    internal class MsReportAnalysisResult
    {
        public string? Design { get; init; }
        public string? Protein { get; init; }
        public string? ExtraFolder { get; init; }
    }
}
