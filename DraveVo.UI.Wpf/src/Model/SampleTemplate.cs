/*
 * XML-serializable record of one sample's key, display name and enabled state, copied from a
 * displayable sample item container and its parent item.
 */
using DraveVo.Core.Model;
using DraveVo.UI.Wpf.Controls;
using System;
using System.Xml.Serialization;

namespace DraveVo.UI.Wpf.Model
{
	[Obsolete]
	[XmlType]
	public class SampleTemplate
	{
		[XmlAttribute]
		public string ID { get; set; }
		[XmlElement]
		public string DisplayName { get; set; }
		[XmlElement]
		public bool IsEnabled { get; set; }

		public static SampleTemplate FromSampleContainer(DisplayableSampleItemContainer itemContainer)
		{
			return new SampleTemplate
			{
				ID = itemContainer.ParentItem.Key,
				DisplayName = itemContainer.ParentItem.DisplayName,
				IsEnabled = itemContainer.IsEnabled
			};
		}
	}
}
