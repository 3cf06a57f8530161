/*
 * A list of sample templates marked for XML serialization. SavedOn defaults to the local time when
 * the list is built, and the second constructor copies an existing sequence.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DraveVo.UI.Model
{
    [XmlType]
    public class SampleTemplateCollection : List<SampleTemplate>
    {
        [XmlAttribute]
        public DateTime SavedOn { get; set; } = DateTime.Now;

        public SampleTemplateCollection() 
            : base()
        {
        }

        public SampleTemplateCollection(IEnumerable<SampleTemplate> collection) 
            : base(collection)
        {
        }
    }
}
