/*
 * Pairs a TSV column's header title with its column position.
 */
namespace DraveVo.In.MsReport;

public record TsvColumnLocator(string HeaderTitle, int ColumnIndex);
