/*
 * Turns a data-distribution condition whose name starts with the particular prefix into a display
 * node that shows both the protein value and the box it falls in.
 */
using System.Linq;

namespace DraveVo.UI.Wpf.Filters.Conditions
{
    public class DataDistributionParticularCondition : Condition
    {
        private const string operatorPrefix = "datadistribution_particular";
        private const string positionPrefix = "position_id_";

        public override bool IsMatching(string name)
        {
            return name.StartsWith(operatorPrefix);
        }

        public override Node CreateNode(FilterReader reader, Sequence sequence, string name)
        {
            // The sequence is consumed in a fixed order: properties, then property name, then
            // constant value, then the nested node. Reordering these reads would misparse the
            // stream.
            var properties = sequence.ReadFilterConditionProperties();
            var propertyName = sequence.ReadPropertyName();
            var selectedValue = sequence.ReadConstantValue();
            var displayName = propertyName;
            if (properties.TryGetValue("NamedComparableFilterCondition/DisplayPropertyHint", out var value))
            {
                displayName = value;
            }

            // Uses the reader's TypeName, which FilterCondition records from the first Filter it
            // reads.
            var displayValue = reader.GetBoxName(reader.TypeName, propertyName, selectedValue);
            // Only the first nested node is used, and First throws if the read yields none.
            var innerNode = reader.ReadNode(sequence).Nodes.First();
            var displayProteinValue = reader.GetValue("TargetProtein", propertyName, innerNode.Value);

            return new Node(displayName ?? "", innerNode.Predicate + " " + displayProteinValue, "in '" + displayValue + "'");
        }
    }
}
