/*
 * Normalizes a name by upper-casing and trimming it, then replacing each run of whitespace,
 * hyphens or underscores with one underscore. For example, " my-name " becomes "MY_NAME".
 */
using System;
using System.Text.RegularExpressions;


namespace DraveVo.Core.Model
{
    public static class Helpers
    {
        private static readonly Regex NameNormalizationRegex = new Regex(@"[\s-_]+", RegexOptions.Compiled);

        public static string GetNormalizedName(string name)
        {
            return NameNormalizationRegex.Replace(name.ToUpper().Trim(), "_");
        }
    }
}
