// ReSharper disable once CheckNamespace
namespace DraveVo.Core.Model
{
    /// <summary>
    /// Only a wrapper to be used for visualization purposes of an analysis summary text
    /// </summary>
    public class AnalysisSummary
    {
        /// <summary>
        /// Display text only; the class carries no other analysis data.
        /// </summary>
        public string Text { get; set; }
    }
}
