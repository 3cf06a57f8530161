/*
 * Sample group item whose key and name can both be changed. A null display name falls back to the
 * key, and Samples starts empty for callers to fill.
 */
using System.Collections.Generic;

namespace DraveVo.Core.Model
{
    public class DisplayableSampleGroupItem : IDisplayableSampleGroupItem
    {
        public string Key { get; private set; }

        public void ResetKeyTo(string key) => Key = key;

        public string DisplayName { get; set; }
        public List<IDisplayableSampleItem> Samples { get; } = new List<IDisplayableSampleItem>();

        public DisplayableSampleGroupItem(string key, string displayName = null)
        {
            Key = key;
            DisplayName = displayName ?? key;
        }
    }
}
