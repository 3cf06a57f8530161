namespace DraveVo.Core.Processing.Normalization
{
    /// <summary>
    /// Marks a normalization method that the analysis can be asked to apply.
    /// </summary>
    public interface INormalizationStrategy
    {
    }
}
