using FilterParser;
using DraveVo.ORM.Model.Result;
using DraveVo.ORM.Model.View;
using System.Collections.Generic;
using System.Linq;

namespace DraveVo.UI.Model
{
    public class SubsetContainer
    {
        public DataType EntityDataType { get; }

        public Subset[] Subsets { get;  }

        public Subset SelectedSubset { get; set; }

        public SubsetContainer(DataType entityDataType, IEnumerable<Subset> subsets)
        {
            EntityDataType = entityDataType;
            // Copied into an array so the sequence is enumerated once and later changes to the
            // source don't show here.
            Subsets = subsets.ToArray();

            // Takes the last subset with at least one item: for item counts 3, 5, 0 it picks the
            // second. It stays null when every subset is empty or none exist.
            SelectedSubset = Subsets.LastOrDefault(s => s.Details.ItemCount > 0);
        }
    }

    public class Subset
    {
        public DataTypeSubsetDetail Details { get; }

        public Node[] Nodes { get; }

        public Subset(DataTypeSubsetDetail details, IEnumerable<Node> nodes)
        {
            Details = details;
            // Nodes are copied into an array for the same reason.
            Nodes = nodes.ToArray();
        }
    }
}
