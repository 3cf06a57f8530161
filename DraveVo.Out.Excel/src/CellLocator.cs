/*
 * Tracks a write cursor on one worksheet and turns it into cell ranges. The cursor holds the row
 * and column where the next header or data cell goes, and DataStartRow is the fixed row where data
 * begins.
 */
using OfficeOpenXml;
using System;

namespace DraveVo.Out.Excel;

public class CellLocator
{
    private readonly ExcelWorksheet worksheet;
    public int DataStartRow { get; }
    public int CurrentRow { get; set; }
    public int CurrentColumn { get; set; }

    public CellLocator(ExcelWorksheet worksheet, int headerStartRow, int dataStartRow)
    {
        DataStartRow = dataStartRow;
        CurrentRow = headerStartRow;
        CurrentColumn = 1;

        this.worksheet = worksheet;
    }

    /// <summary>
    /// The range starts at the cursor and spans width columns to the right and height rows down.
    /// For example, cursor (3,2) with width 3 and height 2 gives rows 3–4 and columns 2–4. A
    /// non-positive size returns null.
    /// </summary>
    public ExcelRange RangeFromCurrentLocation(int width = 1, int height = 1)
    {
        if (width <= 0 || height <= 0)
        {
            return null;
        }

        var lastRow = CurrentRow + height - 1;
        var lastColumn = CurrentColumn + width - 1;
        return worksheet.Cells[CurrentRow, CurrentColumn, lastRow, lastColumn];
    }

    public ExcelRange GetDataRange(int columnCount, int rowCount)
    {
        // The end row and column are clamped to the package's maximum sheet size, so the range
        // stays addressable.
        var maxRow = Math.Min(DataStartRow + rowCount, ExcelPackage.MaxRows);
        var maxColumn = Math.Min(CurrentColumn + columnCount - 1, ExcelPackage.MaxColumns);
        return worksheet.Cells[DataStartRow, CurrentColumn, maxRow, maxColumn];
    }
}
