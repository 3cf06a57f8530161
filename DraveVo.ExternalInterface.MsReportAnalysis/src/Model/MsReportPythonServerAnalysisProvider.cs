/*
 * Adapts an IMsReportPythonServer to the analysis-provider interface. Each analysis logs the
 * server address and then passes the inputs straight to GetResultForInputAsync. Server can be
 * replaced after construction, and later calls use the new server.
 */
using log4net;
using DraveVo.ExternalInterface.MsReportAnalysis.Model.Input;

namespace DraveVo.ExternalInterface.MsReportAnalysis.Model
{
    internal class MsReportPythonServerAnalysisProvider : IMsReportAnalysisProvider
    {
        public ILog Log { get; }

        public MsReportPythonServerAnalysisProvider(IMsReportPythonServer server)
        {
            Log = LogManager.GetLogger(GetType());
            Server = server;
        }

        public IMsReportPythonServer Server { get; set; }

        public async Task<MsReportAnalysisResult> PerformAnalysisAsync(MsReportInputs inputs)
        {
            Log.Debug("Talking to server @ " + Server.Address);
            return await Server.GetResultForInputAsync(inputs);
        }
    }
}
