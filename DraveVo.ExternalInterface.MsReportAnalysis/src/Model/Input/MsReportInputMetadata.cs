/*
 * Carries the analysis settings that are serialized to the server next to the input files: filter
 * thresholds, imputation and normalization definitions, and sample mappings. The three mapping
 * lists start empty rather than null. The two definitions stay null until they are set.
 */
using DraveVo.Core.Configuration;

namespace DraveVo.ExternalInterface.MsReportAnalysis.Model.Input
{
    public class MsReportInputMetadata
    {
        public string ContaminantAccessionPrefix { get; set; }
        public double RawIntensityThreshold { get; set; }
        public MsReportImputationDefinition Imputation { get; set; }
        public MsReportNormalizationDefinition Normalization { get; set; }

        public List<MsReportSampleNameMappingEntry> SampleNameMappingEntries { get; set; } = new();
        public List<MsReportComparisonGroup> TargetComparisonGroups { get; set; } = new();
        public List<MsReportSampleGroupMappingEntry> SampleGroupMappingEntries { get; set; } = new();

        public int MinPeptideCount { get; set; }
        public int MinQuantifiedCount { get; set; }
        public bool DoLimma { get; set; }
    }
}
