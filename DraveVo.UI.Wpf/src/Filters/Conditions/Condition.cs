/*
 * Base for parsers that claim a condition name and build its node.
 */
namespace DraveVo.UI.Wpf.Filters.Conditions
{
	public abstract class Condition
	{
		public abstract bool IsMatching(string name);

		public abstract Node CreateNode(FilterReader reader, Sequence sequence, string name);
	}
}
