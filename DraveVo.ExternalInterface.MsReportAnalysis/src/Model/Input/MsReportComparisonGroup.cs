/*
 * Reduces a ratio of two sample groups to two display names: the numerator becomes FirstItem and
 * the denominator becomes SecondItem.
 */
using DraveVo.Core.Model;

namespace DraveVo.ExternalInterface.MsReportAnalysis.Model.Input;

public class MsReportComparisonGroup
{
    public MsReportComparisonGroup(IDisplayableRatioItem<IDisplayableSampleGroupItem> ratioItem)
    {
        FirstItem = ratioItem.Numerator.DisplayName;
        SecondItem = ratioItem.Denominator.DisplayName;
    }

    public string FirstItem { get; set; }
    public string SecondItem { get; set; }
}
