using DraveVo.Core.Processing.Imputation;

namespace DraveVo.ExternalInterface.MsReportAnalysis.Model.Input;

public class MsReportImputationDefinition
{
    public static MsReportImputationDefinition NullImputer = InitNullImputer();

    private static MsReportImputationDefinition InitNullImputer() => new(null, new());

    private MsReportImputationDefinition(string MsReportImputationTypeName, Dictionary<string, double> parameters)
    {
        ImputationTypeName = MsReportImputationTypeName;

        Parameters = parameters;
    }

    public Dictionary<string, double> Parameters { get; }

    public string ImputationTypeName { get; }

    public static MsReportImputationDefinition GenerateFrom(IImputationStrategy imputationStrategy)
    {
        if (imputationStrategy == null)
            return NullImputer;

        if (imputationStrategy is ImputeFromPercentileOfSingleSample percentileImputationStrategy)
        {
            var isProteoName = Constants.Global.PercentileBasedImputationStrategyName;
            {
                var parameters = new Dictionary<string, double>()
                {
                    {"percentile", percentileImputationStrategy.Percentile},
                    {"sigma", 0},
                    {"seed", 0},
                };
                return new(isProteoName, parameters);
            }
        }
        else if (imputationStrategy is ImputeFromMinSignalThreshold normalDistributionImputationStrategy)
        {
            var isProteoName = Constants.Global.ThresholdImputationStrategyName;
            var parameters = new Dictionary<string, double>()
            {
                {"mu", 0},
                {"sigma", 0.75}, // hardcoded.
                {"seed", 64},
            };

            return new(isProteoName, parameters);
        }

        throw new NotImplementedException("Selected");
    }
}
