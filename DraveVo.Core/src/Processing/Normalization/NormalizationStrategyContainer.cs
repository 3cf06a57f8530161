namespace DraveVo.Core.Processing.Normalization
{
    /// <summary>
    /// Pairs a display name with a strategy; both are set only at initialization.
    /// </summary>
    public class NormalizationStrategyContainer
    {
        public string? Name { get; init; }
        // Not persisted: saved settings restore the choice by Name (an interface can't be read back).
        [System.Text.Json.Serialization.JsonIgnore]
        public INormalizationStrategy? Strategy { get; init; }
    }
}
