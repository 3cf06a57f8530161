/*
 * Names of the output files expected inside the server's result zip.
 */
namespace DraveVo.ExternalInterface.MsReportAnalysis.Model.Input;

public class MsReportOutputFiles
{
    public string Design { get; set; }
    public string Protein { get; set; }
    public string Peptide { get; set; }
    public string Ion { get; set; }
}
