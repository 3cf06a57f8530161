namespace DraveVo.Core.Processing.Imputation
{
    /// <summary>
    /// Pairs a display name with a strategy; both are set only at initialization.
    /// </summary>
    public class ImputationStrategyContainer
    {
        public string? Name { get; init; }
        public IImputationStrategy? Strategy { get; init; }
    }
}
