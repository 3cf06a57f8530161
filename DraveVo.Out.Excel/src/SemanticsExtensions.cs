namespace DraveVo.Out.Excel;

public static class SemanticsExtensions
{
    /// <summary>
    /// True when every one of the terms is among the semantics.
    /// </summary>
    public static bool Contains(this string[] semantics, string[] terms) => terms.All(term => semantics.Contains(term));
}
