/*
 * Converters from a source value to a target value, in untyped and typed form.
 */
namespace DraveVo.In.MsReport.Transformers
{
    internal interface IValueTransformer
    {
        object Transform(object sourceValue);
    }

    internal interface IValueTransformer<TSource, TTarget> : IValueTransformer
    {
        TTarget Transform(TSource sourceValue);
    }
}
