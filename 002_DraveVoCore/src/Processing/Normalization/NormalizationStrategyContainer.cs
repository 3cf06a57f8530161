namespace DraveVo.Core.Processing.Normalization
{
    /// <summary>
    /// Pairs a display name with a strategy; both are set only at initialization.
    /// </summary>
    public class NormalizationStrategyContainer
    {
        public string? Name { get; init; }
        public INormalizationStrategy? Strategy { get; init; }
    }
}
