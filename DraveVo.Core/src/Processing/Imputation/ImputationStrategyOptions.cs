/*
 * Two imputation strategies for filling in missing values. One works from a percentile of a single
 * sample; the other uses a fixed minimum threshold that does not depend on the sample. Each
 * exposes only its parameter and the basis and mode enums, so the code that applies the strategy
 * knows how to use it.
 */
namespace DraveVo.Core.Processing.Imputation
{
    /// <summary>
    /// Represents imputation from percentile of a single sample
    /// </summary>
    public class ImputeFromPercentileOfSingleSample : IImputationStrategy
    {
        /// <summary>
        /// The percentile is stored exactly as given; no range check is done here.
        /// </summary>
        public ImputeFromPercentileOfSingleSample(double percentile) => Percentile = percentile;
        
        public double Percentile { get; set; }

        public IImputationStrategy.Basis ImputationBasis => IImputationStrategy.Basis.Percentile;

        public IImputationStrategy.MultiSampleMode ImputationMultiSampleMode =>
            IImputationStrategy.MultiSampleMode.SingleSample;
    }

    /// <summary>
    /// Represents imputation from minimum threshold of a single sample
    /// </summary>
    public class ImputeFromMinSignalThreshold : IImputationStrategy
    {
        public ImputeFromMinSignalThreshold(double threshold) => Threshold = threshold;
        
        public double Threshold { get; set; }
        
        public IImputationStrategy.Basis ImputationBasis => IImputationStrategy.Basis.FixedValue;

        public IImputationStrategy.MultiSampleMode ImputationMultiSampleMode =>
            IImputationStrategy.MultiSampleMode.SampleIndependent;
    }
}
