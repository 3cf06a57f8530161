/*
 * Opens a result database with its view database attached, and reads the version, the latest
 * analysis definition and all workflows during construction. CreateContainer reads one entity
 * table, optionally natural-joined with a subset table. It registers an accessor and a value
 * transformer for each matching column, then adds one new item per row. Connect walks a connection
 * table and resolves each row to an item in each of two containers through composite-key mappers.
 * Both reading loops stop early once the context's cancellation token is cancelled.
 */
using System.Data;
using System.Data.Common;
using System.Data.Linq;
using System.Diagnostics;
using System.Numerics;
using System.Threading;
using DraveVo.Data.Accessors;
using DraveVo.Data.Entities;
using DraveVo.Utils.Xml;
using DraveVo.In.ProteomeDiscoverer.ORM.Keys;
using DraveVo.In.ProteomeDiscoverer.ORM.Transformers;
using DraveVo.In.ProteomeDiscoverer.ORM.Model.Analysis;
using DraveVo.In.ProteomeDiscoverer.ORM.Model.Result;
using DraveVo.In.ProteomeDiscoverer.ORM.Model.View;
using DraveVo.In.ProteomeDiscoverer.ORM.Model.Workflows;

namespace DraveVo.In.ProteomeDiscoverer.ORM;

public class ResultContext : SQLiteContext
{
   public Version Version { get; }
   public AnalysisDefinition AnalysisDefinition { get; }
   public Workflow[] Workflows { get; }

   public readonly Table<DataType> DataTypes;
   public readonly Table<DataTypeSubset> DataTypeSubsets;
   public readonly Table<ConnectedDataTypes> ConnectedDataTypes;

   public ResultContext(string fileName, string viewFileName, CancellationToken token = default)
      : base(fileName, token)
   {
      // Attaching under the schema name View lets later queries reach the view file's tables
      // through the same connection; the path is bound as a parameter rather than written into the
      // SQL.
      using (var command = CreateCommand("ATTACH DATABASE @viewFileName AS View"))
      {
         var parameter = command.CreateParameter();
         parameter.ParameterName = "@viewFileName";
         parameter.Value = viewFileName;
         command.Parameters.Add(parameter);
         command.ExecuteNonQuery();
      }

      using (var command = CreateCommand($"SELECT SoftwareVersion FROM SchemaInfo"))
         Version = new Version(command.ExecuteScalar() as string);

      // ExecuteScalar takes the first row, so the descending order selects the definition with the
      // highest Version.
      using (var command = CreateCommand($"SELECT AnalysisDefinitionXml FROM AnalysisDefinition ORDER BY Version DESC"))
         AnalysisDefinition = Deserialize.FromText<AnalysisDefinition>(command.ExecuteScalar() as string);

      using (var command = CreateCommand($"SELECT WorkflowXML FROM Workflows"))
      {
         var workflows = new List<Workflow>();
         using var reader = command.ExecuteReader();
         while (reader.Read())
         {
            workflows.Add(Deserialize.FromText<Workflow>(reader.GetString(0)));
         }
         Workflows = workflows.ToArray();
      }
   }

   /// <summary>
   /// For each connection row whose keys resolve in both containers, calls action with the two
   /// items and the row as a column-name-to-value map. Rows that miss in either container are
   /// skipped and not counted. If no connection table links the two types, only an error is logged.
   /// </summary>
   public void Connect<T1, T2>(
      EntityDataContainer<T1> container1,
      EntityDataContainer<T2> container2,
      Action<T1, T2, Dictionary<string, object>> action)
   {
      var connectionName = GetConnectionName(container1.EntityDataType, container2.EntityDataType);
      if (connectionName != null)
      {
         var stopwatch = Stopwatch.StartNew();
         Logger.Debug($"Connecting '{container1.Name}' to '{container2.Name}'...");

         using var reader = ReadTable(connectionName);
         // Both mappers get the same reader and are queried after each Read with no row argument,
         // so they rely on the reader's current row.
         var mapper1 = new CompositeKeyMapper<T1>(reader, container1);
         var mapper2 = new CompositeKeyMapper<T2>(reader, container2);

         var count = 0;
         while (IsActive && reader.Read())
         {
            // ToDictionary throws if two columns in the connection table share a name.
            var values = Enumerable.Range(0, reader.FieldCount).ToDictionary(reader.GetName, reader.GetValue);
            if (mapper1.TryGetValue(out var item1) && mapper2.TryGetValue(out var item2))
            {
               action.Invoke(item1, item2, values);
               count++;
            }
         }

         stopwatch.Stop();
         Logger.Debug($"Found {count} connections in {stopwatch.Elapsed}.");
      }
      else
         Logger.Error($"No connection found between '{container1.Name}' and '{container2.Name}'.");
   }

   /// <summary>
   /// AsEnumerable makes the filtering run in memory over the loaded rows. Each ID must equal
   /// parent or child but not both. The first matching row's table name is returned, whichever
   /// order it stores the pair in.
   /// </summary>
   private string? GetConnectionName(DataType parent, DataType child)
   {
      return ConnectedDataTypes
         .AsEnumerable()
         .Where(t => t.DataTypeID1 == parent.DataTypeID ^ t.DataTypeID1 == child.DataTypeID)
         .Where(t => t.DataTypeID2 == parent.DataTypeID ^ t.DataTypeID2 == child.DataTypeID)
         .Select(t => t.ConnectedTableName)
         .FirstOrDefault();
   }

