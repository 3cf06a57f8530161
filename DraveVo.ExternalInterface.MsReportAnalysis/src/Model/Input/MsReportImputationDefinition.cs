/*
 * Turns an imputation strategy into a server-side type name plus a dictionary of numeric
 * parameters. A null strategy maps to the shared NullImputer, which has a null name and empty
 * parameters. The percentile strategy passes its percentile along with sigma 0 and seed 0. The
 * minimum-threshold strategy gets fixed values: mu 0, sigma 0.75 and seed 64. Any other strategy
 * type throws NotImplementedException.
 */
using DraveVo.Core.Processing.Imputation;

namespace DraveVo.ExternalInterface.MsReportAnalysis.Model.Input;

public class MsReportImputationDefinition
{
    /// <summary>
    /// A single shared instance: every null strategy returns this same object, so all callers share
    /// one Parameters dictionary.
    /// </summary>
    public static MsReportImputationDefinition NullImputer = InitNullImputer();

    private static MsReportImputationDefinition InitNullImputer() => new(null, new());

    private MsReportImputationDefinition(string imputationTypeName, Dictionary<string, double> parameters)
    {
        ImputationTypeName = imputationTypeName;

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
            var serverName = Constants.Global.PercentileBasedImputationStrategyName;
            var parameters = new Dictionary<string, double>()
            {
                {"percentile", percentileImputationStrategy.Percentile},
                {"sigma", 0},
                {"seed", 0},
            };
            return new(serverName, parameters);
        }
        else if (imputationStrategy is ImputeFromMinSignalThreshold normalDistributionImputationStrategy)
        {
            var serverName = Constants.Global.ThresholdImputationStrategyName;
            var parameters = new Dictionary<string, double>()
            {
                {"mu", 0},
                {"sigma", 0.75}, // hardcoded.
                {"seed", 64},
            };

            return new(serverName, parameters);
        }

        // Reached by any non-null strategy that is neither of the two handled types.
        throw new NotImplementedException("Selected");
    }
}
