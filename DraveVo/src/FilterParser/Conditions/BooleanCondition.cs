/*
 * Handles names starting with "is" that no earlier condition claimed, e.g. "istrue" becomes
 * predicate "is" and value "true".
 */
namespace FilterParser.Conditions
{
	public class BooleanCondition : Condition
	{
		private const string prefix = "is";

		public override bool IsMatching(string name)
		{

			return name.StartsWith(prefix);
		}

		public override Node CreateNode(FilterReader reader, Sequence sequence, string name)
		{
			var propertyDictionary = sequence.ReadFilterConditionProperties();
			string property = sequence.ReadPropertyName();
			string value = name.Substring(prefix.Length);
			propertyDictionary.TryGetValue("NamedComparableFilterCondition/DisplayPropertyHint", out string symbol);
			// The display hint, when present, replaces the property name as the node's label.
			return new Node(symbol ?? property, prefix, value);
		}
	}
}
