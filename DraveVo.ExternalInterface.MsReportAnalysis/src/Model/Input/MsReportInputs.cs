/*
 * Bundles metadata, input files, expected output names and a local save folder for one analysis.
 * Only the input file paths are slash-normalized.
 */
namespace DraveVo.ExternalInterface.MsReportAnalysis.Model.Input
{
    public class MsReportInputs
    {
        public MsReportInputMetadata Metadata { get; } = new MsReportInputMetadata();

        public MsReportInputFiles InputFiles { get; } = new MsReportInputFiles();
        public MsReportOutputFiles OutputFiles { get; } = new MsReportOutputFiles();

        /// <summary>
        /// Root folder where ParseResponse writes the extracted output files.
        /// </summary>
        public string Hack_SaveLocation { get; set; }

        public void ChangePathsToForwardSlash()
        {
            InputFiles.ChangePathsToForwardSlash();
        }
    }
}
