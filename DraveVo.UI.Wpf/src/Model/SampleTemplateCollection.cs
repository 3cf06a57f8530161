/*
 * XML-serializable list of sample templates; SavedOn defaults to construction time, and
 * XmlSerializer requires the parameterless constructor.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DraveVo.UI.Wpf.Model
{
	[XmlType]
	public class SampleTemplateCollection : List<SampleTemplate>
	{
		[XmlAttribute]
		public DateTime SavedOn { get; set; } = DateTime.Now;

		public SampleTemplateCollection()
		{
		}

		public SampleTemplateCollection(IEnumerable<SampleTemplate> collection)
			: base(collection)
		{
		}
	}
}
