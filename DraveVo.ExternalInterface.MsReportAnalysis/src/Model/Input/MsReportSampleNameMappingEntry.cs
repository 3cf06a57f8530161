/*
 * Pairs a sample's key with its display name; both strings are copied once, at construction.
 */
using DraveVo.Core.Model;

namespace DraveVo.ExternalInterface.MsReportAnalysis.Model.Input;

public class MsReportSampleNameMappingEntry
{
    public MsReportSampleNameMappingEntry(IDisplayableSampleItem sampleItem)
    {
        Id = sampleItem.Key;
        DisplayName = sampleItem.DisplayName;
    }

    public string DisplayName { get; set; }
    public string Id { get; set; }
}
