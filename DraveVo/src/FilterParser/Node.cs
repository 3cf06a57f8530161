/*
 * Tree node for a parsed filter: a leaf carries name, predicate and value, while a group or filter
 * node carries a name and child nodes.
 */
using System.Collections.Generic;
using System.Linq;

namespace FilterParser
{
	public class Node
	{
		public string Name { get; }
		public string Predicate { get; }
		public string Value { get; }

		public Node[] Nodes { get; }

		/// <summary>
		/// Null parts join as empty strings, so a group node's Text is its name followed by two
		/// spaces.
		/// </summary>
		public string Text => string.Join(" ", Name, Predicate, Value);

		public Node(string name, IEnumerable<Node> nodes = null)
		{
			Name = name;
			// Children are copied into an array, and a missing list becomes an empty array rather
			// than null.
			Nodes = nodes?.ToArray() ?? new Node[0];
		}

		public Node(string name, string predicate, string value) : this(name)
		{
			Predicate = predicate;
			Value = value;
		}

		public override string ToString()
		{
			return string.Join(" ", Name, Predicate, Value);
		}
	}
}
