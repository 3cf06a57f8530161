/*
 * Pairs a key with a type and an optional instance, all set only at construction.
 */
using System;

namespace DraveVo.Data.Providers
{
    public class DataProviderItem
    {
        public string Key { get; }

        public Type Type { get; }

        public object? Instance { get; }

        public DataProviderItem(string key, Type type, object? instance)
        {
            Key = key;
            Type = type;
            Instance = instance;
        }
    }
}
