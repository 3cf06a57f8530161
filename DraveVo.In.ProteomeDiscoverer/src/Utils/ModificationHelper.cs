using System.Text.RegularExpressions;
using DraveVo.Core.Model.Proteomics;
using DraveVo.Data.Containers;

namespace DraveVo.In.ProteomeDiscoverer.Utils;

/// <summary>
/// Sets modification sites from the best-site probabilities that a site localization node wrote.
/// </summary>
public static class ModificationHelper
{
    private static readonly Regex Site = new(@"([A-Z])(\d+)\([^)]*\):\s*([\d.]+)", RegexOptions.Compiled);

    /// <summary>
    /// False when the container has no best-site probabilities column. Sites on residues of a
    /// fixed modification are left out; "M3(Oxidation): 99.5" puts 99.5 at position 2.
    /// </summary>
    public static bool ModifyBestSiteProbabilities<T>(DataContainer<T>? container, HashSet<char> fixedModifications) where T : IModified
    {
        var accessor = container?.Accessors.FirstOrDefault(a => a.Name.Contains("BestSiteProbabilities"));
        if (accessor == null)
            return false;

        foreach (var item in container!.Items)
        {
            foreach (Match site in Site.Matches(accessor.GetValue(item) as string ?? ""))
            {
                if (fixedModifications.Contains(site.Groups[1].Value[0]))
                    continue;

                item.ModificationMap.Add(int.Parse(site.Groups[2].Value) - 1,
                    float.Parse(site.Groups[3].Value, System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        return true;
    }
}
