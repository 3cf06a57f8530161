using System;
using System.Collections.Generic;
using System.Linq;

namespace DraveVo.Core.Utils
{
    /// <summary>
    /// Text for logs and the analysis summary.
    /// </summary>
    public static class TextHelper
    {
        /// <summary>
        /// E.g. 75.5 s gives "1 min 15.5 s", 2.25 s gives "2.25 s".
        /// </summary>
        public static string Format(this TimeSpan timeSpan)
        {
            var seconds = $"{timeSpan.TotalSeconds % 60:0.##} s";
            return timeSpan.TotalMinutes >= 1 ? $"{(int)timeSpan.TotalMinutes} min {seconds}" : seconds;
        }

        /// <summary>
        /// Upper-cases the first letter: "fixed: x" gives "Fixed: x".
        /// </summary>
        public static string Capitalize(string text)
        {
            return string.IsNullOrEmpty(text) ? text : char.ToUpper(text[0]) + text.Substring(1);
        }

        /// <summary>
        /// Joins items as prose: "a", "a and b", "a, b and c".
        /// </summary>
        public static string GetListing(IEnumerable<string> items)
        {
            var list = items.ToList();
            if (list.Count <= 1)
                return string.Join("", list);

            return string.Join(", ", list.Take(list.Count - 1)) + " and " + list[list.Count - 1];
        }
    }
}
