namespace DraveVo.Core.Constants
{
    /// <summary>
    /// Names under which tasks register accessors, containers and provider items, so that later
    /// tasks and the layouts find them.
    /// </summary>
    public static class StandardNames
    {
        public const string ProviderName_IsTmt = "IsTmt";

        public const string Container_QuanChannel = "QuanChannel";
        public const string Container_QuanRatio = "QuanRatio";
        public const string Container_FastaSource = "FastaSource";

        public const string Accessor_Index = "Index";
        public const string Accessor_SequenceData = "SequenceData";
        public const string Accessor_PsmArea = "PsmArea";
        public const string Accessor_ApQuantConfidence = "ApQuantConfidence";
        public const string Accessor_HasOverlaps = "HasOverlaps";
        public const string Accessor_AbundanceMap = "AbundanceMap";
        public const string Accessor_FoldchangeMap = "FoldchangeMap";
        public const string Accessor_LogFoldchangeMap = "LogFoldchangeMap";
        public const string Accessor_AreaPerSampleProcessed = "AreaPerSampleProcessed";
        public const string Accessor_AreaPerSampleRaw = "AreaPerSampleRaw";
        public const string Accessor_AreaInfo = "AreaInfo";
        public const string Accessor_MarkerMap = "MarkerMap";
        public const string Accessor_Marker = "Marker";
        public const string Accessor_RatioMap = "RatioMap";
        public const string Accessor_SequencePerSample = "SequencePerSample";
        public const string Accessor_CoveragePerSample = "CoveragePerSample";
    }

    /// <summary>
    /// Texts that the output shows.
    /// </summary>
    public static class FormattingParameters
    {
        public const string ProteinGroupAccessionSeparator = "; ";
        public const string ColumnNameProcessedArea = "Processed Area";
        public const string ColumnNameRawArea = "Raw Area";
    }

    /// <summary>
    /// Entity types shared by the readers and the export.
    /// </summary>
    public static class ProteomicsEntityTypes
    {
        public static ProteomicsEntityType Sample { get; } = new ProteomicsEntityTypePlaceholder("Sample");
        public static ProteomicsEntityType SampleGroup { get; } = new ProteomicsEntityTypePlaceholder("SampleGroup");
    }

    /// <summary>
    /// Hints a reader attaches to a sample.
    /// </summary>
    public enum ProteomicsSampleExtraFeatures
    {
        SuggestedAsReference
    }
}
