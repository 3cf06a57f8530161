/*
 * Contract for a simple displayable item that also lists its member samples.
 */
using System.Collections.Generic;

namespace DraveVo.Core.Model
{
    public interface IDisplayableSampleGroupItem : ISimpleDisplayableItem
    {
        List<IDisplayableSampleItem> Samples { get; }
    }
}
