/*
 * Pairs subset details with its filter nodes, copying the nodes into an array so a lazily read
 * sequence is consumed once.
 */
using DraveVo.In.ProteomeDiscoverer.ORM.Model.View;
using DraveVo.UI.Wpf.Filters;
using System.Collections.Generic;
using System.Linq;

namespace DraveVo.UI.Wpf.Model
{
	public class Subset
	{
		public DataTypeSubsetDetail Details { get; }
		public Node[] Nodes { get; }

		public Subset(DataTypeSubsetDetail details, IEnumerable<Node> nodes)
		{
			Details = details;
			Nodes = nodes.ToArray();
		}
	}
}
