/*
 * Holds a list of items of one type along with a name-keyed map of accessors for reading their
 * values. GetAccessor builds a MemberAccessor on first use from the item type's public property or
 * method of that name and caches it. CreateAccessor and the register methods put dynamic or
 * supplied accessors into the same map, so later lookups by that name return those instead of
 * reflecting again. Accessors lists only what the map holds so far.
 */
using DraveVo.Data.Accessors;
using DraveVo.Data.Entities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DraveVo.Data.Containers
{
    public class DataContainer<T> : IDataContainer
    {  
        public string Name { get; }
        public Type ItemType => typeof(T);
        public List<T> Items { get; }
        /// <summary>
        /// True when T is DynamicEntity or a type derived from it.
        /// </summary>
        public bool IsDynamic => typeof(DynamicEntity).IsAssignableFrom(ItemType);

        public IEnumerable<DataAccessor> Accessors => accessorMap.Values;

        private readonly Dictionary<string, DataAccessor> accessorMap = new Dictionary<string, DataAccessor>();
        private readonly Dictionary<string, string> aliases = new Dictionary<string, string>();

        public DataContainer(string name = null, IEnumerable<T> items = null)
        {
            // With no name given, a DataContainer<Test> is named "Test".
            Name = name ?? ItemType.Name;
            // The items are copied into a new list, so the passed sequence itself is not kept.
            Items = new List<T>(items ?? Enumerable.Empty<T>());
        }

        // accessors
        public bool HasAccessor(string name) => GetAccessor(name) != null;

        public DataAccessor GetAccessor(string name)
        {
            DataAccessor accessor;
            // The map is checked first, so a registered or created accessor shadows a member of
            // the same name.
            if (!accessorMap.TryGetValue(name, out accessor))
            {
                // With overloads only the first match is used; fields and other member kinds fall
                // through to the null return.
                var actual = ItemType.GetMember(name).FirstOrDefault();

                MethodInfo getter = null;
                MethodInfo setter = null;
                if (actual is PropertyInfo property)
                {
                    getter = property.GetMethod;
                    setter = property.SetMethod;
                }
                else if (actual is MethodInfo method)
                {
                    getter = method;
                }
                else
                {
                    // Misses are not cached, so each lookup of an unknown name reflects again.
                    return null;
                }

                // Properties report their property type and methods their return type; for
                // example, Test.MyMethod yields Int32, and with no setter CanWrite is false.
                accessor = new MemberAccessor(name, (actual as PropertyInfo)?.PropertyType ?? getter.ReturnType, getter, setter);
                accessorMap.Add(name, accessor);
            }

            return accessor;
        }

        public DataAccessor CreateAccessor(string name, Type returnType)
        {
            var accessor = new DynamicAccessor(name, returnType);

            // Add throws if the name is already mapped, including by an earlier GetAccessor lookup
            // of a real member.
            accessorMap.Add(name, accessor);

            return accessor;
        }

        /// <summary>
        /// Unlike CreateAccessor, this overwrites any existing entry under the name.
        /// </summary>
        public void RegisterAccessor(string name, DataAccessor accessor) => accessorMap[name] = accessor;

        /// <summary>
        /// Registers the accessor under a second name as well and returns it.
        /// </summary>
        public DataAccessor RegisterAccessorToName(string name, DataAccessor accessor)
        {
            RegisterAccessor(name, accessor);
            return accessor;
        }

        /// <summary>
        /// A new dynamic accessor under the name, replacing any accessor mapped to it.
        /// </summary>
        public DataAccessor CreateAndRegisterDynamicAccessorToName(string name, Type returnType)
        {
            return RegisterAccessorToName(name, new DynamicAccessor(name, returnType));
        }

        /// <summary>
        /// The item type's member of that name when it has one, otherwise a new dynamic accessor.
        /// </summary>
        public DataAccessor AutoCreateAndRegisterAccessor(string name, Type returnType)
        {
            // When the member exists, returnType is ignored and the reflected type is used.
            return GetAccessor(name) ?? CreateAccessor(name, returnType);
        }

        public DataAccessor GetRegisteredAccessorOrDefault(string name) => GetAccessor(name);

        // enumerators
        IEnumerator<object> IEnumerable<object>.GetEnumerator() => Items.Cast<object>().GetEnumerator();
        public System.Collections.IEnumerator GetEnumerator() => Items.GetEnumerator();
    }
}
