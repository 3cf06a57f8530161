/*
 * Follows the same pattern as the imputation definition, but for normalization. A null strategy
 * maps to the shared NullNormalizer, which has a null type name and empty parameters. Every
 * non-null strategy throws NotImplementedException.
 */
using DraveVo.Core.Processing.Normalization;

namespace DraveVo.ExternalInterface.MsReportAnalysis.Model.Input;

public class MsReportNormalizationDefinition
{
    public static MsReportNormalizationDefinition NullNormalizer = InitNull();

    private static MsReportNormalizationDefinition InitNull() => new(null, new ());

    /// <summary>
    /// protected private allows construction only from this class and from subclasses in the same
    /// assembly.
    /// </summary>
    protected private MsReportNormalizationDefinition(string normalizationTypeName, Dictionary<string, double> parameters)
    {
        NormalizationTypeName = normalizationTypeName;

        Parameters = parameters;
    }

    public Dictionary<string, double> Parameters { get; }

    public string NormalizationTypeName { get; }

    public static MsReportNormalizationDefinition GenerateFrom(INormalizationStrategy strategy)
    {
        if (strategy == null)
            return NullNormalizer;

        throw new NotImplementedException("Selected");
    }
}
