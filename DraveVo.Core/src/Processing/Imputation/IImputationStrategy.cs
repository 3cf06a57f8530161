namespace DraveVo.Core.Processing.Imputation
{
    /// <summary>
    /// How missing values are filled in: from what value, and whether samples are looked at alone.
    /// </summary>
    public interface IImputationStrategy
    {
        public enum Basis
        {
            Percentile,
            FixedValue
        }

        public enum MultiSampleMode
        {
            SingleSample,
            SampleIndependent
        }

        Basis ImputationBasis { get; }

        MultiSampleMode ImputationMultiSampleMode { get; }
    }
}
