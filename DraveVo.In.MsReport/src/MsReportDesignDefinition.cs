/*
 * Holds one experiment design row as plain settable strings: biological and technical replicate
 * names, keys and display text, a regex pattern and a file name. The import task keeps a list of
 * these as its ExperimentDesign.
 */
using DraveVo.Core.Model;
using DraveVo.Core.Model.Proteomics;
using DraveVo.Data.Containers;
using DraveVo.Data.Readers.Tsv;

namespace DraveVo.In.MsReport
{
    public partial class MsReportDesignDefinition
    {
        public string OriginalBioreplicate
        {
            get;
            set;
        }

        public string RegexPatternMeta
        {
            get;
            set;
        }

        public string BioreplicateKey
        {
            get;
            set;
        }

        public string BioreplicateDisplay
        {
            get;
            set;
        }

        public string TechnicalReplicate
        {
            get;
            set;
        }

        public string TechreplicateKey
        {
            get;
            set;
        }

        public string FileName
        {
            get;
            set;
        }
    }
}
