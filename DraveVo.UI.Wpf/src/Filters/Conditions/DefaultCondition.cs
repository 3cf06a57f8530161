/*
 * Catch-all condition that matches every name and turns it into a readable operator label.
 */
namespace DraveVo.UI.Wpf.Filters.Conditions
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
            // For example, "datadistribution_level_greater_than" loses both prefixes and becomes
            // "greater than". A name without the prefixes only has its underscores replaced.
            if (name.StartsWith(dataDistributionPrefix))
            {
                name = name[dataDistributionPrefix.Length..];
                if (name.StartsWith(levelPrefix))
                    name = name[levelPrefix.Length..];
            }
            name = name.Replace("_", " ");
            // These reads must keep the stream order of properties, then property name, then
            // constant value.
            var properties = sequence.ReadFilterConditionProperties();
            var propertyName = sequence.ReadPropertyName();
            var displayName = propertyName;
            if (properties.TryGetValue("NamedComparableFilterCondition/DisplayPropertyHint", out var value))
            {
                displayName = value;
            }
            var selectedValue = sequence.ReadConstantValue();
            return new Node(displayName, name, selectedValue);
        }
    }
}
