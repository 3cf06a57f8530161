namespace DraveVo.In.MsReport.Transformers.Implementations;

/// <summary>
/// The inverse of TransformExponential: the parameter string is the base, so "2" and 8 give 3.
/// </summary>
internal class TransformLogarithm : ValueTransformer<double, double>
{
    public TransformLogarithm(string paramsString) : base(paramsString)
    {
    }

    public override double Transform(double sourceValue) => Math.Log(sourceValue, double.Parse(ParamsString, System.Globalization.CultureInfo.InvariantCulture));

    public override object Transform(object sourceValue) => Transform((double)sourceValue);
}
