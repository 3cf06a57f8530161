/*
 * Typed wrappers over DataProvider. Lookups cast with as, so a type mismatch gives null. The adds
 * record the static type argument rather than the runtime type, and the unkeyed add uses T's name
 * as the key, so adding a second T that way throws.
 */
namespace DraveVo.Data.Providers
{
    public static class DataProviderExtensions
    {
        // typed
        public static T GetData<T>(this DataProvider dataProvider) where T : class => dataProvider.GetData(typeof(T)) as T;
        public static T GetData<T>(this DataProvider dataProvider, string key) where T : class => dataProvider.GetData(key) as T;

        public static bool Contains<T>(this DataProvider dataProvider) => dataProvider.Contains(typeof(T));

        // instanced item
        public static void Add<T>(this DataProvider dataProvider, T instance) where T : class => dataProvider.Add(instance, typeof(T), typeof(T).Name);

        // keyed + instanced item
        public static void Add<T>(this DataProvider dataProvider, string key, T instance) where T : class => dataProvider.Add(instance, typeof(T), key);
    }
}
