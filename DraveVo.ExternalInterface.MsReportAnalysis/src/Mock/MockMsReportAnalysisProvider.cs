/*
 * Returns a fixed analysis result without doing any work. The inputs are ignored, and the result
 * always points at the bundled design and protein TSV files and an extra folder.
 */
using DraveVo.ExternalInterface.MsReportAnalysis.Model;
using DraveVo.ExternalInterface.MsReportAnalysis.Model.Input;

namespace DraveVo.ExternalInterface.MsReportAnalysis.Mock
{
    internal class MockMsReportAnalysisProvider : IMsReportAnalysisProvider
    {
        public async Task<MsReportAnalysisResult> PerformAnalysisAsync(MsReportInputs inputs)
        {
            // Awaits a task that is already complete, so the method keeps its async signature but
            // finishes synchronously.
            await Task.CompletedTask;

            return new MsReportAnalysisResult()
            {
                Design = "Resources/MockData/TestPanserXXX.msreport.design.tsv",
                Protein = "Resources/MockData/TestPanserXXX.msreport.protein.tsv",
                ExtraFolder = "Resources/MockData/extra",
            };
        }
    }
}
