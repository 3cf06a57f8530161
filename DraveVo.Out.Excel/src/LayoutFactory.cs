/*
 * Reads a layout XML file, and the sheet files it references, into Layout, Sheet and Column
 * models, resolving every path against the layout's folder. The layout script runs first, so its
 * definitions are available to the column conditions evaluated afterwards. Sheets are produced
 * lazily but materialized in CreateFromFile. Cancellation returns null before loading, or ends the
 * sheet list early. Each column template can expand into several columns, one per object of its
 * data type. A template is dropped when its condition is false or when it ends up with neither an
 * accessor nor child columns.
 */
using log4net;
using DraveVo.Core.Xml;
using DraveVo.Data.Accessors;
using DraveVo.Data.Containers;
using DraveVo.Data.Providers;
using DraveVo.Out.Excel.Model;
using DraveVo.Utils.Xml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace DraveVo.Out.Excel;

public static class LayoutFactory
{
    private static readonly ILog log = LogManager.GetLogger(typeof(LayoutFactory));

    public static Layout CreateFromFile(DataProvider provider, PythonEngine engine, string fileName, CancellationToken cancellationToken)
    {
        // Script, sheet, macro and module references are all relative to this directory.
        var rootPath = Path.GetDirectoryName(fileName);
        if (cancellationToken.IsCancellationRequested)
        {
            return null;
        }

        log.Debug($"Loading layout from file '{fileName}'.");
        var layoutTemplate = Deserialize.FromFile<LayoutTemplate>(fileName);
        if (cancellationToken.IsCancellationRequested)
        {
            return null;
        }

        string scriptCode = GetScriptCode(rootPath, layoutTemplate);
        // When no script is referenced, the code is null and an empty string is executed, which
        // does nothing.
        engine.Evaluate(scriptCode);

        Sheet[] sheets = CreateSheets(provider, engine, rootPath, layoutTemplate, cancellationToken).ToArray();
        return new Layout(layoutTemplate, sheets);
    }

    private static string GetScriptCode(string rootPath, LayoutTemplate template)
    {
        if (string.IsNullOrWhiteSpace(template.ScriptReference))
        {
            return null;
        }

        var scriptPath = Path.Combine(rootPath, template.ScriptReference);
        log.Debug($"Loading layout script from file '{scriptPath}'.");
        return File.ReadAllText(scriptPath);
    }

    private static IEnumerable<Sheet> CreateSheets(DataProvider provider, PythonEngine engine, string rootPath, LayoutTemplate layoutTemplate, CancellationToken cancellationToken)
    {
        foreach (var fileName in layoutTemplate.SheetReferences)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                yield break;
            }

            var sheetTemplate = Deserialize.FromFile<SheetTemplate>(Path.Combine(rootPath, fileName));
            log.Debug($"Preprocessing sheet {sheetTemplate.Name}...");

            // sheet macro code
            var macroCode = string.Empty;
            // Without a macro reference the sheet's macro code stays an empty string.
            if (!string.IsNullOrWhiteSpace(sheetTemplate.MacroReference))
            {
                macroCode = File.ReadAllText(Path.Combine(rootPath, sheetTemplate.MacroReference));
            }


            // modules like class, module
            var vbaModules = new List<VbaModule>();
            foreach (var moduleRef in sheetTemplate.ModuleReferences)
            {
                // Entries with a blank path are skipped silently. Any other invalid entry throws
                // in ImportVbaModule.
                if (string.IsNullOrWhiteSpace(moduleRef.Path))
                {
                    continue;
                }

                vbaModules.Add(ImportVbaModule(moduleRef, rootPath));
            }

            // columns
            var container = provider.GetData(sheetTemplate.DatatypeName) as IDataContainer;
            Column[] sheetColumns = BuildSheetColumns(provider, engine, container, sheetTemplate);

