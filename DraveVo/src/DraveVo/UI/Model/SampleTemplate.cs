/*
 * Stores a sample item's key, display name and enabled flag for XML, with the key as an ID
 * attribute and the other two as elements. FromSampleItem copies exactly those three values.
 */
using DraveVo.Core.Analysis;
using System.Xml.Serialization;

namespace DraveVo.UI.Model
{
    [XmlType]
    public class SampleTemplate
    {
        [XmlAttribute]
        public string ID { get; set; }

        [XmlElement]
        public string DisplayName { get; set; }

        [XmlElement]
        public bool IsEnabled { get; set; }

        public static SampleTemplate FromSampleItem(SampleItem sampleItem)
        {
            return new SampleTemplate()
            {
                ID = sampleItem.Key,
                DisplayName = sampleItem.DisplayName,
                IsEnabled = sampleItem.IsEnabled,
            };
        }
    }
}
