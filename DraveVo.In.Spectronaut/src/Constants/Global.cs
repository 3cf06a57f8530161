/*
 * Defaults for recognising Spectronaut exports: the design and protein report files are matched by
 * a fixed name suffix, and two placeholder strings mark an unset condition or fraction.
 */
namespace DraveVo.In.Spectronaut.Constants;

internal static class Global
{
    public static string SpectronautDesignFileString
    {
        get;
        set;
    } = "_ConditionSetup.tsv";

    public static SourceFileIndicatorType SpectronautDesignFileStringPosition { get;
        set;
    } = SourceFileIndicatorType.Suffix;

    public static string SpectronautProteinFileString
    {
        get;
        set;
    } = "_Report_MPL_Protein_LFQ_Report (Pivot).tsv";

    public static SourceFileIndicatorType SpectronautProteinFileStringPosition { get;
        set;
    } = SourceFileIndicatorType.Suffix;

    /// <summary>
    /// This is read-only. GetDesign compares condition cells against it exactly and turns a match
    /// into an empty condition.
    /// </summary>
    public static string SpectronautNotDefinedConditionString
    {
        get;
    } = "Not Defined";

    public static string SpectronautNotDefinedFractionString
    {
        get;
    } = "NA";
}
