/*
 * Represents one column of a sheet layout: its template, an optional value accessor, nested child
 * columns and the item the column was created for.
 */
using DraveVo.Core.Xml;
using DraveVo.Data.Accessors;

namespace DraveVo.Out.Excel.Model;

public class Column
{
    public Column(ColumnTemplate template, DataAccessor? accessor, Column[] columns, object definingItem)
    {
        Template = template;
        Accessor = accessor;
        Columns = columns;
        DefiningItem = definingItem;
    }
    
    public ColumnTemplate Template { get; }

    /// <summary>
    /// Can be null for grouping columns
    /// </summary>
    public DataAccessor? Accessor { get; }
    public Column[] Columns { get; }
    public object DefiningItem { get; }
    
    /// <summary>
    /// A column gets a title cell when its template names it or when it reads values through an
    /// accessor, so a grouping column without a display name has no title.
    /// </summary>
    public bool HasTitle => Template.DisplayName != null || Accessor != null;
}
