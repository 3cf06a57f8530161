namespace DraveVo.Data.Dto
{
    /// <summary>
    /// A value with the name it was read under.
    /// </summary>
    public record NamedValue(string Name, object Value);
}
