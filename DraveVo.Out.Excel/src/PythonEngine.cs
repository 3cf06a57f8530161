/*
 * Wraps an IronPython engine with one shared scope in which layout scripts, column conditions and
 * display-name expressions all run. The host's assemblies are loaded so scripts can use these
 * types. The script context, the data provider and the logger are exposed as the globals context,
 * dataprovider and log. Code is unindented before execution so that snippets indented inside XML
 * still run.
 */
using log4net;
using Microsoft.Scripting.Hosting;
using DraveVo.Data.Accessors;
using DraveVo.Data.Containers;
using DraveVo.Data.Providers;
using DraveVo.Out.Excel.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace DraveVo.Out.Excel;

public class PythonEngine : IDisposable
{
    private const char LineFeed = '\n';
    private const char Tabulator = '\t';

    private const string ExpressionPrefix = "@";

    private readonly ScriptEngine engine;
    private readonly ScriptScope scope;

    public ScriptContext Context { get; }

    private readonly ILog log = LogManager.GetLogger(typeof(PythonEngine));

    public PythonEngine(DataProvider dataProvider)
    {
        engine = IronPython.Hosting.Python.CreateEngine();
        scope = engine.CreateScope();

        var thisAssembly = Assembly.GetExecutingAssembly();
        // The executing assembly and each assembly it directly references are loaded into the
        // runtime.
        var assembliesToLoad = thisAssembly.GetReferencedAssemblies().Select(Assembly.Load).Prepend(thisAssembly);
        foreach (var assembly in assembliesToLoad)
        {
            engine.Runtime.LoadAssembly(assembly);
        }

        // Workaround for a bug where the path hooks are added twice if the assemblies were replaced(?)
        var languageContext = Microsoft.Scripting.Hosting.Providers.HostingHelpers.GetLanguageContext(engine) as IronPython.Runtime.PythonContext;
        var pathHooks = languageContext.SystemState.Get__dict__()["path_hooks"] as List<object>;
        pathHooks?.Clear();

        // The context is created after the engine is configured and receives this wrapper.
        Context = new ScriptContext(this);

        scope.SetVariable("context", Context);
        scope.SetVariable("dataprovider", dataProvider);
        scope.SetVariable("log", log);
    }

    public void SetVariable(string name, object value)
    {
        scope.SetVariable(name, value);
    }

    public string GetDisplayName(Column column)
    {
        var displayName = column.Template.DisplayName;
        if (string.IsNullOrWhiteSpace(displayName))
        {
            // Without a display name, the accessor's friendly name is shown.
            return column.Accessor.FriendlyName;
        }
        else if (displayName.StartsWith(ExpressionPrefix))
        {
            // A leading "@" marks the rest of the display name as a Python expression whose result
            // is the shown name.
            return Evaluate<string>(displayName.Substring(ExpressionPrefix.Length));
        }
        else
        {
            return displayName;
        }
    }

    [DebuggerStepThrough]
    public object Evaluate(string script)
    {
        var code = FormatCode(script);
        // Blank code formats to null, so an empty string is executed and nothing runs.
        return engine.Execute(code ?? string.Empty, scope);
    }

    [DebuggerStepThrough]
    public T Evaluate<T>(string script)
    {
        // The dynamic cast converts the Python result to T at run time. An incompatible result
        // throws.
        return (T)(dynamic)Evaluate(script);
    }

    [DebuggerStepThrough]
    public static string FormatCode(string code)
    {
        if (string.IsNullOrWhiteSpace(code))
        {
            return null;
        }

        // Lines are split on line feed only; TrimEnd removes trailing whitespace, including the
        // carriage return of CRLF text.
        var lines = code
            .Split(LineFeed)
            .Where(line => !string.IsNullOrWhiteSpace(line))
            .Select(line => line.TrimEnd());

        if (!lines.Any())
        {
            return null;
        }

        // Only leading tabs count. For example, lines with 2 and 3 tabs both lose 2, which keeps
        // their relative nesting. A line indented with spaces makes the indent 0.
        var indent = lines
            .Min(l => l.TakeWhile(c => c == Tabulator).Count());

        var unindentedLines = lines
            .Select(l => l.Substring(indent))
            .ToArray();

        return string.Join(LineFeed, unindentedLines);
    }

    public void Dispose()
    {
        engine.Runtime.Shutdown();
    }
}
