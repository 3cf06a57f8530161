namespace DraveVo.In.MsReport.Transformers.CsvTransformers.Base;

/// <summary>
/// Base of transformers that work on a field's text; a value that is not text passes unchanged.
/// </summary>
internal abstract class CsvFieldTransformer : ValueTransformer<string, object>
{
    protected CsvFieldTransformer(string paramsString) : base(paramsString)
    {
    }

    public override object Transform(object sourceValue) => sourceValue is string text ? Transform(text) : sourceValue;
}
