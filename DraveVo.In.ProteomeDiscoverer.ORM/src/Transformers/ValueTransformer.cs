using DraveVo.Data.Accessors;

namespace DraveVo.In.ProteomeDiscoverer.ORM.Transformers;

/// <summary>
/// Writes a database value to an item through the accessor; the base converts it to the accessor's
/// type, and a database null becomes null.
/// </summary>
public class ValueTransformer
{
    public ValueTransformer(DataAccessor accessor)
    {
        Accessor = accessor;
    }

    protected DataAccessor Accessor { get; }

    public void Assign(object item, object value)
    {
        Accessor.SetValue(item, Transform(value is DBNull ? null : value));
    }

    protected virtual object Transform(object value)
    {
        var type = Nullable.GetUnderlyingType(Accessor.ReturnType) ?? Accessor.ReturnType;
        return value is not IConvertible || type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type);
    }
}
