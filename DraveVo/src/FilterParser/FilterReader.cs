/*
 * Recursive-descent parser for tokenized filter hints. ReadNode takes the next token, finds the
 * first condition that accepts it, and lets that condition read its operands and nested nodes from
 * the same Sequence. Conditions call back into ReadNode, ReadNodes, GetBoxName and GetValue, and
 * FilterCondition sets TypeName. The entity data type supplies column metadata to turn stored
 * positions, thresholds and enum ids into display names.
 */
using DraveVo.ORM.Model.Result;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FilterParser
{
	public class FilterReader
	{
		private const string positionPrefix = "position_id_";

		private readonly DataType entityDataType;
		private readonly Conditions.Condition[] conditions;

		public string TypeName { get; set; }

		public FilterReader(DataType entityDataType)
		{
			this.entityDataType = entityDataType;
			// Order matters: exact and prefix matches are tried first, and DefaultCondition
			// accepts any name, so it must stay last.
			conditions = new Conditions.Condition[]
			{
				new Conditions.FilterCondition(),
				new Conditions.GroupCondition(),
				new Conditions.DataDistributionCondition(),
				new Conditions.BetweenCondition(),
				new Conditions.BooleanCondition(),
				new Conditions.ShowAllCondition(),
				new Conditions.DefaultCondition(),
			};
		}

		/// <summary>
		/// Only values starting with position_id_ are translated, and the suffix must parse as an
		/// int; values whose property has no column come back without the prefix.
		/// </summary>
		public string GetBoxName(string type, string property, string value)
		{
			if (value.StartsWith(positionPrefix))
			{
				value = value.Substring(positionPrefix.Length);
				int position = int.Parse(value);
				var column = entityDataType.Columns.FirstOrDefault(c => c.DBColumnName == property);
				if (column != null)
				{
					value = column.DataDistributionMap.Boxes.FirstOrDefault(b => b.Position == position).Name;
				}
			}
			return value;
		}

		/// <summary>
		/// First tries a distribution level whose threshold text equals value, then an enum entry
		/// whose id equals the parsed value; otherwise it returns the raw value.
		/// </summary>
		public string GetValue(string type, string property, string value)
		{
			var column = entityDataType.Columns.FirstOrDefault(c => c.DBColumnName == property);
			if (column != null)
			{
				if (column.IsDataDistribution && column.DataDistributionMap != null && column.DataDistributionMap.Levels.Any())
				{
					var level = column.DataDistributionMap.Levels.FirstOrDefault(l => l.Threshold.ToString() == value);
					if (level != null)
					{
						return level.Name;
					}
				}
				if (column.IsEnum && column.EnumDataType != null)
				{
					var id = int.Parse(value);
					return column.EnumDataType.Values.FirstOrDefault(v => v.EnumID == id).DisplayName;
				}
			}
			return value;
		}

		public IEnumerable<Node> ReadNodes(Sequence sequence)
		{
			// The count token comes before the children, e.g. "2 TRUE TRUE" yields two nodes; as
			// an iterator, nothing is read until the result is enumerated.
			int conditionCount = sequence.ReadInteger();
			for (int i = 0; i < conditionCount; i++)
			{
				yield return ReadNode(sequence);
			}
		}

		public Node ReadNode(Sequence sequence)
		{
			string name = sequence.ReadString();
			var condition = conditions.FirstOrDefault(c => c.IsMatching(name));
			if (condition == null)
			{
				throw new Exception("Could not identify symbol '" + name + "'");
			}
			return condition.CreateNode(this, sequence, name);
		}
	}
}
