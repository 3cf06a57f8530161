/*
 * Shared data-provider key under which QC images are stored and read.
 */
namespace DraveVo.QualityControlImageProvider.Constants
{
    internal static class Global
    {
        public static string QcDataProviderKey { get; set; } = "qc";
    }
}