   /// <summary>
   /// Returns null when no data type has that identifier.
   /// </summary>
   public DataType? GetEntityDataType(Guid guid)
   {
      return DataTypes.AsEnumerable().FirstOrDefault(t => t.DataTypeIdentifier == guid);
   }

   /// <summary>
   /// When requiredPropertyNames is given, only columns matching one of its names
   /// (case-insensitively) become properties and get values; null loads every column that the data
   /// type describes.
   /// </summary>
   public EntityDataContainer<T> CreateContainer<T>(
      string entityName,
      DataType entityDataType,
      DataTypeSubsetDetail detail = null,
      List<string> requiredPropertyNames = null) where T : DynamicEntity, new()
   {
      var stopwatch = Stopwatch.StartNew();
      Logger.Debug($"Loading entity '{entityName}'...");

      var container = new EntityDataContainer<T>(entityDataType, entityName);
      // With no detail, the null subset name is filtered out inside ReadTable, so only the entity
      // table is read.
      using var reader = ReadTable(entityDataType.TableName, detail?.TableName);

      // Properties must be registered first, because RegisterItems only fills columns that have an
      // entry in the transformer map built here.
      this.RegisterProperties(container, reader, requiredPropertyNames, out var transformerMap);
      this.RegisterItems(container, reader, transformerMap, requiredPropertyNames);

      stopwatch.Stop();
      Logger.Debug($"Loaded {container.Count()} items in {stopwatch.Elapsed}.");

      return container;
   }

   /// <summary>
   /// Reader columns that are not columns of the data type are ignored. The columnMap lookup is
   /// case-sensitive, while the filter by required names is not.
   /// </summary>
   private void RegisterProperties<T>(
      EntityDataContainer<T> container,
      IDataReader reader,
      List<string> requiredPropertyNames,
      out Dictionary<string, ValueTransformer> transformerMap)
   {
      var columnMap = container.EntityDataType.Columns.ToDictionary(c => c.DBColumnName);
      transformerMap = new();

      for (var i = 0; IsActive && i < reader.FieldCount; i++)
      {
         var name = reader.GetName(i);
         var type = reader.GetFieldType(i);

         if (requiredPropertyNames == null || requiredPropertyNames.Any(x => x.Equals(name, StringComparison.OrdinalIgnoreCase)))
         {
            if (columnMap.TryGetValue(name, out var column))
            {
               // A data-distribution column is exposed as a dictionary from box name to a value of
               // its custom system type, instead of the reader's field type.
               if (column.DataDistributionMap != null)
               {
                  var systemType = Type.GetType(column.DataDistributionMap!.CustomDataType.SystemType);
                  type = typeof(Dictionary<,>).MakeGenericType(typeof(string), systemType);
               }

               var accessor = container.AutoCreateAndRegisterAccessor(name, type);
               if (!accessor.CanWrite)
                  throw new ReadOnlyException($"Accessor {accessor.Name} is read-only.");

               AssignMetaData(column, accessor);
               var transformer = CreateValueTransformer(column, accessor);
               // Add throws if the reader returns two columns with the same name.
               transformerMap.Add(column.DBColumnName, transformer);
            }
         }
      }
   }

   private void AssignMetaData(DataTypeColumn column, DataAccessor accessor)
   {
      accessor.FriendlyName = column.Property_DisplayName;
      // Split does not trim, so "a; b" yields "a" and " b".
      accessor.Semantics = column.Property_SemanticDescription.Split(';');
      if (Guid.TryParse(column.Property_Guid, out var guid))
         accessor.Guid = guid;
   }

   /// <summary>
   /// The bool check comes first, so a column whose accessor returns bool gets the bool transformer
   /// even if it is also an enum or a distribution.
   /// </summary>
   private ValueTransformer CreateValueTransformer(DataTypeColumn column, DataAccessor accessor)
   {
      if (accessor.ReturnType == typeof(bool))
         return new BoolValueTransformer(accessor);

      if (column.IsEnum)
         return new EnumValueTransformer(accessor, column.EnumDataType);

      if (column.IsDataDistribution)
         return new DataDistributionValueTransformer(accessor, column.DataDistributionMap);

      return new ValueTransformer(accessor);
   }

   /// <summary>
   /// Column indexes and transformers are resolved once. Then each row creates a new item, adds it
   /// to the container and assigns each field in column order.
   /// </summary>
   private void RegisterItems<T>(
      EntityDataContainer<T> container,
      IDataReader dataReader,
      Dictionary<string, ValueTransformer> transformerMap,
      List<string> requestedFieldNames = null) where T : new()
   {
      var fields = new List<(int i, string name, ValueTransformer transformer)>();

      for (var i = 0; i < dataReader.FieldCount; i++)
      {
         var name = dataReader.GetName(i);
         if (requestedFieldNames == null || requestedFieldNames!.Any(x => x.Equals(name, StringComparison.OrdinalIgnoreCase)))
         {
            if (transformerMap.TryGetValue(name, out var transformer))
               fields.Add((i, name, transformer));
         }
      }

      while (IsActive && dataReader.Read())
      {
         var item = new T();
         container.Items.Add(item);

         foreach (var (i, _, transformer) in fields)
         {
            var value = dataReader.GetValue(i);
            transformer.Assign(item, value);
         }
      }
   }
}
