namespace DraveVo.ExternalInterface.MsReportAnalysis.Constants
{
    /// <summary>
    /// The names under which the analysis server knows its imputation methods.
    /// </summary>
    internal static class Global
    {
        public const string PercentileBasedImputationStrategyName = "percentile";
        public const string ThresholdImputationStrategyName = "gaussian";
    }
}
