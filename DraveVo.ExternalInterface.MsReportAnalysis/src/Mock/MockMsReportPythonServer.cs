/*
 * Keeps the base class's request building and response parsing but overrides the network step.
 * Instead of contacting a server, it returns the bytes of a bundled result.zip and ignores the
 * request.
 */
using DraveVo.ExternalInterface.MsReportAnalysis.Model;

namespace DraveVo.ExternalInterface.MsReportAnalysis.Mock
{
    internal class MockMsReportPythonServer : MsReportPythonServerBase
    {
        /// <summary>
        /// The fixed address is only stored and logged. Because GetResponseAsync is overridden, no
        /// reachability check or post is ever sent to it.
        /// </summary>
        public MockMsReportPythonServer() : base("https://python.server.mock.address/")
        {
        }

        protected override async Task<MsReportPythonServerResult?> GetResponseAsync(MsReportPythonServerRequestObject request)
        {
            return GetMockResponse(request);
        }

        private MsReportPythonServerResult GetMockResponse(MsReportPythonServerRequestObject? request)
        {
            return new MsReportPythonServerResult()
            {
                ZipBytes = File.ReadAllBytes("Resources/MockData/result.zip"),
            };
        }
    }
}
