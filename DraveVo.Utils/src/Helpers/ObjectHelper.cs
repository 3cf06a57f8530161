/*
 * Parses strings into a requested type through its TypeDescriptor converter with invariant
 * culture; ParseString casts the result, and the OrDefault form never throws.
 */
using System;
using System.ComponentModel;

namespace DraveVo.Utils.Helpers;

public static class ObjectHelper
{
    public static object ParseStringAsType(string source, Type parsedType)
    {
        return TypeDescriptor.GetConverter(parsedType).ConvertFromInvariantString(source);
    }

    public static T ParseString<T>(string s)
    {
        return (T) ParseStringAsType(s, typeof(T));
    }

    public static object ParseStringAsTypeOrDefault(string source, Type parsedType)
    {
        // The fallback is a zero-initialized instance for value types (0 for int) and null
        // otherwise, returned on any conversion exception.
        object objectWithDefault = parsedType.IsValueType ? Activator.CreateInstance(parsedType) : default(object);

        try
        {
            return ParseStringAsType(source, parsedType);
        }
        catch
        {
            return objectWithDefault;
        }
    }
}
