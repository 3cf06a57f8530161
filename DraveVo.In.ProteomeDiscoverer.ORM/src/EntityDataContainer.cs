/*
 * Wraps a data container together with the result-file data type that describes its entity, and
 * uses that type's ID columns to build a lookup from composite key to item. Key columns are the
 * ones with an ID column, sorted by rank. When they are used as foreign keys, each name gets the
 * table name as a prefix.
 */
using DraveVo.Data.Accessors;
using DraveVo.Data.Containers;
using DraveVo.In.ProteomeDiscoverer.ORM.Model.Result;
using DraveVo.In.ProteomeDiscoverer.ORM.Keys;

namespace DraveVo.In.ProteomeDiscoverer.ORM;

public class EntityDataContainer<T> : DataContainer<T>
{
    public DataType EntityDataType { get; }
    public EntityDataContainer(
        DataType entityDataType,
        string? name = null,
        IEnumerable<T>? items = null)
        : base(name ?? entityDataType.Name, items)
    {
        EntityDataType = entityDataType;
    }
}

public static class EntityDataExtensions
{
    public static IEnumerable<string> GetKeyNames(this DataType entityDataType, bool asForeignKeys)
    {
        var prefix = asForeignKeys ? entityDataType.TableName : string.Empty;
        return entityDataType.Columns
            .Where(column => column.IDColumn != null)
            .OrderBy(column => column.IDColumn!.Rank)
            .Select(column => prefix + column.DBColumnName);
    }

    public static Dictionary<CompositeKey, T> CreateIndex<T>(this EntityDataContainer<T> container)
    {
        var accessors = container.EntityDataType
            .GetKeyNames(false)
            .Select(c => container.GetRegisteredAccessorOrDefault(c))
            .ToArray();

        // Accessors follow key rank, so key values line up in the same order as the names from
        // GetKeyNames. ToDictionary throws if two items share a key.
        return container.Items.ToDictionary(
            i => new CompositeKey(accessors.Select(a => a.GetValue(i))));
    }
}
