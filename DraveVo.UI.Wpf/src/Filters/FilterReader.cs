/*
 * Parses a filter's tokens into Node trees and turns stored values into display text using the
 * given data type's columns. ReadNode takes the next token as a condition name and passes the
 * sequence to the first condition that claims it, which reads its own tokens and may call ReadNode
 * again for nested parts.
 */
using DraveVo.In.ProteomeDiscoverer.ORM.Model.Result;
using DraveVo.UI.Wpf.Filters.Conditions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DraveVo.UI.Wpf.Filters
{
	public class FilterReader
	{
		private readonly DataType entityDataType;
		private readonly Condition[] conditions;
		private const string positionPrefix = "position_id_";
		public string TypeName { get; set; }

		public FilterReader(DataType entityDataType)
		{
			this.entityDataType = entityDataType;
			// The first match wins, so BetweenCondition must come before BooleanCondition, whose
			// "is" prefix would also claim "isbetween".
			this.conditions = new Condition[]
			{
				new FilterCondition(),
				new GroupCondition(),
				new DataDistributionParticularCondition(),
				new DataDistributionAtLeastCondition(),
				new BetweenCondition(),
				new BooleanCondition(),
				new ShowAllCondition(),
				new DefaultCondition()
			};
		}

		public string GetBoxName(string type, string property, string value)
		{
			// Only values with the position prefix change: "position_id_2" becomes "2", then that
			// box's name if the column is found.
			if (value.StartsWith(positionPrefix))
			{
				value = value.Substring(positionPrefix.Length);
				int position = int.Parse(value);
				DataTypeColumn column = entityDataType.Columns.FirstOrDefault(c => c.DBColumnName == property);
				if (column != null)
				{
					value = column.DataDistributionMap.Boxes.FirstOrDefault(b => b.Position == position).Name;
				}
			}
			return value;
		}

		public string GetValue(string type, string property, string value)
		{
			DataTypeColumn column = entityDataType.Columns.FirstOrDefault(c => c.DBColumnName == property);
			if (column != null)
			{
				if (column.IsDataDistribution && column.DataDistributionMap != null && column.DataDistributionMap.Levels.Any())
				{
					// Levels are matched by comparing each threshold's ToString text with the raw
					// value.
					DataDistributionLevel level = column.DataDistributionMap.Levels.FirstOrDefault(l => l.Threshold.ToString() == value);
					if (level != null)
					{
						return level.Name;
					}
				}
				if (column.IsEnum && column.EnumDataType != null)
				{
					int id = int.Parse(value);
					return column.EnumDataType.Values.FirstOrDefault(v => v.EnumID == id).DisplayName;
				}
			}
			return value;
		}

		public IEnumerable<Node> ReadNodes(Sequence sequence)
		{
			// As an iterator, this reads the count token only when enumeration starts, and
			// enumerating twice reads further tokens, so materialize the result once.
			int conditionCount = sequence.ReadInteger();
			for (int i = 0; i < conditionCount; ++i)
			{
				yield return ReadNode(sequence);
			}
		}

		public Node ReadNode(Sequence sequence)
		{
			string name = sequence.ReadString();
			Condition condition = conditions.FirstOrDefault(c => c.IsMatching(name));
			// Any name that no condition claims stops the whole parse.
			if (condition == null)
				throw new Exception("Could not identify symbol '" + name + "'");
			return condition.CreateNode(this, sequence, name);
		}
	}
}
