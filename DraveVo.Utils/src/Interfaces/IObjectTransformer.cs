/*
 * Contract for converting one untyped object value into another.
 */
namespace DraveVo.Utils.Interfaces;

public interface IObjectTransformer
{
    object Transform(object sourceValue);
}
