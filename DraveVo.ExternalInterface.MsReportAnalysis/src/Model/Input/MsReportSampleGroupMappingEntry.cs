/*
 * Maps a sample key to the display name of its first group. A sample with no groups throws from
 * First().
 */
using DraveVo.Core.Model;

namespace DraveVo.ExternalInterface.MsReportAnalysis.Model.Input;

public class MsReportSampleGroupMappingEntry
{
    public MsReportSampleGroupMappingEntry(IDisplayableSampleItem sampleItem)
    {
        Id = sampleItem.Key;

        Group = sampleItem.Groups.First().DisplayName;
    }

    public string Group { get; set; }
    public string Id { get; set; }
}
