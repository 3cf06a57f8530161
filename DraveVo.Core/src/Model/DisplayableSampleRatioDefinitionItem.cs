/*
 * Ratio between two samples; it passes the pair and the display name to DisplayableRatioItem,
 * which builds a name when the one given is null.
 */
namespace DraveVo.Core.Model
{
    public class DisplayableSampleRatioDefinitionItem : DisplayableRatioItem<IDisplayableSampleItem>
    {
        public DisplayableSampleRatioDefinitionItem(IDisplayableSampleItem numerator, IDisplayableSampleItem denominator, string displayName) : base(numerator, denominator, displayName)
        {
        }
    }
}
