/*
 * Maps the TRUE token, which reads nothing further, to a single "Show all" node.
 */
namespace FilterParser.Conditions
{
	public class ShowAllCondition : Condition
	{
		public override bool IsMatching(string name)
		{
			return name == "TRUE";
		}

		public override Node CreateNode(FilterReader reader, Sequence sequence, string name)
		{
			return new Node("Show all");
		}
	}
}
