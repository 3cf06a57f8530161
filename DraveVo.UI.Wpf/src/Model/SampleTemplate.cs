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

		/// <summary>
		/// Assumes the parent item implements both IItemWithStringKey and IDisplayableItemBase;
		/// otherwise the casts throw InvalidCastException.
		/// </summary>
		public static SampleTemplate FromSampleContainer(DisplayableSampleItemContainer itemContainer)
		{
			return new SampleTemplate
			{
				ID = ((IItemWithStringKey)itemContainer.ParentItem).Key,
				DisplayName = ((IDisplayableItemBase)itemContainer.ParentItem).DisplayName,
				IsEnabled = itemContainer.IsEnabled
			};
		}
	}
}
