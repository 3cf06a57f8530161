/*
 * Ratio between two sample groups. Both constructors pass the pair on to DisplayableRatioItem, and
 * the two-argument form passes null so the name becomes "(numerator) / (denominator)".
 */
namespace DraveVo.Core.Model
{
    public class DisplayableSampleGroupRatioDefinitionItem : DisplayableRatioItem<IDisplayableSampleGroupItem>
    {
        public DisplayableSampleGroupRatioDefinitionItem(IDisplayableSampleGroupItem numerator, IDisplayableSampleGroupItem denominator, string displayName) : base(numerator, denominator, displayName)
        {
        }
        
        public DisplayableSampleGroupRatioDefinitionItem(IDisplayableSampleGroupItem numerator, IDisplayableSampleGroupItem denominator) : base(numerator, denominator, null)
        {
        }
    }
}
