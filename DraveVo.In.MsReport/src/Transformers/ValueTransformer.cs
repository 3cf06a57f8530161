/*
 * Abstract bases for value transformers. The untyped base stores the parameter text it is
 * constructed with, and the generic base adds a typed Transform overload.
 */
namespace DraveVo.In.MsReport.Transformers;
internal abstract class ValueTransformer : IValueTransformer
{
    public abstract object Transform(object sourceValue);

    public ValueTransformer(string paramsString)
    {
        ParamsString = paramsString;
    }

    public string ParamsString { get; init; }
}

internal abstract class ValueTransformer<TSource, TTarget> : ValueTransformer, IValueTransformer<TSource, TTarget>
{
    public ValueTransformer(string paramsString) : base(paramsString)
    {
    }

    public abstract TTarget? Transform(TSource sourceValue);
}
