/*
 * Describes a named, typed way to read or write a value on an object. The name, return type and
 * read/write flags are fixed at construction. The guid, display name, semantics and keys stay
 * settable afterwards. Subclasses decide how GetValue and SetValue reach the value.
 */
using System;

namespace DraveVo.Data.Accessors
{
    public abstract class DataAccessor
    {
        // fundamental
        public string Name { get; }
        public Type ReturnType { get; }

        // capabilities
        public bool CanRead { get; }
        public bool CanWrite { get; }

        // metadata
        public Guid Guid { get; set; }
        public string FriendlyName { get; set; }
        public string[] Semantics { get; set; } = new string[0];
        public string[] Keys { get; set; } = new string[0];

        public DataAccessor(string name, Type returnType, bool canRead, bool canWrite)
        {
            Name = name;
            // The display name starts out equal to the name until a caller sets it.
            FriendlyName = name;
            ReturnType = returnType;
            CanRead = canRead;
            CanWrite = canWrite;
        }

        public abstract object GetValue(object instance, params object[] arguments);
        public abstract void SetValue(object instance, object value);

        /// <summary>
        /// The hash comes from the name alone, so a null name throws here.
        /// </summary>
        public override int GetHashCode() => Name.GetHashCode();
        /// <summary>
        /// For example, an accessor named MyProperty that returns int prints as "MyProperty:
        /// Int32".
        /// </summary>
        public override string ToString() => Name + ": " + ReturnType.Name;
    }
}
