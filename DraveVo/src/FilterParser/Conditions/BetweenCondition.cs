/*
 * Parses an isbetween token into a node such as "Mass between 10 and 20" from a property and two
 * constants.
 */
namespace FilterParser.Conditions
{
	public class BetweenCondition : Condition
	{
		public override bool IsMatching(string name)
		{

			// Sits before BooleanCondition in the reader's list, whose "is" prefix would also
			// match this name.
			return name == "isbetween";
		}

		public override Node CreateNode(FilterReader reader, Sequence sequence, string name)
		{
			string property = sequence.ReadPropertyName();
			string valueFrom = sequence.ReadConstantValue();
			string valueTo = sequence.ReadConstantValue();
			return new Node(property, "between", valueFrom + " and " + valueTo);
		}
	}
}
