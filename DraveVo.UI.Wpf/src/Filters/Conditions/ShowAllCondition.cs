/*
 * Maps the TRUE condition to a childless "Show all" node and reads nothing more from the sequence.
 */
using System.Collections.Generic;

namespace DraveVo.UI.Wpf.Filters.Conditions
{
    public class ShowAllCondition : Condition
    {
        public override bool IsMatching(string name)
        {
            return name == "TRUE";
        }

        public override Node CreateNode(FilterReader reader, Sequence sequence, string name)
        {
            return new Node("Show all", default(IEnumerable<Node>));
        }
    }
}
