/*
 * Builds an Excel package from a layout file. LayoutFactory first produces the sheets and column
 * trees, using the shared PythonEngine for the layout script and conditions. Each sheet then
 * becomes a worksheet with its macro code and VBA modules, and each column tree writes merged
 * header cells and data rows through one CellLocator cursor. The engine's Context is switched to
 * each sheet and column before writing, and it decides whether a sheet is kept and how many data
 * rows a column gets. On cancellation or an exception, the partly built package is disposed.
 */
using log4net;
using DraveVo.Data.Providers;
using DraveVo.Out.Excel.Model;
using OfficeOpenXml;
using OfficeOpenXml.VBA;
using System;
using System.Linq;
using System.Threading;

namespace DraveVo.Out.Excel;

public class ExcelPackageBuilder
{
    private readonly DataProvider provider;
    private readonly PythonEngine engine;

    private readonly ILog log = LogManager.GetLogger(typeof(ExcelPackageBuilder));

    public ExcelPackageBuilder(DataProvider provider)
    {
        this.provider = provider;

        // One engine serves both layout preprocessing and sheet writing, so names defined by the
        // layout script stay visible in its scope while sheets are written.
        engine = new PythonEngine(provider);
    }

    public ExcelPackage Build(string layoutPath, CancellationToken cancellationToken)
    {
        log.Info("Preprocessing excel sheet layout...");
        Layout layout = LayoutFactory.CreateFromFile(provider, engine, layoutPath, cancellationToken);
        if (layout == null)
        {
            return null;
        }

        var newPackage = new ExcelPackage();
        ExcelWorkbook workbook = newPackage.Workbook;
        // Worksheet code modules and the module imports in ImportModule rely on a VBA project
        // existing in the workbook.
        workbook.CreateVBAProject();

        log.Info("Writing excel sheets...");
        try
        {
            foreach (Sheet sheet in layout.Sheets)
            {
                // Cancellation is checked only between sheets, so a sheet that has started is
                // written to the end.
                if (cancellationToken.IsCancellationRequested)
                {
                    newPackage.Dispose();
                    return null;
                }

                BuildAndAddNewWorksheetFromSheet(workbook, sheet);
            }
        }
        catch
        {
            newPackage.Dispose();
            throw;
        }

        return newPackage;
    }

    private void BuildAndAddNewWorksheetFromSheet(ExcelWorkbook workbook, Sheet sheet)
    {
        ExcelWorksheet worksheet = workbook.Worksheets.Add(sheet.Template.Name);
        worksheet.CodeModule.Code = sheet.MacroCode;

        // Outline summary rows and columns are placed above and to the left of their detail.
        worksheet.OutLineSummaryRight = false;
        worksheet.OutLineSummaryBelow = false;

        // Headers start at row 3, and data starts just below the tallest header. For example, a
        // header tree two rows high puts data at row 5.
        int headerStartRow = 3;
        int dataStartRow = headerStartRow + ColumnCollectionExtensions.GetHeight(sheet.Columns);
        var locator = new CellLocator(worksheet, headerStartRow, dataStartRow);

        log.Debug($"Setting up sheet '{sheet.Template.Name}'.");
        // The sheet must be set up before IsEnabled is read, because the script decides there
        // whether the sheet is kept. A rejected worksheet is deleted again.
        engine.Context.SetupAndSwitchToSheet(sheet, worksheet, locator);
        if (engine.Context.IsEnabled)
        {
            log.Debug($"Writing sheet '{sheet.Template.Name}'.");
            foreach (Column column in sheet.Columns)
            {
                BuildColumnRecursive(column, locator);
            }
        }
        else
        {
            workbook.Worksheets.Delete(worksheet);
            log.Debug($"Skipped sheet '{sheet.Template.Name}' by script.");
        }

        // Modules are imported even for a sheet the script skipped.
        foreach (VbaModule module in sheet.VbaClassesAndModules)
        {
            ImportModule(workbook, module);
        }
    }

    private void ImportModule(ExcelWorkbook workbook, VbaModule moduleObject)
    {
        string moduleName = moduleObject.Name;
        // The duplicate check ignores case and covers modules already imported for earlier sheets,
        // so the first module with a given name wins.
        if (workbook.VbaProject.Modules.Select(x => x.Name).Any(x => string.Equals(moduleName, x, StringComparison.OrdinalIgnoreCase)))
        {
            log.Error($"Duplicate name of imported module ({moduleName}). Will skip it, but some features will most likely be broken.");
            return;
        }

        ExcelVBAModule module = null;
        // Any other module type leaves module null, and nothing is added.
        switch (moduleObject.Type)
        {
            case VbaModuleType.Module:
                module = workbook.VbaProject.Modules.AddModule(moduleName);
                break;
            case VbaModuleType.Class:
                module = workbook.VbaProject.Modules.AddClass(moduleName, false);
                break;
        }

        if (module is not null)
        {
            module.Code = moduleObject.Code;
        }
    }

    /// <summary>
    /// A titled group merges one title row across its width and lays out its children one row
    /// lower. The row is restored afterwards so siblings start on the same row. Only leaves advance
    /// CurrentColumn, so a group spans exactly its leaf count.
    /// </summary>
    private void BuildColumnRecursive(Column column, CellLocator locator)
    {
        engine.Context.SetupAndSwitchToDataColumn(column);
        if (column.Columns.Any())
        {
            if (column.HasTitle)
            {
                locator.RangeFromCurrentLocation(column.GetWidth()).Merge = true;
                locator.CurrentRow++;
            }

            foreach (var exportColumn in column.Columns)
            {
                BuildColumnRecursive(exportColumn, locator);
            }

            if (column.HasTitle)
            {
                locator.CurrentRow--;
            }
        }
        else
        {
            // A leaf header stretches from the current row down to the row above the data. For
            // example, with DataStartRow 5, a leaf at row 3 gets a two-row merged header.
            int headerHeight = locator.DataStartRow - locator.CurrentRow;
            locator.RangeFromCurrentLocation(1, headerHeight).Merge = true;

            int headerRow = locator.CurrentRow;
            locator.CurrentRow = locator.DataStartRow;
            // Data rows are written one below another for as long as the context reports another
            // row. The cursor then returns to the header row and moves one column right.
            while (engine.Context.UpdateRowBasedOnCurrentState())
            {
                locator.CurrentRow++;
            }

            locator.CurrentRow = headerRow;
            locator.CurrentColumn++;
        }
    }
}
