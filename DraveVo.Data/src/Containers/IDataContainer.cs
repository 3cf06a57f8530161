/*
 * A view of a data container that does not depend on the item type. Its items enumerate as
 * objects, and accessors are looked up, created or registered by name.
 */
using DraveVo.Data.Accessors;
using System;
using System.Collections;
using System.Collections.Generic;

namespace DraveVo.Data.Containers
{
    public interface IDataContainer : IEnumerable<object>
    {
        IEnumerable<DataAccessor> Accessors { get; }
        bool HasAccessor(string name);
        DataAccessor GetAccessor(string name);
        DataAccessor CreateAccessor(string name, Type returnType);
        void RegisterAccessor(string name, DataAccessor accessor);
        DataAccessor GetRegisteredAccessorOrDefault(string name);
    }
}
