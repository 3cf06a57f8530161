/*
 * Serves as the object that Python layout scripts reach as the variable "context", and carries the
 * current sheet, column and row state between them. The caller runs SetupAndSwitchToSheet once per
 * sheet and then SetupAndSwitchToDataColumn for each data column. After that it calls
 * UpdateRowBasedOnCurrentState repeatedly until that returns false. All three share the cell
 * locator and a snapshot of the sheet's row items. Scripts run inside the setup calls and can
 * subscribe to the row events to change Value before it is written.
 */
using System.Collections;
using DraveVo.Data.Accessors;
using DraveVo.Data.Containers;
using OfficeOpenXml;

namespace DraveVo.Out.Excel.Model;

public class ScriptContext
{
    private readonly PythonEngine engine;
    /// <summary>
    /// Set by SetupAndSwitchToSheet and then read by the column and row steps, so a sheet must be
    /// set up before any column.
    /// </summary>
    private CellLocator locator = null!;
    /// <summary>
    /// Replaced for every column by SetupAndSwitchToDataColumn.
    /// </summary>
    private IEnumerator rowEnumerator = null!;

    public ScriptContext(PythonEngine engine)
    {
        this.engine = engine;
        // Registering the instance under "context" lets every evaluated script read and set the
        // marked properties and subscribe to the events.
        engine.SetVariable("context", this);
    }

    [UsedInPythonLayouting(true)]
    public ExcelWorksheet Worksheet { get; internal set; } = null!;

    /// <summary>
    /// Reset from the sheet template on every sheet switch, so a script's change lasts only until
    /// the next sheet.
    /// </summary>
    [UsedInPythonLayouting(true)]
    public bool IsEnabled { get; set; }

    [UsedInPythonLayouting(true)]
    public IDataContainer RowContainer { get; internal set; } = null!;
    
    [UsedInPythonLayouting(true)]
    public DataAccessor Accessor { get; internal set; } = null!;

    /// <summary>
    /// A snapshot of the sheet's container taken once per sheet, so every column enumerates the
    /// same items and the data range height matches the row count.
    /// </summary>
    [UsedInPythonLayouting(false)]
    private object[] RowItems { get; set; } = null!;
    
    /// <summary>Title range for current spreadsheet or null if a column doesn't have a name or accessor</summary>
    [UsedInPythonLayouting(true)]
    public ExcelRange? TitleRange { get; internal set; }

    /// <summary>Header range for current spreadsheet</summary>
    [UsedInPythonLayouting(true)]
    public ExcelRange? HeaderRange { get; internal set; }

    /// <summary>Data value column range for current column, not including the title</summary>
    [UsedInPythonLayouting(true)]
    public ExcelRange? DataRange { get; internal set; }

    [UsedInPythonLayouting(true)]
    public ExcelColumn Column { get; internal set; } = null!;
    
    /// <summary>The parent item for current column</summary>
    [UsedInPythonLayouting(true)]
    public object ColumnDefiningItem { get; set; } = null!;

    [UsedInPythonLayouting(true)]
    public ExcelRow Row { get; internal set; } = null!;
    
    /// <summary>Current row item in container</summary>
    [UsedInPythonLayouting(true)]
    public object RowItem { get; set; } = null!;
    
    /// <summary>Cell range of the value for current column</summary>
    [UsedInPythonLayouting(true)]
    public ExcelRange? ValueRange { get; internal set; } 
    
    /// <summary>Value for current column</summary>
    [UsedInPythonLayouting(true)]
    public object? Value { get; set; }


    /// <summary>Called before the value for current row is written</summary>
    [UsedInPythonLayouting(true)]
    public event Action<ScriptContext>? BeforeRowValueChanged;

    /// <summary>Called after all values for current column are written</summary>
    [UsedInPythonLayouting(true)]
    public event Action<ScriptContext>? AfterAllRowValuesChanged;


