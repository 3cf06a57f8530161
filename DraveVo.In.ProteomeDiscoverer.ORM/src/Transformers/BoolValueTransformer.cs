/*
 * Turns a raw column value into a Boolean through Convert.ChangeType; for example, a stored
 * integer 1 becomes true.
 */
using DraveVo.Data.Accessors;

namespace DraveVo.In.ProteomeDiscoverer.ORM.Transformers;

public class BoolValueTransformer : ValueTransformer
{
    public BoolValueTransformer(DataAccessor accessor) : base(accessor)
    {
    }

    protected override object Transform(object value)
    {
        return Convert.ChangeType(value, TypeCode.Boolean);
    }
}
