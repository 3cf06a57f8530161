/*
 * Parsed design file: its header cells and one entry per row.
 */
namespace DraveVo.In.Spectronaut.Tasks;

public class SpectronautDesign
{
    public List<string> HeaderColumns { get; set; } = new();
    public List<SpectronautConditionSetupEntry> Entries { get; set; } = new();
}
