/*
 * Parses a data-distribution condition. After the property and a constant that names a box, a
 * nested condition is read from the same sequence. Its value is then mapped to a level or enum
 * name through the reader.
 */
using System.Linq;

namespace FilterParser.Conditions
{
	public class DataDistributionCondition : Condition
	{
		private const string operatorPrefix = "datadistribution_particular";
		private const string positionPrefix = "position_id_";

		public override bool IsMatching(string name)
		{

			return name.StartsWith(operatorPrefix);
		}

		public override Node CreateNode(FilterReader reader, Sequence sequence, string name)
		{
			var properties = sequence.ReadFilterConditionProperties();
			string property = sequence.ReadPropertyName();
			string value = sequence.ReadConstantValue();
			string propertyText = property;
			if (properties.TryGetValue("NamedComparableFilterCondition/DisplayPropertyHint", out string propertyValue))
			{
				propertyText = propertyValue;
			}

			// A value such as position_id_2 becomes the name of the box at position 2 in the
			// column's distribution map; other values pass through.
			string boxName = reader.GetBoxName(reader.TypeName, property, value);
			// Reads the next condition recursively and uses its first child's predicate and value.
			var operatorNode = reader.ReadNode(sequence).Nodes.First();
			string dataDistributionName = reader.GetValue("TargetProtein", property, operatorNode.Value);

			// E.g. predicate "is", level "High" and box "A" give predicate "is High" and value "in
			// 'A'".
			return new Node(propertyText ?? "", operatorNode.Predicate + " " + dataDistributionName, "in '" + boxName +  "'");
		}
	}
}
