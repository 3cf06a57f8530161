namespace DraveVo.In.MsReport.Transformers;
/// <summary>
/// This transformer does nothing: it returns the source value unchanged.
/// </summary>
internal class TransformDoNothing : ValueTransformer
{
    public TransformDoNothing(string paramsString) : base(paramsString)
    {
    }

    /// <summary>
    /// Returns the same object, so callers that fall back on null get the original value either
    /// way.
    /// </summary>
    public override object Transform(object sourceValue)
    {
        return sourceValue;
    }
}
