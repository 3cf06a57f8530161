/*
 * Pipeline task that sends the MsReportInputs held by the data provider to the server named in the
 * processing configuration. It then stores the returned design path in that configuration's
 * ProteomicsResultFileName. The provider built in the constructor is replaced in Process by one
 * for the configured URI before any analysis runs.
 */
using DraveVo.Core.Configuration;
using DraveVo.Core.Tasks;
using DraveVo.Data.Providers;
using DraveVo.ExternalInterface.MsReportAnalysis.Mock;
using DraveVo.ExternalInterface.MsReportAnalysis.Model;
using DraveVo.ExternalInterface.MsReportAnalysis.Model.Input;

namespace DraveVo.ExternalInterface.MsReportAnalysis.Tasks;

public class MsReportSpectronautPostProcessorTask : DraveVoTask
{
    public MsReportSpectronautPostProcessorTask()
    {
        MsReportProvider = new MockMsReportAnalysisProvider();
        var mockServer = new MockMsReportPythonServer();
        MsReportProvider = new MsReportPythonServerAnalysisProvider(mockServer);
    }

    private IMsReportAnalysisProvider MsReportProvider { get; set; }

    protected override async Task Process()
    {
        Log.Info("Analyzing data using MsReport analysis pipeline...");

        var config = this.DataProvider.GetData<ProcessingConfiguration>();

        // create server from config settings
        var server = new MsReportPythonServer(config.AdditionalProcessing.ServerUri);

        // instantiate provider with server
        MsReportProvider = new MsReportPythonServerAnalysisProvider(server);

        var inputs = this.DataProvider.GetData<MsReportInputs>();

        // Checked after the provider is built but before any network call, so missing inputs fail
        // early.
        if (inputs == null)
            throw new ArgumentNullException(nameof(inputs));

        var analysisResult = await MsReportProvider.PerformAnalysisAsync(inputs);

        // Only the design path is stored; the result's protein path and extra folder are not kept.
        config.ProteomicsResultFileName = analysisResult.Design;
    }
}
