/*
 * Parses the Filter header: reads the entity type, records it on the reader the first time, and
 * wraps the single condition that follows.
 */
namespace FilterParser.Conditions
{
	public class FilterCondition : Condition
	{
		public override bool IsMatching(string name)
		{
			return name == "Filter";
		}

		public override Node CreateNode(FilterReader reader, Sequence sequence, string name)
		{
			string type = sequence.ReadString();
			if (reader.TypeName == null)
			{
				// TypeName keeps the raw type even when the display hint replaces it as the node
				// label.
				reader.TypeName = type;
			}
			var properties = sequence.ReadFilterProperties();
			if (properties.TryGetValue("Filter/DisplayPropertyHint", out string typeName))
			{
				type = typeName;
			}
			// The integer after the properties is skipped; the one nested condition comes next.
			sequence.ReadInteger();
			return new Node(type, new Node[] { reader.ReadNode(sequence) });
		}
	}
}
