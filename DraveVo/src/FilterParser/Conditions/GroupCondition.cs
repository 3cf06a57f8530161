/*
 * Handles NARY_ tokens; the rest of the name, e.g. AND from NARY_AND, labels the group, and a
 * count-prefixed list of child conditions follows.
 */
namespace FilterParser.Conditions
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
			// ReadNodes is lazy, but the Node constructor's ToArray reads the children now, before
			// any later token is consumed.
			return new Node(name.Substring(Prefix.Length), reader.ReadNodes(sequence));
		}
	}
}
