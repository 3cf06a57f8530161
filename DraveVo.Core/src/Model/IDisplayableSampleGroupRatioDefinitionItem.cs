/*
 * Marker contract for ratios whose numerator and denominator are both sample groups.
 */
namespace DraveVo.Core.Model
{
    public interface IDisplayableSampleGroupRatioDefinitionItem : IDisplayableRatioItem<IDisplayableSampleGroupItem>
    {
    }
}
