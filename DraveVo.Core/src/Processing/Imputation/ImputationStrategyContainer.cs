namespace DraveVo.Core.Processing.Imputation
{
    /// <summary>
    /// Pairs a display name with a strategy; both are set only at initialization.
    /// </summary>
    public class ImputationStrategyContainer
    {
        public string? Name { get; init; }
        // Not persisted: saved settings restore the choice by Name (an interface can't be read back).
        [System.Text.Json.Serialization.JsonIgnore]
        public IImputationStrategy? Strategy { get; init; }
    }
}
