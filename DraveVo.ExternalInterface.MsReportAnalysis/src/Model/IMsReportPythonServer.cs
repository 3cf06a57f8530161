using DraveVo.ExternalInterface.MsReportAnalysis.Model.Input;

namespace DraveVo.ExternalInterface.MsReportAnalysis.Model
{
    /// <summary>
    /// The analysis server at an address, which turns the prepared inputs into result tables.
    /// </summary>
    internal interface IMsReportPythonServer
    {
        string Address { get; }

        Task<MsReportAnalysisResult> GetResultForInputAsync(MsReportInputs inputObj);
    }

    /// <summary>
    /// Runs the MsReport analysis of the prepared inputs.
    /// </summary>
    internal interface IMsReportAnalysisProvider
    {
        Task<MsReportAnalysisResult> PerformAnalysisAsync(MsReportInputs inputs);
    }
}