    internal void SetupAndSwitchToSheet(Sheet sheet, ExcelWorksheet worksheet, CellLocator sheetCellLocator)
    {
        Worksheet = worksheet;
        
        IsEnabled = sheet.Template.IsEnabled;
        locator = sheetCellLocator;

        // The sheet title goes into the top-left cell, and TitleRange points there until a column
        // replaces it.
        TitleRange = Worksheet.Cells[1, 1];
        TitleRange.Value = Worksheet.Name;
        
        RowContainer = sheet.Container;

        // A null container gives an empty array, so the data ranges cover zero data rows.
        RowItems = RowContainer?.ToArray() ?? Array.Empty<object>();

        int width = sheet.Columns.GetWidth();
        int height = sheet.Columns.GetHeight();
        
        // The ranges are built only when the column tree spans at least one cell, so that scripts
        // see null for an empty layout.
        if (width > 0 && height > 0)
        {
            HeaderRange = sheetCellLocator.RangeFromCurrentLocation(width, height);
            DataRange = sheetCellLocator.GetDataRange(width, RowItems.Length);
        }
        else
        {
            HeaderRange = null;
            DataRange = null;
        }
        
        // The sheet script runs after the ranges are set, so it can read and format them.
        engine.Evaluate(sheet.Template.Script);
    }

    internal void SetupAndSwitchToDataColumn(Column column)
    {
        // Accessor is read for each row item in UpdateRowBasedOnCurrentState.
        Accessor = column.Accessor!;
        
        int width = column.GetWidth();
        int height = column.GetHeight();

        // Both ranges start at the locator's current position: for example, a column 2 wide and 1
        // high gets a 2x1 header range and a 2-wide data range with one row per item.
        HeaderRange = locator.RangeFromCurrentLocation(width, height);
        DataRange = locator.GetDataRange(width, RowItems.Length);

        Row = Worksheet.Row(locator.CurrentRow);
        
        // A fresh enumerator means each column starts again at the first row item.
        rowEnumerator = RowItems.GetEnumerator();
        
        Column = Worksheet.Column(locator.CurrentColumn);
        ColumnDefiningItem = column.DefiningItem;
        
        if (column.HasTitle)
        {
            // The title is one cell at the current position, and its text comes from the engine.
            TitleRange = locator.RangeFromCurrentLocation(1, 1);
            TitleRange.Value = engine.GetDisplayName(column);

            if (!string.IsNullOrWhiteSpace(column.Template.Description))
                TitleRange.AddComment(column.Template.Description, "DraveVo");
        }
        else
        {
            TitleRange = null;
        }

        // Handlers from the previous column are dropped before this column's script runs, so
        // subscriptions affect only the column that made them.
        BeforeRowValueChanged = null;
        AfterAllRowValuesChanged = null;
        
        engine.Evaluate(column.Template.Script);
    }

    /// <summary>
    /// Moves to the next row item and writes its value at the locator's current cell; the locator
    /// is not advanced here. Returns false once all items are used.
    /// </summary>
    internal bool UpdateRowBasedOnCurrentState()
    {
        if (rowEnumerator.MoveNext())
        {
            Row = Worksheet.Row(locator.CurrentRow);
            RowItem = rowEnumerator.Current;
            ValueRange = locator.RangeFromCurrentLocation(1, 1);
            // The accessor's value can be replaced by a BeforeRowValueChanged handler before it is
            // written.
            Value = Accessor.GetValue(RowItem);
            
            BeforeRowValueChanged?.Invoke(this);

            // A null value leaves the cell untouched rather than clearing it.
            if (Value != null)
                Worksheet.SetValue(locator.CurrentRow, locator.CurrentColumn, Value);
            
            return true;
        }

        // Fires when enumeration ends, just before false tells the caller that the column is
        // finished.
        AfterAllRowValuesChanged?.Invoke(this);
        
        return false;
    }
}
