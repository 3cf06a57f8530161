/*
 * Wraps the zip bytes that are posted to the server as the request body.
 */
namespace DraveVo.ExternalInterface.MsReportAnalysis.Model
{
    internal class MsReportPythonServerRequestObject
    {
        public MsReportPythonServerRequestObject(byte[] zipBytes)
        {
            ZipBytes = zipBytes;
        }

        public byte[] ZipBytes { get; set; }
    }
}
