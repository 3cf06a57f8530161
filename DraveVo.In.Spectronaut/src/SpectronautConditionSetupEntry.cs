/*
 * One data row of a condition setup file, filled by GetDesign from tab-separated columns.
 */
namespace DraveVo.In.Spectronaut;

public class SpectronautConditionSetupEntry
{
    public string Replicate { get; set; }
    public string Condition { get; set; }
    public string Filename { get; set; }
    public bool MarkedAsReference { get; set; }
    public int OriginalIndex { get; set; }
    public string RunLabel { get; set; }
}
