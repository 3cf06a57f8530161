/*
 * Holds the input file paths sent to the analysis server and lists the ones that are not blank.
 * ChangePathsToForwardSlash rewrites every backslash to a forward slash in place and leaves null
 * or blank paths as they are.
 */
namespace DraveVo.ExternalInterface.MsReportAnalysis.Model.Input
{
    public class MsReportInputFiles
    {
        public string Design { get; set; }
        public List<string> AccessionSources { get; set; } = new List<string>();

        /// <summary>
        /// Accession sources come first, then design, protein, peptide and ion. GetDefinedFiles
        /// filters out null and whitespace entries from this order.
        /// </summary>
        private List<string> AllFiles => AccessionSources.Concat(new List<string>()
        {
            Design,
            Protein,
            Peptide,
            Ion
        }).ToList();

        public string Protein { get; set; }
        public string Peptide { get; set; }
        public string Ion { get; set; }

        public List<string> GetDefinedFiles() => AllFiles.Where(x => !string.IsNullOrWhiteSpace(x)).ToList();

        public void ChangePathsToForwardSlash()
        {
            Design = ChangePathsToForwardSlash(Design);
            Protein = ChangePathsToForwardSlash(Protein);
            Peptide = ChangePathsToForwardSlash(Peptide);
            Ion = ChangePathsToForwardSlash(Ion);

            // Assigns a new list instead of editing the old one, so any reference taken earlier
            // still holds the original paths.
            AccessionSources = AccessionSources.Select(ChangePathsToForwardSlash).ToList();
        }

        private string ChangePathsToForwardSlash(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return input;

            return input.Replace(@"\", "/");
        }
    }
}
