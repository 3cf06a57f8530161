/*
 * Stores containers in a DataProvider under each container's name and its closed DataContainer<T>
 * type, so they can be found by key or by item type. The create-or-get path reuses a matching
 * container and otherwise adds a new empty one.
 */
using DraveVo.Data.Containers;

namespace DraveVo.Data.Providers
{
    public static class DataProviderContainerExtensions
    {
        public static IDataContainer GetContainer(this DataProvider dataProvider, string key)
        {
            return dataProvider.GetData(key) as IDataContainer;
        }

        public static DataContainer<T> GetContainer<T>(this DataProvider dataProvider)
        {
            // Finds the first entry recorded with exactly DataContainer<T> as its type.
            return dataProvider.GetData(typeof(DataContainer<T>)) as DataContainer<T>;
        }

        /// <summary>
        /// The container under the key, or a new empty one added under it.
        /// </summary>
        public static DataContainer<T> GetExistingContainerOrCreateAndAddNew<T>(this DataProvider dataProvider, string key)
        {
            // If the key holds an object of another type, the add below throws because the key is
            // already taken.
            if (dataProvider.GetData(key) is DataContainer<T> existing)
                return existing;

            var container = new DataContainer<T>(key);
            dataProvider.AddContainer(container);
            return container;
        }

        public static void AddContainer<T>(this DataProvider dataProvider, DataContainer<T> dataContainer)
        {
            dataProvider.Add(dataContainer, typeof(DataContainer<T>), dataContainer.Name);
        }
    }
}
