/*
 * Holds the response body bytes, which are read as a zip on success.
 */
namespace DraveVo.ExternalInterface.MsReportAnalysis.Model
{
    internal class MsReportPythonServerResult
    {
        public byte[]? ZipBytes { get; set; }
    }
}
