/*
 * Wraps delegates as IObjectTransformer: the untyped form passes values straight to its delegate,
 * while the generic form checks the runtime type before casting and invoking.
 */
namespace DraveVo.Utils.Interfaces;

using System;

public class ObjectTransformer : IObjectTransformer
{
    public ObjectTransformer(Func<object, object> transformerFunction)
    {
        TransformFunc = transformerFunction;
    }
    public Func<object, object> TransformFunc { get; }

    public object Transform(object sourceValue)
    {
        return TransformFunc.Invoke(sourceValue);
    }
}

public class ObjectTransformer<TSource, TTarget> : IObjectTransformer
{
    public ObjectTransformer(Func<TSource, TTarget> transformerFunction)
    {
        TransformFunc = transformerFunction;
    }
    public Func<TSource, TTarget> TransformFunc { get; }

    public object Transform(object sourceValue)
    {
        // Only an exact type match passes; null, or an instance of a type derived from TSource,
        // returns null without calling the delegate.
        if (sourceValue?.GetType() != typeof(TSource))
        {
            return null;
        }
        
        return TransformFunc.Invoke((TSource)sourceValue);
    }
}
