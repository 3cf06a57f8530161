// Small working replacement for LINQ to SQL (System.Data.Linq), which exists only in .NET Framework:
// a DataContext over an open connection that fills the derived class's Table<T> fields, and
// Table<T>, which reads its table and maps columns and associations to the model's properties.
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Data.Linq.Mapping;
using System.Reflection;

namespace System.Data.Linq
{
    public class DataContext : IDisposable
    {
        public DataContext(DbConnection connection)
        {
            Connection = connection;
            if (Connection.State != ConnectionState.Open)
                Connection.Open();

            foreach (var field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(Table<>))
                    field.SetValue(this, Activator.CreateInstance(field.FieldType, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { this }, null));
        }

        public DbConnection Connection { get; }

        /// <summary>
        /// Each call makes a new Table&lt;T&gt;, which reads the table again on its own first
        /// enumeration. LINQ to SQL keeps one Table&lt;T&gt; per type for each context.
        /// </summary>
        public Table<T> GetTable<T>() where T : class => new Table<T>(this);

        public void Dispose() => Connection.Dispose();
    }

    /// <summary>
    /// The rows of the model's table, read on first enumeration.
    /// </summary>
    public class Table<T> : IEnumerable<T> where T : class
    {
        private readonly DataContext context;
        private List<T>? rows;

        internal Table(DataContext context) => this.context = context;

        /// <summary>
        /// The first enumeration loads the whole table with SELECT * and keeps it, so LINQ
        /// operators then run in memory. LINQ to SQL's Table&lt;T&gt; is queryable instead and
        /// translates each query to SQL when it runs.
        /// </summary>
        public IEnumerator<T> GetEnumerator() => (rows ??= Read(context.Connection, typeof(T)).Cast<T>().ToList()).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private static string ColumnName(PropertyInfo property) => property.GetCustomAttribute<ColumnAttribute>()?.Name ?? property.Name;

        private static List<object> Read(DbConnection connection, Type type)
        {
            var tableName = type.GetCustomAttribute<TableAttribute>()?.Name ?? type.Name;
            var columns = type.GetProperties().Where(p => p.GetCustomAttribute<ColumnAttribute>() != null).ToList();
            var result = new List<object>();
            using (var command = connection.CreateCommand())
            {
                command.CommandText = $"SELECT * FROM {tableName}";
                using var reader = command.ExecuteReader();
                var fields = Enumerable.Range(0, reader.FieldCount).ToDictionary(reader.GetName, i => i, StringComparer.OrdinalIgnoreCase);
                while (reader.Read())
                {
                    var item = Activator.CreateInstance(type, true)!;
                    foreach (var column in columns)
                        if (fields.TryGetValue(ColumnName(column), out var index) && !reader.IsDBNull(index))
                            column.SetValue(item, Convert(reader.GetValue(index), column.PropertyType));
                    result.Add(item);
                }
            }

            // Associations are filled right away by reading the whole other table, into a plain
            // List<T> or a single item. LINQ to SQL uses EntitySet<T> and EntityRef<T>, which load
            // on first access.
            foreach (var association in type.GetProperties().Where(p => p.GetCustomAttribute<AssociationAttribute>() != null))
                Associate(connection, type, association, result);

            return result;
        }

        /// <summary>
        /// Fills a list (one to many) or a single item (one to one) whose OtherKey matches ThisKey.
        /// </summary>
        private static void Associate(DbConnection connection, Type type, PropertyInfo association, List<object> items)
        {
            var attribute = association.GetCustomAttribute<AssociationAttribute>()!;
            var isList = association.PropertyType.IsGenericType && association.PropertyType.GetGenericTypeDefinition() == typeof(List<>);
            var otherType = isList ? association.PropertyType.GetGenericArguments()[0] : association.PropertyType;
            var thisKey = type.GetProperty(attribute.ThisKey)!;
            var otherKey = otherType.GetProperty(attribute.OtherKey)!;
            var others = Read(connection, otherType).ToLookup(o => otherKey.GetValue(o));

            foreach (var item in items)
            {
                var matches = others[thisKey.GetValue(item)];
                if (isList)
                {
                    var list = (IList)Activator.CreateInstance(association.PropertyType)!;
                    foreach (var match in matches)
                        list.Add(match);
                    association.SetValue(item, list);
                }
                else
                {
                    association.SetValue(item, matches.FirstOrDefault());
                }
            }
        }

        private static object? Convert(object value, Type target)
        {
            target = Nullable.GetUnderlyingType(target) ?? target;
            if (target.IsInstanceOfType(value))
                return value;
            if (target == typeof(Guid))
                return value is byte[] bytes ? new Guid(bytes) : Guid.Parse(value.ToString()!);
            if (target.IsEnum)
                return Enum.ToObject(target, value);
            return System.Convert.ChangeType(value, target, Globalization.CultureInfo.InvariantCulture);
        }
    }
}

namespace System.Data.Linq.Mapping
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TableAttribute : Attribute
    {
        public string? Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ColumnAttribute : Attribute
    {
        public string? Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class AssociationAttribute : Attribute
    {
        public string ThisKey { get; set; } = "";
        public string OtherKey { get; set; } = "";
    }
}
