using System.Xml.Serialization;

namespace DraveVo.Core.Xml
{
    /// <summary>
    /// Root element for sheet template XML files.
    /// </summary>
    [XmlRoot("sheet")]
    public class SheetTemplate
    {
        /// <summary>
        /// Gets or sets the name of the output sheet.
        /// </summary>
        [XmlAttribute("name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the output sheet is enabled (i.e. if the sheet will actually be output during node execution).
        /// </summary>
        [XmlAttribute("enabled")]
        public bool IsEnabled { get; set; } = true;

        /// <summary>
        /// Gets or sets the datatype of the output sheet. This is normally the name of a generator with a specific datatype.
        /// </summary>
        [XmlAttribute("datatype")]
        public string DatatypeName { get; set; }

        /// <summary>
        /// Reference of a macro sheet.
        /// </summary>
        [XmlElement("macro-ref")]
        public string MacroReference { get; set; }

        /// <summary>
        /// Computation script.
        /// </summary>
        [XmlElement("script")]
        public string Script { get; set; }

        /// <summary>
        /// Gets or sets column templates in format sheets.
        /// </summary>
        [XmlArray("columns")]
        public ColumnTemplate[] ColumnTemplates { get; set; }

        /// <summary>
        /// Gets or sets the references to generator modules. This is normally used to reference an external python file which consists of custom python code.
        /// </summary>
        [XmlArray("module-refs")]
        public ModuleReference[] ModuleReferences { get; set; } = new ModuleReference[0];
    }

    /// <summary>
    /// Root element for layout templates xml files.
    /// </summary>
    [XmlType("layout")]
    public class LayoutTemplate
    {
        /// <summary>
        /// Gets or sets Script.
        /// </summary>
        [XmlElement("script-ref")]
        public string ScriptReference { get; set; }

        /// <summary>
        /// Gets or sets References. Specifies which sheets are exported.
        /// </summary>
        [XmlElement("sheet-ref")]
        public string[] SheetReferences { get; set; }
    }

    /// <summary>
    /// Reference to a custom or a core module.
    /// </summary>
    [XmlType("module-ref")]
    public class ModuleReference
    {
        /// <summary>
        /// Gets or sets name of the module. This is normally used in the cs-code to reference the module.
        /// </summary>
        [XmlAttribute("name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the type of the module. This can reference a core module (set to "core") or a format sheet file (set to "sheet").
        /// </summary>
        [XmlAttribute("type")]
        public string TypeString { get; set; }

        /// <summary>
        /// Gets or sets the path of the module. This is only used if modules are non-core modules in another sheet file.
        /// </summary>
        [XmlElement("path")]
        public string Path { get; set; }
    }

    /// <summary>
    /// Columns in template files.
    /// </summary>
    [XmlType("column")]
    public class ColumnTemplate
    {
        /// <summary>
        /// Gets or sets the name of the column.
        /// </summary>
        [XmlAttribute("name")]
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the property name per which the column can be referenced.
        /// </summary>
        [XmlAttribute("property")]
        public string PropertyName { get; set; }

        /// <summary>
        /// Gets or sets the term name per which the column can be referenced.
        /// </summary>
        [XmlAttribute("term")]
        public string TermName { get; set; }

        /// <summary>
        /// Gets or sets the datatype referenced per the column. This is normally used to reference a subgenerator.
        /// </summary>
        [XmlAttribute("for-each")]
        public string DataTypeName { get; set; }

        /// <summary>
        /// Gets or sets script of column. Scripts control what value the column will have on output.
        /// </summary>
        [XmlElement("script")]
        public string Script { get; set; }

        /// <summary>
        /// Gets or sets optional condition to include or exclude the column from the output.
        /// </summary>
        [XmlElement("condition")]
        public string Condition { get; set; }

        /// <summary>
        /// Gets or sets optional description. This is displayed in the UI as a tooltip on the column name.
        /// </summary>
        [XmlElement("description")]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets columns to nest inside a column. Used to build tree-like output.
        /// </summary>
        [XmlArray("columns")]
        public ColumnTemplate[] Columns { get; set; } = new ColumnTemplate[0];
    }
}
