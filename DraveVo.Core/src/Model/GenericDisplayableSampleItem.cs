/*
 * Wraps one ProteomicsSample as a displayable sample item, whose key, display name, groups and
 * tags are kept apart from the sample, while its file names are read through from the sample.
 */
using System.Collections.Generic;
using DraveVo.Core.Analysis;
using DraveVo.Core.Constants;

namespace DraveVo.Core.Model
{
    /// <summary>
    /// A sample item over one ProteomicsSample; without a key the sample's name is the key.
    /// </summary>
    public class GenericDisplayableSampleItem : IDisplayableSampleItem
    {
        public GenericDisplayableSampleItem(ProteomicsSample sample) : this(sample.Name, sample)
        {
        }

        public GenericDisplayableSampleItem(string key, ProteomicsSample sample)
        {
            Key = key;
            Sample = sample;
            // The display name starts as the sample's name but can be changed later without
            // touching Key or the sample.
            DisplayName = sample.Name;
        }

        public ProteomicsSample Sample { get; }

        /// <summary>
        /// Returns the sample's own list, so adding a file here also adds it to the sample.
        /// </summary>
        public List<string> FileNames => Sample.FileNames;

        public string Key { get; private set; }

        public void ResetKeyTo(string key) => Key = key;

        public string DisplayName { get; set; }

        public List<IDisplayableSampleGroupItem> Groups { get; } = new List<IDisplayableSampleGroupItem>();

        public HashSet<ProteomicsSampleExtraFeatures> InfoTags { get; } = new HashSet<ProteomicsSampleExtraFeatures>();

        public override string ToString() => DisplayName;
    }
}
