/*
 * Groups the subsets of one entity data type and preselects the last subset with a positive item
 * count, or null when none qualifies.
 */
using DraveVo.In.ProteomeDiscoverer.ORM.Model.Result;
using System.Collections.Generic;
using System.Linq;

namespace DraveVo.UI.Wpf.Model
{
	public class SubsetContainer
	{
		public DataType EntityDataType { get; }
		public Subset[] Subsets { get; }
		public Subset? SelectedSubset { get; set; }

		public SubsetContainer(DataType entityDataType, IEnumerable<Subset> subsets)
		{
			EntityDataType = entityDataType;
			Subsets = subsets.ToArray();
			SelectedSubset = Subsets.LastOrDefault(sub => sub.Details.ItemCount > 0);
		}
	}
}
