using System.Collections.Generic;
using DraveVo.Core.Constants;

namespace DraveVo.Core.Model
{
    public interface IItemWithStringKey
    {
        string Key { get; }
    }

    /// <summary>
    /// An item shown to the user: a fixed key and a name the user may change.
    /// </summary>
    public interface IDisplayableItemBase : IItemWithStringKey
    {
        string DisplayName { get; set; }

        void ResetKeyTo(string key);
    }

    /// <summary>
    /// A sample and the groups it belongs to.
    /// </summary>
    public interface IDisplayableSampleItem : IDisplayableItemBase
    {
        List<IDisplayableSampleGroupItem> Groups { get; }

        HashSet<ProteomicsSampleExtraFeatures> InfoTags { get; }
    }

    public interface IDisplayableRatioItem<out T> : IDisplayableItemBase where T : IDisplayableItemBase
    {
        T Numerator { get; }
        T Denominator { get; }
    }
}
