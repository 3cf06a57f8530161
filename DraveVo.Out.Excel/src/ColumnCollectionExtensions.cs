/*
 * Measures how much of the worksheet a column tree occupies. A leaf is one cell. A group is as
 * wide as the sum of its children's widths and as tall as its tallest child, plus one row when it
 * has a title.
 */
using DraveVo.Out.Excel.Model;
using System.Collections.Generic;
using System.Linq;

namespace DraveVo.Out.Excel;

public static class ColumnCollectionExtensions
{
    public static int GetWidth(this Column dataColumn)
    {
        if (dataColumn.Columns.Any())
        {
            return dataColumn.Columns.GetWidth();
        }
        else
        {
            return 1;
        }
    }

    public static int GetHeight(this Column dataColumn)
    {
        if (dataColumn.Columns.Any())
        {
            return (dataColumn.HasTitle ? 1 : 0) + dataColumn.Columns.GetHeight();
        }
        else
        {
            return 1;
        }
    }

    public static int GetWidth(this IEnumerable<Column> dataColumns)
    {
        return !dataColumns.Any() ? 0 : dataColumns.Sum(GetWidth);
    }

    public static int GetHeight(this IEnumerable<Column> dataColumns)
    {
        // Height uses the maximum, not the sum, because sibling headers sit side by side. An empty
        // sequence gives 0.
        return !dataColumns.Any() ? 0 : dataColumns.Max(GetHeight);
    }
}
