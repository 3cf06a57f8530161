/*
 * Base for one parsing rule: FilterReader asks each condition in turn whether it matches a token,
 * and the first match consumes the operands.
 */
namespace FilterParser.Conditions
{
	public abstract class Condition
	{
		public abstract bool IsMatching(string name);
		public abstract Node CreateNode(FilterReader reader, Sequence sequence, string name);
	}
}
