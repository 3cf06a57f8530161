/*
 * Reads and writes one named value on a DynamicEntity for the DataAccessor interface. The
 * accessor's Name is the key into the entity's Properties dictionary.
 */
using System;
using DraveVo.Data.Entities;

namespace DraveVo.Data.Accessors
{
    public class DynamicAccessor : DataAccessor
    {
        public DynamicAccessor(string name, Type returnType) 
            : base(name, returnType, true, true)
        {
        }

        private DynamicEntity Validate(object? instance)
        {
            if (instance is DynamicEntity entity)
            {
                return entity;
            }

            // Any other instance, including null, is rejected before the dictionary is touched.
            throw new ArgumentException();
        }

        public override object? GetValue(object? instance, params object[] arguments)
        {
            if (!Validate(instance).Properties.TryGetValue(Name, out var value))
            {
                // A missing key yields the type's default, so an int accessor returns 0 rather
                // than null.
                value = ReturnType.IsValueType ? Activator.CreateInstance(ReturnType) : null;
            }

            return value;
        }

        public override void SetValue(object? instance, object? value)
        {
            // The indexer adds the key or overwrites an existing value.
            Validate(instance).Properties[Name] = value;
        }
    }
}
