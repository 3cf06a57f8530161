/*
 * Holds one parsed filter entry, either a leaf with name, predicate and value or a named group of
 * child nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DraveVo.UI.Wpf.Filters
{
	public class Node
	{
		public string Name { get; }
		public string Predicate { get; }
		public string Value { get; }
		/// <summary>
		/// Group nodes have null Predicate and Value, which string.Join treats as empty, leaving
		/// trailing spaces.
		/// </summary>
		public string Text => string.Join(" ", Name, Predicate, Value);
		public Node[] Nodes { get; }

		public Node(string name, IEnumerable<Node> nodes = null)
		{
			Name = name;
			Nodes = nodes?.ToArray() ?? Array.Empty<Node>();
		}

		public Node(string name, string predicate, string value)
			: this(name, nodes: null)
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
