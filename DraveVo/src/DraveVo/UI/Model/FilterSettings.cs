/*
 * Holds one filter's type, on/off switch and threshold, which defaults to 2.
 */
using DraveVo.Core;

namespace DraveVo.UI.Model
{
    public class FilterSettings
    {
        public FilterType Type { get; set; }

        public bool IsEnabled { get; set; }

        public int Threshold { get; set; } = 2;
    }
}
