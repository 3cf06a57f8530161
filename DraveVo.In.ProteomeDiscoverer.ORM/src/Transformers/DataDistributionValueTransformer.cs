/*
 * Splits a blob column into equal-sized boxes, one per distribution box, and reads a value of the
 * column's custom system type from the start of each. The result is a dictionary from box name to
 * value. The constructor also publishes the box names as the accessor's keys.
 */
using System.Data.Linq;
using System.Runtime.InteropServices;
using DraveVo.Data.Accessors;
using DraveVo.In.ProteomeDiscoverer.ORM.Model.Result;

namespace DraveVo.In.ProteomeDiscoverer.ORM.Transformers;

public class DataDistributionValueTransformer : ValueTransformer
{
    private readonly int valueSize;
    private readonly Type dictionaryType;
    private readonly Func<byte[], int, object> converter;
    private readonly DataDistributionBox[] boxes;

    private static readonly Dictionary<Type, Func<byte[], int, object>> converterMap = new()
    {
        { typeof(int), (b, i) => BitConverter.ToInt32(b, i) },
        { typeof(bool), (b, i) => BitConverter.ToBoolean(b, i) },
        { typeof(double), (b, i) => BitConverter.ToDouble(b, i) },
    };

    public DataDistributionValueTransformer(DataAccessor dataAccessor, DataDistributionMap map)
        : base(dataAccessor)
    {
        var systemType = Type.GetType(map.CustomDataType.SystemType);
        valueSize = Marshal.SizeOf(systemType);
        dictionaryType = typeof(Dictionary<,>).MakeGenericType(typeof(string), systemType);
        // Only int, bool and double have converters; any other system type makes this lookup
        // throw.
        converter = converterMap[systemType];

        boxes = map.Boxes.ToArray();
        dataAccessor.Keys = boxes.Select(b => b.Name).ToArray();
    }

    /// <summary>
    /// Values that are not byte arrays, such as database nulls, give an empty dictionary. Positions
    /// are 1-based. For example, with 3 boxes of double in 27 bytes, boxSize is 9, and box 2 is
    /// read from bytes 9 to 16; because 8 is less than 9 it is skipped when byte 17 is 0.
    /// </summary>
    protected override object Transform(object value)
    {
        var values = new Dictionary<string, object>();
        if (value is byte[] data)
        {
            var boxSize = data.Length / boxes.Length;
            var isShort = valueSize < boxSize;

            foreach (var box in boxes)
            {
                var start = (box.Position - 1) * boxSize;
                var converted = converter.Invoke(data, start);
                if (isShort && (data[start + boxSize - 1] == 0))
                    continue;
                values[box.Name] = converted;
            }
        }
        return values;
    }
}
