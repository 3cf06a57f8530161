/*
 * Reads a Filter entry: its type name, its properties, an integer, and one nested node.
 */
namespace DraveVo.UI.Wpf.Filters.Conditions
{
    public class FilterCondition : Condition
    {
        public override bool IsMatching(string name)
        {
            return name == "Filter";
        }

        public override Node CreateNode(FilterReader reader, Sequence sequence, string name)
        {
            string typeName = sequence.ReadString();

            // Only the first Filter read sets TypeName, and later conditions use it for box-name
            // lookups.
            if (reader.TypeName == null)
                reader.TypeName = typeName;

            if (sequence.ReadFilterProperties().TryGetValue("Filter/DisplayPropertyHint", out string value))
                typeName = value;

            // The integer is read only to advance the sequence, and its value is discarded.
            sequence.ReadInteger();

            return new Node(typeName, new[] { reader.ReadNode(sequence) });
        }
    }
}
