/*
 * Turns an "isbetween" token into a node whose value joins the next two constants with " and ", so
 * 5 and 10 give "5 and 10".
 */
namespace DraveVo.UI.Wpf.Filters.Conditions
{
	public class BetweenCondition : Condition
	{
		public override bool IsMatching(string name)
		{
			return name == "isbetween";
		}

		public override Node CreateNode(FilterReader reader, Sequence sequence, string name)
		{
			string? property = sequence.ReadPropertyName();
			string? value1 = sequence.ReadConstantValue();
			string? value2 = sequence.ReadConstantValue();
			return new Node(property!, "between", value1 + " and " + value2);
		}
	}
}
