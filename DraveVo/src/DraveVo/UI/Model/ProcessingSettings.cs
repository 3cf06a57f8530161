/*
 * Groups processing options: input and output file names, one nested filter, and four steps that
 * all start switched on.
 */
namespace DraveVo.UI.Model
{
    public class ProcessingSettings
    {
        public string InputFileName { get; set; }

        public string OutputFileName { get; set; }

        public bool DoImputeAreas { get; set; } = true;

        /// <summary>
        /// Get-only, so this instance is fixed and callers change its properties instead.
        /// </summary>
        public FilterSettings FilterSettings { get; } = new FilterSettings();

        public bool CreateHyperlinks { get; set; } = true;

        public bool DoQualityControl { get; set; } = true;

        public bool DoAnalysisSummary { get; set; } = true;
    }
}
