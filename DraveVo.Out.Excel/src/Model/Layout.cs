/*
 * Pairs a layout template with the sheets built from it, plus a settable code string.
 */
using DraveVo.Core.Xml;
using DraveVo.Data.Providers;

namespace DraveVo.Out.Excel.Model;

public class Layout
{
    public Layout(LayoutTemplate template, Sheet[] sheets)
    {
        Template = template;
        Sheets = sheets;
    }
    
    public LayoutTemplate Template { get; }
    public Sheet[] Sheets { get; }
    public string? Code { get; set; }
}
