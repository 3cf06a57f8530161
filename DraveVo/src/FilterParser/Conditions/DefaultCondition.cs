/*
 * Fallback that matches every name, so it stays last in FilterReader's list. It turns the name
 * into a readable predicate and pairs it with the following property and constant.
 */
namespace FilterParser.Conditions
{
	public class DefaultCondition : Condition
	{
		private const string dataDistributionPrefix = "datadistribution_";
		private const string levelPrefix = "level_";

		public override bool IsMatching(string name)
		{
			return true;
		}

		public override Node CreateNode(FilterReader reader, Sequence sequence, string name)
		{
			// Prefixes are stripped in order: datadistribution_level_greater_than becomes "greater
			// than", while level_x without the outer prefix becomes "level x".
			if (name.StartsWith(dataDistributionPrefix))
			{
				name = name.Substring(dataDistributionPrefix.Length);
				if (name.StartsWith(levelPrefix))
				{
					name = name.Substring(levelPrefix.Length);
				}
			}
			name = name.Replace("_", " ");
			var properties = sequence.ReadFilterConditionProperties();
			string property = sequence.ReadPropertyName();
			string value = sequence.ReadConstantValue();

			string propertyText = property;
			if (properties.TryGetValue("NamedComparableFilterCondition/DisplayPropertyHint", out string propertyValue))
			{
				propertyText = propertyValue;
			}


			return new Node(propertyText, name, value);
		}
	}
}