            yield return new Sheet(sheetTemplate, container, sheetColumns, macroCode, vbaModules);
        }
    }

    private static Column[] BuildSheetColumns(DataProvider provider, PythonEngine engine, IDataContainer container, SheetTemplate sheetTemplate)
    {
        var result = Array.Empty<Column>();
        if (container is not null)
        {
            // Top-level templates start with no defining object. Only nested templates inherit one
            // from their parent's rows.
            result = sheetTemplate.ColumnTemplates.SelectMany(ct => BuildColumnsRecursive(provider, engine, container, ct, null)).ToArray();
        }

        return result;
    }

    private static VbaModule ImportVbaModule(ModuleReference moduleRef, string rootPath)
    {
        VbaModuleType type;
        // The type string must match exactly, including case. Any other value throws.
        switch (moduleRef.TypeString)
        {
            case "module":
                type = VbaModuleType.Module;
                break;

            case "class":
                type = VbaModuleType.Class;
                break;

            default:
                throw new ArgumentException("Unexpected type");
        }

        var modulePath = Path.Combine(rootPath, moduleRef.Path);
        // A missing module file throws instead of yielding an empty module.
        if (!File.Exists(modulePath))
        {
            throw new ArgumentException("Referenced file does not exist " + modulePath);
        }

        return new VbaModule { Name = moduleRef.Name, Type = type, Code = File.ReadAllText(modulePath) };
    }

    private static IEnumerable<Column> BuildColumnsRecursive(DataProvider provider, PythonEngine engine, IDataContainer currentContainer, ColumnTemplate columnTemplate, object columnDefiningObject)
    {
        if (!IsConsidered(columnTemplate, engine))
        {
            yield break;
        }

        DataAccessor accessor = GetAccessor(currentContainer, columnTemplate);
        // Data type names beginning with "@" are rejected outright for repetition.
        if (!string.IsNullOrWhiteSpace(columnTemplate.DataTypeName) && columnTemplate.DataTypeName.StartsWith("@"))
        {
            throw new NotSupportedException("Don't use @ expressions in for-each");
        }

        // An unknown or null data type gives no rows. The template then runs once with the
        // parent's defining object, so it yields at most one column. For example, a data type with
        // 3 objects can yield up to 3 columns, each passing its object down to its children.
        object[] currentRows = provider.GetData<IEnumerable<object>>(columnTemplate.DataTypeName)?.ToArray()
                               ?? Array.Empty<object>();

        currentRows = currentRows.Any() ? currentRows : new[] { columnDefiningObject };

        bool hasAccessor = accessor != null;
        bool returnedSomething = false;
        foreach (var currentColumnDefiningObject in currentRows)
        {
            // Children share the parent's container but receive the current row's object as their
            // defining object.
            var subColumns = columnTemplate.Columns.SelectMany(column => BuildColumnsRecursive(provider, engine, currentContainer, column, currentColumnDefiningObject)).ToArray();
            // A group whose children were all dropped, and which has no accessor of its own,
            // disappears as well.
            if (subColumns.Any() || hasAccessor)
            {
                returnedSomething = true;
                yield return new Column(columnTemplate, accessor, subColumns, currentColumnDefiningObject);
            }
        }

        if (!returnedSomething)
        {
            log.Debug($"Skipped column '{columnTemplate.DisplayName ?? columnTemplate.PropertyName ?? columnTemplate.DataTypeName}' because no property found.");
        }
    }

    private static bool IsConsidered(ColumnTemplate template, PythonEngine engine)
    {
        // A blank condition always passes. A condition that evaluates to null counts as false.
        return string.IsNullOrWhiteSpace(template.Condition) || engine.Evaluate<bool?>(template.Condition).GetValueOrDefault();
    }

    private static DataAccessor GetAccessor(IDataContainer container, ColumnTemplate template)
    {
        IEnumerable<DataAccessor> accessors = Enumerable.Empty<DataAccessor>();
        // TermName takes priority over PropertyName. It first tries accessors whose semantics
        // match the whole '|' separated set at once. Failing that, it tries each term in order, so
        // with "a|b" an accessor for a beats one for b.
        if (!string.IsNullOrWhiteSpace(template.TermName))
        {
            var termNames = template.TermName.Split('|');
            accessors = container.Accessors.Where(accessor => accessor.Semantics.Contains(termNames));
            if (!accessors.Any())
            {
                // If no direct match, try to match individually.
                accessors = termNames
                    .SelectMany(termName => container.Accessors.Where(accessor => accessor.Semantics.Contains(termName)));
            }
        }
        else if (!string.IsNullOrWhiteSpace(template.PropertyName))
        {
            // If it's a property, there is only one accessor with that name.
            accessors = template.PropertyName.Split('|')
                .Select(container.GetRegisteredAccessorOrDefault)
                .Where(accessor => accessor != null);
        }

        // With neither name set, or with no match, the result is null.
        return accessors.FirstOrDefault();
    }
}
