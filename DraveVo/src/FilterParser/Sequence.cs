/*
 * Token queue for filter hint text. FromText splits on whitespace but keeps single-quoted runs as
 * one token, and readers dequeue tokens in strict order. Has consumes a token only when it
 * matches, which lets optional sections such as FilterProperties, property and constant be
 * skipped. Reading from an empty queue throws, and ReadInteger throws on non-numeric text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace FilterParser
{
	public class Sequence
	{
		private readonly Queue<string> queue;

		public Sequence(IEnumerable<string> collection)
		{
			queue = new Queue<string>(collection);
		}

		public bool Has(string name)
		{
			bool has = queue.Any() && queue.Peek() == name;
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
			return new Sequence(
				from m in Regex.Matches(text, "'(?:[^']+)'|(?:\\S+)").Cast<Match>()
				select m.Value.Trim('\'')
			);
		}
	}

	public static class SequenceExtensions
	{
		/// <summary>
		/// Returns an empty dictionary without consuming anything when the section marker is
		/// absent.
		/// </summary>
		public static Dictionary<string, string> ReadProperties(Sequence sequence, string name)
		{
			var dictionary = new Dictionary<string, string>();
			if (sequence.Has(name))
			{
				int propertyCount = sequence.ReadInteger();
				for (int i = 0; i < propertyCount; i++)
				{
					string key = sequence.ReadString();
					string value = sequence.ReadString();
					// A repeated key keeps its last value.
					dictionary[key] = value;
				}
			}
			return dictionary;
		}
		public static Dictionary<string, string> ReadFilterProperties(this Sequence sequence)
		{
			return ReadProperties(sequence, "FilterProperties");
		}

		public static Dictionary<string, string> ReadFilterConditionProperties(this Sequence sequence)
		{
			return ReadProperties(sequence, "FilterConditionProperties");
		}

		public static string ReadPropertyName(this Sequence sequence)
		{
			string property = null;
			// The token after the marker is skipped, and the one after that is the name;
			// ReadConstantValue uses the same layout.
			if (sequence.Has("property"))
			{
				sequence.ReadString();
				property = sequence.ReadString();
			}
			return property;
		}

		public static string ReadConstantValue(this Sequence sequence)
		{
			string value = null;
			if (sequence.Has("constant"))
			{
				sequence.ReadString();
				value = sequence.ReadString();
			}
			return value;
		}
	}
}
