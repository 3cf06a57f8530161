/*
 * Reads optional marked blocks from a token sequence; each reader first tests for its marker token
 * and, when it is absent, consumes nothing and returns an empty dictionary or null.
 */
using System.Collections.Generic;

namespace DraveVo.UI.Wpf.Filters
{
	public static class SequenceExtensions
	{
		public static Dictionary<string, string> ReadProperties(Sequence sequence, string name)
		{
			Dictionary<string, string> properties = new Dictionary<string, string>();
			// Block layout is marker, count, then that many key and value token pairs; a repeated
			// key keeps its last value.
			if (sequence.Has(name))
			{
				int propertyCount = sequence.ReadInteger();
				for (int i = 0; i < propertyCount; ++i)
				{
					string key = sequence.ReadString();
					string value = sequence.ReadString();
					properties[key] = value;
				}
			}
			return properties;
		}

		public static Dictionary<string, string> ReadFilterProperties(this Sequence sequence)
		{
			return ReadProperties(sequence, "FilterProperties");
		}

		public static Dictionary<string, string> ReadFilterConditionProperties(this Sequence sequence)
		{
			return ReadProperties(sequence, "FilterConditionProperties");
		}

		public static string? ReadPropertyName(this Sequence sequence)
		{
			string? result = null;
			if (sequence.Has("property"))
			{
				// The token after "property" is skipped and the one after it is the name, so
				// "property x Mass" yields "Mass".
				sequence.ReadString();
				result = sequence.ReadString();
			}
			return result;
		}

		public static string? ReadConstantValue(this Sequence sequence)
		{
			string? result = null;
			if (sequence.Has("constant"))
			{
				sequence.ReadString();
				result = sequence.ReadString();
			}
			return result;
		}
	}
}
