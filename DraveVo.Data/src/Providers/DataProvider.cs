/*
 * Stores object instances in insertion order, each tagged with a unique string key and a type, and
 * finds them by either one. The type defaults to the instance's runtime type and the key to that
 * type's name. A key set rejects duplicate keys, while types may repeat.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DraveVo.Data.Providers
{
    public class DataProvider
    {
        private readonly List<DataProviderItem> items = new List<DataProviderItem>();
        private readonly HashSet<string> keys = new HashSet<string>();

        public object this[string name]
        {
            get => GetData(name);
            // Setting through the indexer adds a new entry, so assigning to a key already in use
            // throws.
            set => Add(value, null, name);
        }

        // Methods
        public object GetData(string key) => items.FirstOrDefault(i => i.Key == key)?.Instance;
        /// <summary>
        /// The match is on the exact type, and if several items share it the earliest added wins.
        /// </summary>
        public object GetData(Type type) => items.FirstOrDefault(i => i.Type == type)?.Instance;

        public bool Contains(string key) => keys.Contains(key);

        public bool Contains(Type type) => items.Any(i => i.Type == type);

        public void Add(object instance, Type type = null, string key = null)
        {
            if (instance == null) throw new ArgumentNullException(nameof(instance));

            if (type == null) type = instance.GetType();
            // For example, adding a List<int> with no key stores it under "List`1".
            if (key == null) key = type.Name;

            if (keys.Contains(key)) throw new ArgumentException($"Data provider already contains an item with '{key}'.");

            keys.Add(key);

            items.Add(new DataProviderItem(key, type, instance));
        }
    }
}
