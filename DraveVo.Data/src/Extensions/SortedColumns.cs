namespace DraveVo.Data.Extensions
{
    /// <summary>
    /// A column named by its identifier, with the direction it is sorted in.
    /// </summary>
    public record ColumnKey<TKey, TReversed>(TKey Guid, TReversed reversed);

    /// <summary>
    /// A column found by its accessor, with the direction it is sorted in.
    /// </summary>
    public record SortedColumn<TAccessor, TReversed>(TAccessor Accessor, TReversed reversed);
}
