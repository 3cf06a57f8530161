using System;
using System.Collections.Generic;
using DraveVo.Core.Model;

namespace DraveVo.Core
{
    /// <summary>
    /// Abstract base class for different proteomics data source file formats
    /// </summary>
    public abstract class ProteomicsDataSource
    {
        /// <summary>
        /// File-dialog filter in "label|pattern" form; the default accepts every file.
        /// </summary>
        public virtual string ResultFileFilter { get; } = "Any file (*.*)|*.*";

        /// <summary>
        /// Constructor to create instance of a data source
        /// </summary>
        protected ProteomicsDataSource()
        {
        }

        /// <summary>
        /// Returns a list of samples in the input file
        /// </summary>
        public abstract IEnumerable<IDisplayableSampleItem> GetSampleItems(string filename);

        /// <summary>
        /// Checks if the filname specified can be imported using this data source
        /// </summary> 
        public abstract (bool, List<string> reasonsForIncompatibility) CheckIfCanImport(string filename);

        /// <summary>
        /// later to be showed in title
        /// gets the rootname, eg test.result if you would give filename testLog.txt and testOther.txt as filenames
        /// </summary>
        public virtual string GetRootNameWithPath(string filename)
        {
            // Default keeps the filename unchanged; formats whose results span several files
            // override this to name the shared root.
            return filename;
        }

        /// <summary>
        /// Upper-cases and trims, then collapses separators, e.g. " my - sample " gives
        /// "MY_SAMPLE".
        /// </summary>
        protected static string GetNormalizedName(string name)
        {
            return Helpers.GetNormalizedName(name);
        }

        public string Version { get; set; }
        public string Name { get; set; }
    }
}
