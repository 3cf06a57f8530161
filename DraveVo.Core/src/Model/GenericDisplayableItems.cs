/*
 * Simple and composite displayable items keyed by strings. A composite item wraps each key as a
 * simple item and joins all the keys with a tab to form its own key.
 */
using System.Collections.Generic;
using System.Linq;

namespace DraveVo.Core.Model
{
    public class GenericDisplayableItem : ISimpleDisplayableItem
    {
        /// <summary>
        /// Key and DisplayName stay null until they are set.
        /// </summary>
        public GenericDisplayableItem()
        {
        }
        
        public GenericDisplayableItem(string key)
        {
            Key = key;
            DisplayName = key;
        }
        
        public string Key { get; private set; }
        
        public void ResetKeyTo(string key) => Key = key;
        
        public string DisplayName { get; set; }
    }
    
    public class GenericMultiDisplayableItem : IMultiDisplayableItem
    {
        public List<IDisplayableItemBase> SubItems { get; } = new();

        public string KeyDelimiter => "\t";
        
        public GenericMultiDisplayableItem()
        {
        }
        
        public GenericMultiDisplayableItem(IEnumerable<string> keys, string displayName = null)
        {
            SubItems.AddRange(keys.Select(x => new GenericDisplayableItem(x)));
            
            // keys is enumerated twice, once above and once here. For keys A and B this gives
            // SubItems A and B and the key "A<tab>B".
            Key = string.Join(KeyDelimiter, keys);

            DisplayName = displayName ?? Key;
        }

        public string Key { get; private set; }
        
        public void ResetKeyTo(string key) => Key = key;
        
        public string DisplayName { get; set; }
    }
}
