/*
 * Contract for a composite displayable item that holds sub-items and the delimiter used to join
 * their keys.
 */
using System.Collections.Generic;

namespace DraveVo.Core.Model
{
    public interface IMultiDisplayableItem : IDisplayableItemBase
    {
        List<IDisplayableItemBase> SubItems { get; }
        
        string KeyDelimiter { get; }
    }
}
