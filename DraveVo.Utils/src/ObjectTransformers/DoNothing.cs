/*
 * Transformer that returns its input unchanged, including null.
 */
using DraveVo.Utils.Interfaces;

namespace DraveVo.Utils.ObjectTransformers;

public class DoNothing : IObjectTransformer
{
    public object Transform(object sourceValue)
    {
        return sourceValue;
    }
}
