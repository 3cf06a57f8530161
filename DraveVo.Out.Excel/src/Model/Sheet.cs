/*
 * Models one output sheet: its template, the container that supplies the rows, its top-level
 * columns, the macro code and the VBA modules. Each VbaModule is tagged as a standard module or a
 * class module.
 */
using DraveVo.Core.Xml;
using DraveVo.Data.Containers;

namespace DraveVo.Out.Excel.Model
{
    public class Sheet
    {
        public Sheet(SheetTemplate template, IDataContainer container, Column[] columns, string macroCode, List<VbaModule> vbaClassesAndModules)
        {
            Template = template;
            Container = container;
            Columns = columns;
            MacroCode = macroCode;
            VbaClassesAndModules = vbaClassesAndModules;
        }
        
        public SheetTemplate Template { get; }
        public IDataContainer Container { get; }
        public Column[] Columns { get; }
        public string MacroCode { get; }
        /// <summary>
        /// The constructor always overwrites this initializer with the list it receives.
        /// </summary>
        public List<VbaModule> VbaClassesAndModules { get; } = new();
    }

    public class VbaModule
    {
        public VbaModuleType Type { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
    }

    public enum VbaModuleType
    {
        Module = 0,
        Class = 1
    }
}
