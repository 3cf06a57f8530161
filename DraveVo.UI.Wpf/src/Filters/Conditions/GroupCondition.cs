/*
 * Builds a group node whose label is the name without its prefix, for example NARY_X becomes X.
 */
namespace DraveVo.UI.Wpf.Filters.Conditions
{
    public class GroupCondition : Condition
    {
        private const string Prefix = "NARY_";

        public override bool IsMatching(string name)
        {
            return name.StartsWith(Prefix);
        }

        public override Node CreateNode(FilterReader reader, Sequence sequence, string name)
        {
            return new Node(name[Prefix.Length..], reader.ReadNodes(sequence));
        }
    }
}
