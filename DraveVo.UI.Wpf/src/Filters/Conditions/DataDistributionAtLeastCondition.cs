/*
 * Builds a node for "at least" data distribution conditions from optional condition properties, a
 * property name, a position constant and one nested condition read back through the reader.
 */
using System.Collections.Generic;
using System.Linq;

namespace DraveVo.UI.Wpf.Filters.Conditions
{
	public class DataDistributionAtLeastCondition : Condition
	{
		private const string operatorPrefix = "datadistribution_atleast";
		private const string positionPrefix = "position_id_";

		public override bool IsMatching(string name)
		{
			return name.StartsWith(operatorPrefix);
		}

		public override Node CreateNode(FilterReader reader, Sequence sequence, string name)
		{
			Dictionary<string, string> filterProperties = sequence.ReadFilterConditionProperties();
			string? propertyName = sequence.ReadPropertyName();
			string? value = sequence.ReadConstantValue();
			string displayName = propertyName!;
			if (filterProperties.TryGetValue("NamedComparableFilterCondition/DisplayPropertyHint", out string? displayPropertyHint))
			{
				displayName = displayPropertyHint;
			}
			// A constant of "position_id_3" gives a count of "3".
			string count = value!.Substring(positionPrefix.Length);
			// Recursive read; First throws if the nested node has no child nodes.
			Node conditionNode = reader.ReadNode(sequence).Nodes.First();
			string displayValue = reader.GetValue("TargetProtein", propertyName!, conditionNode.Value);
			return new Node(displayName ?? "", conditionNode.Predicate + " " + displayValue, "in at least '" + count + "' Counts");
		}
	}
}
