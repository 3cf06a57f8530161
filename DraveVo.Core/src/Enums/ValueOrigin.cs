namespace DraveVo.Core.Enums
{
    /// <summary>
    /// Where a quantitative value comes from: read as measured, or computed from other values.
    /// </summary>
    public enum ValueOrigin
    {
        Measured,
        Computed
    }
}
