using DraveVo.Core.Model;
using PropertyChanged;

namespace DraveVo.UI.Wpf.Controls
{
	/// <summary>
	/// A sample as the sample panel lists it: the item, renamed through its DisplayName, and
	/// whether it is exported.
	/// </summary>
	[AddINotifyPropertyChangedInterface]
	public class DisplayableSampleItemContainer
	{
		public DisplayableSampleItemContainer(IDisplayableSampleItem parentItem)
		{
			ParentItem = parentItem;
		}

		public IDisplayableSampleItem ParentItem { get; }

		public bool IsEnabled { get; set; } = true;
	}
}
