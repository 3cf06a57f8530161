using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using DraveVo.In.ProteomeDiscoverer.Constants;
using DraveVo.In.ProteomeDiscoverer.Model;
using DraveVo.In.ProteomeDiscoverer.ORM;
using DraveVo.In.ProteomeDiscoverer.ORM.Model.View;
using DraveVo.UI.Wpf.Filters;
using DraveVo.UI.Wpf.Model;

namespace DraveVo.UI.Wpf.Controls
{
	/// <summary>
	/// The filter subsets of a Proteome Discoverer result's view file, one choice per entity type.
	/// </summary>
	internal partial class FilterPanel : UserControl
	{
		public ObservableCollection<SubsetContainer> SubsetContainers { get; } = new();

		public FilterPanel()
		{
			InitializeComponent();
			itemsControlSubsets.ItemsSource = SubsetContainers;
		}

		/// <summary>
		/// Loads the subsets from the view file that has the result's base name; other results
		/// have none and leave the panel empty.
		/// </summary>
		public void ReinitializeWith(string filename)
		{
			SubsetContainers.Clear();

			string viewFileName = Path.ChangeExtension(filename, ".pdResultView");
			if (!File.Exists(viewFileName))
				return;

			using (var resultContext = new ResultContext(filename, viewFileName))
			{
				// One filter container is created for each of the protein, peptide and PSM entity
				// types, in this order.
				foreach (Guid guid in new Guid[] { EntityInfo.Protein.Guid, EntityInfo.Peptide.Guid, EntityInfo.PeptideSpectrumMatch.Guid })
				{
					var entityDataType = resultContext.DataTypes.AsEnumerable().FirstOrDefault(t => t.DataTypeIdentifier == guid);
					var details = from subset in resultContext.DataTypeSubsets
								  where subset.DataTypeID == entityDataType.DataTypeID
								  where subset.Detail != null
								  select subset.Detail;

					var subsets = new List<Subset>();
					foreach (DataTypeSubsetDetail detail in details)
					{
						// A new reader is created for each detail, so TypeName set by one filter
						// does not carry over to the next.
						var dataTypeFilterReader = new FilterReader(entityDataType);
						var sequence = Sequence.FromText(detail.CreationHint);
						var node = dataTypeFilterReader.ReadNode(sequence);
						subsets.Add(new Subset(detail, new Node[] { node }));
					}
					SubsetContainers.Add(new SubsetContainer(entityDataType, subsets));
				}
			}
		}

		/// <summary>
		/// The selected subset of each entity type; types without a selection are left out.
		/// </summary>
		public SubsetMap GetSubsetMap()
		{
			var subsetMap = new SubsetMap();
			foreach (var container in SubsetContainers.Where(c => c.SelectedSubset != null))
				subsetMap[container.EntityDataType.DataTypeIdentifier] = container.SelectedSubset!.Details;
			return subsetMap;
		}
	}
}
