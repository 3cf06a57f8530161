/*
 * Queue of filter tokens that the parsers read front to back; reads throw once it is empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace DraveVo.UI.Wpf.Filters
{
	public class Sequence
	{
		private readonly Queue<string> queue;

		public Sequence(IEnumerable<string> collection)
		{
			queue = new Queue<string>(collection);
		}

		/// <summary>
		/// Consumes the token only when it equals name, so optional markers can be tested without
		/// losing position.
		/// </summary>
		public bool Has(string name)
		{
			bool has = (queue.Any() && queue.Peek() == name);
			if (has)
			{
				queue.Dequeue();
			}
			return has;
		}

		public string ReadString()
		{
			return queue.Dequeue();
		}

		public int ReadInteger()
		{
			return int.Parse(queue.Dequeue());
		}

		public static Sequence FromText(string text)
		{
			// Quoted runs become one token without quotes: "property 'Gene Name'" yields
			// "property" and "Gene Name".
			return new Sequence(Regex.Matches(text, @"('(?:[^']+)'|(?:\S+))").Cast<Match>().Select(m => m.Value.Trim('\'')));
		}
	}
}
