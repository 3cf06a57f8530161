using System.Data;

namespace DraveVo.In.ProteomeDiscoverer.ORM.Keys;

/// <summary>
/// The values of an item's key columns, equal when all values are equal in order. Numbers compare
/// by value, so an int and a long of the same value make the same key.
/// </summary>
public sealed class CompositeKey : IEquatable<CompositeKey>
{
    private readonly object[] values;

    public CompositeKey(IEnumerable<object> values)
    {
        this.values = values.Select(v => v is IConvertible and not string and not bool ? Convert.ToDecimal(v) : v).ToArray();
    }

    public bool Equals(CompositeKey? other) => other != null && values.SequenceEqual(other.values);

    public override bool Equals(object? obj) => Equals(obj as CompositeKey);

    public override int GetHashCode() => values.Aggregate(17, (hash, v) => hash * 31 + (v?.GetHashCode() ?? 0));
}

/// <summary>
/// Finds the item of a container that the current row of a connection table points at, by the
/// row's foreign key columns.
/// </summary>
public class CompositeKeyMapper<T>
{
    private readonly IDataReader reader;
    private readonly int[] ordinals;
    private readonly Dictionary<CompositeKey, T> index;

    public CompositeKeyMapper(IDataReader reader, EntityDataContainer<T> container)
    {
        this.reader = reader;
        ordinals = container.EntityDataType.GetKeyNames(true).Select(reader.GetOrdinal).ToArray();
        index = container.CreateIndex();
    }

    public bool TryGetValue(out T item)
    {
        return index.TryGetValue(new CompositeKey(ordinals.Select(reader.GetValue)), out item!);
    }
}
