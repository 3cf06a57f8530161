using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using DraveVo.Core.Constants;
using DraveVo.Core.Model;

namespace DraveVo.UI.Wpf.Controls
{
	/// <summary>
	/// Lists the samples of the loaded result to enable and rename.
	/// </summary>
	internal partial class SamplePanel : UserControl
	{
		public ObservableCollection<DisplayableSampleItemContainer> Samples { get; } = new();

		public SamplePanel()
		{
			InitializeComponent();
			dataGridSamples.ItemsSource = Samples;
		}

		public void ReinitializeWith(IEnumerable<IDisplayableSampleItem> sampleItems)
		{
			Samples.Clear();
			foreach (var sampleItem in sampleItems)
				Samples.Add(new DisplayableSampleItemContainer(sampleItem));
		}

		public IDisplayableSampleItem[] GetFinalSamples()
		{
			return Samples.Where(s => s.IsEnabled).Select(s => s.ParentItem).ToArray();
		}

		/// <summary>
		/// Each group of the enabled samples against the reference group: that of the first sample
		/// suggested as reference, else the first group.
		/// </summary>
		public IDisplayableRatioItem<IDisplayableSampleGroupItem>[] GetFinalRatios()
		{
			var samples = GetFinalSamples();
			var groups = samples.SelectMany(s => s.Groups).Distinct().ToList();
			var reference = samples.FirstOrDefault(s => s.InfoTags.Contains(ProteomicsSampleExtraFeatures.SuggestedAsReference))?.Groups.FirstOrDefault()
			                ?? groups.FirstOrDefault();
			return groups.Where(g => g != reference)
			             .Select(g => new DisplayableSampleGroupRatioDefinitionItem(g, reference, null))
			             .ToArray<IDisplayableRatioItem<IDisplayableSampleGroupItem>>();
		}
	}
}
