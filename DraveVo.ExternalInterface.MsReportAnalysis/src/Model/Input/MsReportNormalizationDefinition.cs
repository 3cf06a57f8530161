using DraveVo.Core.Processing.Normalization;

namespace DraveVo.ExternalInterface.MsReportAnalysis.Model.Input;

public class MsReportNormalizationDefinition
{
    public static MsReportNormalizationDefinition NullImputer = InitNull();

    private static MsReportNormalizationDefinition InitNull() => new(null, new ());

    protected private MsReportNormalizationDefinition(string MsReportNormalizationTypeName, Dictionary<string, double> parameters)
    {
        NormalizationTypeName = MsReportNormalizationTypeName;

        Parameters = parameters;
    }

    public Dictionary<string, double> Parameters { get; }

    public string NormalizationTypeName { get; }

    public static MsReportNormalizationDefinition GenerateFrom(INormalizationStrategy strategy)
    {
        if (strategy == null)
            return NullImputer;

        throw new NotImplementedException("Selected");
    }
}
