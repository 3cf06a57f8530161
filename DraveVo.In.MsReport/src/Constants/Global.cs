/*
 * Holds fixed names for the MsReport importer: a tag string for each feature mapping type, the
 * relative location of the column mapping table, and the file suffixes for the design, protein,
 * peptide and ion tables.
 */
using System.Collections.Generic;
using DraveVo.In.MsReport.Transformers;
using DraveVo.In.MsReport.Transformers.Implementations;

namespace DraveVo.In.MsReport.Constants
{
    public static class Global
    {
        /// <summary>
        /// Built once through InitSupportedMappingTypes, with one tag per
        /// SupportedFeatureMappingType value.
        /// </summary>
        public static Dictionary<SupportedFeatureMappingType, string> SupportedFeatureMappingTypeNames { get; } = InitSupportedMappingTypes();

        private static Dictionary<SupportedFeatureMappingType, string> InitSupportedMappingTypes()
        {
            return new Dictionary<SupportedFeatureMappingType, string>
        {
            { SupportedFeatureMappingType.Global, "#global" },
            { SupportedFeatureMappingType.PerSingleSample, "#per-sample" },
            { SupportedFeatureMappingType.PerMultiSample, "#multi-sample" },
            { SupportedFeatureMappingType.PerSingleSampleGroup, "#per-sample-group" },
            { SupportedFeatureMappingType.PerMultiSampleGroup, "#multi-sample-group" },
        };
        }

        /// <summary>
        /// Relative path, loaded by the import task to build its column mapper.
        /// </summary>
        public static string TsvColumnMappingFileLocation { get; } = "Resources/data_name_mapping.tsv";

        public static string DesignFileExtension { get; } = ".msreport.design.tsv";

        public static string ProteinFileExtension { get; } = ".msreport.protein.tsv";

        public static string PeptideFileExtension { get; } = ".msreport.peptide.tsv";

        public static string IonFileExtension { get; } = ".msreport.ion.tsv";
    }
}
