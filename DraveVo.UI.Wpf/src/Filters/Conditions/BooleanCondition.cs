/*
 * Handles any condition name that starts with "is", taking the text after that prefix as the
 * node's value, so "isvisible" gives "visible".
 */
using System.Collections.Generic;

namespace DraveVo.UI.Wpf.Filters.Conditions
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
			// Properties are read first, to keep the sequence positioned on the property name.
			Dictionary<string, string> filterProperties = sequence.ReadFilterConditionProperties();
			string? property = sequence.ReadPropertyName();
			string value = name.Substring(prefix.Length);
			filterProperties.TryGetValue("NamedComparableFilterCondition/DisplayPropertyHint", out string? type);
			// A DisplayPropertyHint entry, when present, names the node in place of the property
			// name.
			return new Node(type ?? property!, prefix, value);
		}
	}
}
