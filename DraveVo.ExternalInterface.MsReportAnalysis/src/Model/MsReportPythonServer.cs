/*
 * Concrete server that uses the base class behaviour unchanged at the given address.
 */
namespace DraveVo.ExternalInterface.MsReportAnalysis.Model
{
    internal class MsReportPythonServer : MsReportPythonServerBase
    {
        public MsReportPythonServer(string address) : base(address)
        {
        }
    }
}
