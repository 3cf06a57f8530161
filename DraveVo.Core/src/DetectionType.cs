namespace DraveVo
{
    /// <summary>
    /// How a quantified value was found in a sample; the numbers are the ones the result files
    /// store.
    /// </summary>
    public enum DetectionType
    {
        NotFound = 0,
        MS = 1,
        MSMS = 2
    }
}
