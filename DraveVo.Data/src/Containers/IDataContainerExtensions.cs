/*
 * A generic shorthand for CreateAccessor that takes the return type as a type argument.
 */
using DraveVo.Data.Accessors;

namespace DraveVo.Data.Containers
{
    public static class IDataContainerExtensions
    {
        public static DataAccessor CreateAccessor<T>(this IDataContainer dataContainer, string name) => dataContainer.CreateAccessor(name, typeof(T));
    }
}
