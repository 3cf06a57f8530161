namespace DraveVo.In.MsReport.Transformers;
internal class TransformExponential : ValueTransformer<double, double>
{
    /// <summary>
    /// The parameter string is the base and the source value the exponent: with "10" and 3, the
    /// result is 1000.
    /// </summary>
    public override double Transform(double sourceValue)
    {
        // The base is parsed on every call, with a point as decimal separator whatever the culture,
        // and throws if the text is not a number.
        return Math.Pow(double.Parse(ParamsString, System.Globalization.CultureInfo.InvariantCulture), sourceValue);
    }

    public TransformExponential(string paramsString) : base(paramsString)
    {
    }

    public override object Transform(object sourceValue)
    {
        // Unboxing requires a boxed double; any other boxed type throws.
        return Transform((double)sourceValue);
    }
}
