/*
 * Marker contract for single, non-composite displayable items; it adds no members.
 */
namespace DraveVo.Core.Model
{
    public interface ISimpleDisplayableItem : IDisplayableItemBase
    {
    }
}
