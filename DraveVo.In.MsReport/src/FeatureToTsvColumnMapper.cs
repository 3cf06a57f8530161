/*
 * Builds column mapping definitions from a tab-separated configuration and then binds them to the
 * header of a data TSV. FromMappingFile or FromTsv treat the first configuration line as a header
 * and turn each later line into a global, single-entity or multi-entity definition, resolving type
 * names by reflection and logging and skipping lines that fail. ParseColumns must then be called
 * once with the data header: it finds the columns each definition accepts, asks one-to-many
 * definitions for an entity per column, and pools the entities of multi-set definitions into
 * named, key-deduplicated containers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using log4net;
using DraveVo.Core.Model;
using DraveVo.In.MsReport.Constants;
using DraveVo.In.MsReport.Transformers;

namespace DraveVo.In.MsReport;

public class FeatureToTsvColumnMapper {
    /// <summary>
    /// Parsed definitions in configuration order; lines that failed to parse or had an unknown
    /// feature type are absent.
    /// </summary>
    internal List<ITsvToEntityMapperDefinition> DefinitionEntries { get; } = new();

    /// <summary>
    /// Filled by AssignColumnsToDefinitions, only for definitions that accepted at least one header
    /// column.
    /// </summary>
    internal Dictionary<ITsvToEntityMapperDefinition, HashSet<TsvColumnLocator>> EntryToLocatorMapping { get; } = new();

    /// <summary>
    /// Filled by ExtractIterableEntities, only for definitions that produced at least one entity.
    /// </summary>
    internal Dictionary<ITsvToEntityMapperDefinition, List<IDisplayableItemBase>> EntryToIterableEntitiesMapping { get; } = new();

    /// <summary>
    /// Holds only locators of multi-set definitions, mapping each data column to the entity it
    /// produced.
    /// </summary>
    public Dictionary<TsvColumnLocator, IDisplayableItemBase> LocatorToEntityMapping { get; } = new();

    /// <summary>
    /// Keyed by the container name read from configuration field 10; each set drops entities equal
    /// by runtime type and Key.
    /// </summary>
    public Dictionary<string, HashSet<IDisplayableItemBase>> IteratedContainers { get; } = new();

    /// <summary>
    /// Captured once per instance, so only assemblies already loaded at construction whose name
    /// contains "DRAVEVO" in any case are searched.
    /// </summary>
    private List<Assembly> dravevoAssemblies = AppDomain.CurrentDomain.GetAssemblies().Where(x => x.GetName().Name.ToUpper().Contains("DRAVEVO")).ToList();

    /// <summary>
    /// Read with the indexer in ParseConfigFileLines, so every SupportedFeatureMappingType tested
    /// there needs an entry or parsing throws KeyNotFoundException.
    /// </summary>
    private Dictionary<SupportedFeatureMappingType, string> SupportedFeatureMappingTypeNames = Global.SupportedFeatureMappingTypeNames;

    protected ILog Log { get; }

    /// <summary>
    /// Private, so instances come only from FromMappingFile or FromTsv; the logger is named after
    /// the runtime type.
    /// </summary>
    private FeatureToTsvColumnMapper() {
        Log = LogManager.GetLogger(GetType());
    }

    #region Mapper instance generation methods from supported file formats
    
    public static FeatureToTsvColumnMapper FromMappingFile(string mappingFile) {
        // Removing carriage returns before splitting on newlines keeps a Windows line ending from
        // sticking to the last field of every line.
        var config = File.ReadAllText(mappingFile).Replace("\r", "");
        return FromTsv(config);
    }

    public static FeatureToTsvColumnMapper FromTsv(string tsvAsText) {
        var configLines = tsvAsText.Split('\n');
        // The header only supplies the expected field count; its titles are not read.
        var headerEntries = configLines[0].Split('\t');
        var dataLines = configLines.Skip(1);
        var mapObject = new FeatureToTsvColumnMapper();
        mapObject.ParseConfigFileLines(dataLines, headerEntries);
        return mapObject;
    }

    #endregion

    private void ParseConfigFileLines(IEnumerable<string> dataLines, string[] headerEntries) {
        var indexCount = headerEntries.Length;
        foreach (var configEntry in dataLines) {
            // A trailing newline leaves an empty last element after Split, which is skipped here.
            if (configEntry.Length == 0) {
                continue;
            }
            
            var tsvEntries = configEntry.Split('\t');
            if (tsvEntries.Length < indexCount) {
                // if this is an entry that should have all target values, then it is invalid
                continue;
            }

            // Field 0 selects the definition kind, compared case-insensitively with the configured
            // names.
            var featureType = tsvEntries[0];
            ITsvToEntityMapperDefinition entryDefinition = null;
            if (featureType.Equals(SupportedFeatureMappingTypeNames[SupportedFeatureMappingType.Global],
                    StringComparison.OrdinalIgnoreCase)) {
                entryDefinition = GetGlobalEntityMapperEntry(tsvEntries);
            }

            else if (featureType.Equals(SupportedFeatureMappingTypeNames[SupportedFeatureMappingType.PerSingleSample],
                         StringComparison.OrdinalIgnoreCase)) {
                entryDefinition = GetSingleEntityMapperEntry(tsvEntries, DataMapperEntityType.Sample);
            }

            else if (featureType.Equals(SupportedFeatureMappingTypeNames[SupportedFeatureMappingType.PerMultiSample],
                         StringComparison.OrdinalIgnoreCase)) {
                entryDefinition = GetMultiEntityMapperEntry(tsvEntries, DataMapperEntityType.Sample);
            }
            
            else if (featureType.Equals(SupportedFeatureMappingTypeNames[SupportedFeatureMappingType.PerSingleSampleGroup],
                         StringComparison.OrdinalIgnoreCase)) {
                entryDefinition = GetSingleEntityMapperEntry(tsvEntries, DataMapperEntityType.SampleGroup);
            }
            
            else if (featureType.Equals(SupportedFeatureMappingTypeNames[SupportedFeatureMappingType.PerMultiSampleGroup],
                         StringComparison.OrdinalIgnoreCase)) {
                entryDefinition = GetMultiEntityMapperEntry(tsvEntries, DataMapperEntityType.SampleGroup);
            }
            else {
                Log.Warn("Unsupported type " + featureType);
            }

            // Null means parsing failed and a warning was already logged, so the line is dropped.
            if (entryDefinition != null) {
                DefinitionEntries.Add(entryDefinition);
            }
        }
    }
    
    /// <summary>
    /// Reads fields 7 and 8, so a line reaching here needs at least nine fields; the length check
    /// in ParseConfigFileLines ensures that only when the header has that many.
    /// </summary>
    private OnePerSourceObjectTsvToEntityMapperDefinition? GetSingleEntityMapperEntry(string[] tsvEntries, DataMapperEntityType mappingEntityType) {
        var (parsedOk, targetType, propertyType, valueTransformer, sourceProperty, targetColumn) = GetSharedPropertiesOfEntityMapperEntries(tsvEntries);
        if (!parsedOk) {
            return null;
        }

        var separator = tsvEntries[8];
        // bool.Parse accepts only "true" or "false" in any case, and throws FormatException
        // otherwise, aborting the whole parse.
        bool featureNameComesFirst = bool.Parse(tsvEntries[7]);
        return new OnePerSourceObjectTsvToEntityMapperDefinition(
            targetType, sourceProperty, propertyType, targetColumn, separator, featureNameComesFirst, mappingEntityType,
            valueTransformer);
    }
    
    /// <summary>
    /// Reads fields 7 to 10, so a line reaching here needs at least eleven fields.
    /// </summary>
    private OnePerSetOfSourceObjectsTsvToEntityMapperDefinition? GetMultiEntityMapperEntry(string[] tsvEntries, DataMapperEntityType mappingEntityType) {
        var (parsedOk, targetType, propertyType, valueTransformer, sourceProperty, targetColumn) = GetSharedPropertiesOfEntityMapperEntries(tsvEntries);
        if (!parsedOk) {
            return null;
        }

        var separator = tsvEntries[8];
        var entityNameDelimiter = tsvEntries[9];
        var iteratedContainerName = tsvEntries[10];

        bool featureNameComesFirst = bool.Parse(tsvEntries[7]);
        return new OnePerSetOfSourceObjectsTsvToEntityMapperDefinition(
            targetType, sourceProperty, propertyType, targetColumn, separator, featureNameComesFirst,
            entityNameDelimiter, mappingEntityType, iteratedContainerName, valueTransformer);
    }
    /// <summary>
    /// Uses only the shared fields 1 to 6; any later fields are ignored.
    /// </summary>
    private GlobalTsvToEntityMapperDefinition? GetGlobalEntityMapperEntry(string[] tsvEntries) {
        var (parsedOk, targetType, propertyType, valueTransformer, sourceProperty, targetColumn) = GetSharedPropertiesOfEntityMapperEntries(tsvEntries);
        if (!parsedOk) {
            return null;
        }
        return new GlobalTsvToEntityMapperDefinition(targetType, sourceProperty, propertyType, targetColumn, valueTransformer);
    }
    private (bool parsedOk, 
        Type targetType, 
        Type propertyType, 
        IValueTransformer valueTransformer, 
        string sourceProperty, 
        string targetColumn) GetSharedPropertiesOfEntityMapperEntries(string[] tsvEntries) {

        // Field layout: 1 target type, 2 source property, 3 property type, 4 column name, 5
        // transformer type, 6 transformer config.
        var targetTypeName = tsvEntries[1];
        var sourcePropertyName = tsvEntries[2];
        var propertyTypeName = tsvEntries[3];
        var targetColumnName = tsvEntries[4];
        var transformerTypeName = tsvEntries[5];
        var transformerConfig = tsvEntries[6];

        (bool, Type, Type, IValueTransformer, string, string) nullReturn = (false, null, null, null, null, null);
        
        // Both type names must resolve, or the line is rejected before the property and column
        // names are checked.
        var targetType = TryGetTypeFromNameInAnyAssembly(targetTypeName);
        if (targetType == null) {
            Log.Warn("Bad type in mapper " + targetTypeName);
            return nullReturn;
        }

        var propertyType = TryGetTypeFromNameInAnyAssembly(propertyTypeName);
        if (propertyType == null) {
            Log.Warn($"Bad type in mapper {propertyTypeName}");
            return nullReturn;
        }

        if (string.IsNullOrWhiteSpace(sourcePropertyName)) {
            Log.Warn($"Empty property for {targetTypeName}, skipping");
            return nullReturn;
        }
        
        if (string.IsNullOrWhiteSpace(targetColumnName)) {
            Log.Warn($"Empty column for {targetTypeName} :: {sourcePropertyName}, skipping");
            return nullReturn;
        }

        var transformerType = TryGetTypeFromNameInAnyAssembly(transformerTypeName);
        // Stays null when no transformer is configured, and the definition is then built without
        // one.
        IValueTransformer? valueTransformer = null;
        if (transformerType == null) {
            // An unresolved name counts as no transformer only when it is at most three characters
            // or exactly "null"; for example "" or "-" pass, while "none" is rejected as a bad
            // type.
            if (transformerTypeName.Length > 3 && transformerTypeName != "null") {
                // if there is a transformer given that is bad then fail
                // otherwise the transformer is likely "null" or empty
                // leading to a null transformer.
                Log.Warn("Bad type in mapper " + transformerTypeName);
                return nullReturn;
            }
        }
        else if (!typeof(IValueTransformer).IsAssignableFrom(transformerType)) {
            Log.Warn("Selected transformer type does not implement IValueTransformer " + transformerTypeName);
            return nullReturn;
        }        
        else {
            // Activator needs a public constructor taking the single string config argument;
            // otherwise it throws MissingMethodException.
            valueTransformer = (IValueTransformer)Activator.CreateInstance(transformerType, transformerConfig);
        }
        
        return (true, targetType, propertyType, valueTransformer, sourcePropertyName, targetColumnName);
    }

    private Type? TryGetTypeFromNameInAnyAssembly(string typeName) {
        // A plain name resolves only against the calling assembly and core types. Other types are
        // retried with each DRAVEVO assembly name appended.
        var type = Type.GetType(typeName);
        if (type != null) {
            return type;
        }

        // Assemblies are tried in load order, and the first one that resolves the name wins.
        foreach (var asm in dravevoAssemblies) {
            type = Type.GetType($"{typeName}, {asm.FullName}");
            if (type != null) {
                return type;
            }
        }

        return null;
    }

    /// <summary>
    /// The order matters: each step reads the dictionary filled by the previous one. A second call
    /// would make Dictionary.Add throw on keys that already exist, so call this once per instance.
    /// </summary>
    internal void ParseColumns(List<string> tsvHeader) {
        AssignColumnsToDefinitions(tsvHeader);
        ExtractIterableEntities();
        GenerateIteratedContainers();
    }

    private void GenerateIteratedContainers() {
        // generate lists of template objects and key the lists
        var relationObjEntries = DefinitionEntries.OfType<OnePerSetOfSourceObjectsTsvToEntityMapperDefinition>();

        foreach (var multiMapperEntry in relationObjEntries) {
            var containerName = multiMapperEntry.IteratedObjectContainerName;
            // Several multi-set definitions may share one container name, and they then add to the
            // same set.
            if (!IteratedContainers.ContainsKey(containerName)) {
                IteratedContainers.Add(containerName, new HashSet<IDisplayableItemBase>(new ByKeyDisplayableItemEqualityComparer()));
            }
            var entityContainerList = IteratedContainers[containerName];
            
            // Missing here means the definition matched no column or produced no entity, because
            // only non-empty results were stored.
            if (EntryToIterableEntitiesMapping.TryGetValue(multiMapperEntry, out var iterableEntitiesList)) {
                foreach (var iterableEntity in iterableEntitiesList) {
                    // HashSet.Add ignores an entity equal by type and Key to one already present,
                    // so the first one added is kept.
                    entityContainerList.Add(iterableEntity);
                }
            }
            else {
                Log.Warn("Something was unexpected, " + multiMapperEntry.SourceDataColumnName + " mapper exists but no associated entities found.");
            }
        }
    }

    private void ExtractIterableEntities() {
        var iterableEntryDefinitions = DefinitionEntries.OfType<ITsvToEntityMapperDefinitionOneToMany>();
        foreach (var definition in iterableEntryDefinitions) {
            // Definitions that matched no column are skipped and get no entry in
            // EntryToIterableEntitiesMapping.
            if (EntryToLocatorMapping.ContainsKey(definition)) {
                var columnLocators = EntryToLocatorMapping[definition];

                List<IDisplayableItemBase> iterables = new();
                foreach (var locator in columnLocators) {
                    // A null result skips that column, so it has no entity and no locator mapping.
                    var iterable = definition.GetIterableEntity(locator);
                    if (iterable != null) {
                        iterables.Add(iterable);
                        if (definition is OnePerSetOfSourceObjectsTsvToEntityMapperDefinition) {
                            // Dictionary.Add throws if an equal locator was already added by
                            // another multi-set definition.
                            LocatorToEntityMapping.Add(locator, iterable);
                        }
                    }
                }

                // Storing only non-empty lists is what triggers the warning in
                // GenerateIteratedContainers for definitions that produced nothing.
                if (iterables.Any()) {
                    EntryToIterableEntitiesMapping.Add(definition, iterables);
                }
            }
        }
    }

    private void AssignColumnsToDefinitions(List<string> tsvHeader) {
        foreach (var mapEntry in DefinitionEntries) {
            // Each header title is paired with its zero-based index before filtering, e.g. header
            // [Accession, Abundance S1] gives locators (Accession,0) and (Abundance S1,1), and
            // only those accepted by ColumnNameValid are kept.
            var mapEntryColumnLocators = tsvHeader.Select((val, ind) => new TsvColumnLocator(val, ind)).Where(x => mapEntry.ColumnNameValid(x.HeaderTitle)).ToList();
            if (mapEntryColumnLocators.Any()) {
                EntryToLocatorMapping.Add(mapEntry, new HashSet<TsvColumnLocator>(mapEntryColumnLocators));
            }            
        }
    }
}

/// <summary>
/// Treats items as equal when they share runtime type and Key, so separately created objects for
/// the same entity deduplicate.
/// </summary>
class ByKeyDisplayableItemEqualityComparer : IEqualityComparer<IDisplayableItemBase> {
    public bool Equals(IDisplayableItemBase x, IDisplayableItemBase y) {
        if (ReferenceEquals(x, y))
            return true;
        if (ReferenceEquals(x, null))
            return false;
        if (ReferenceEquals(y, null))
            return false;
        if (x.GetType() != y.GetType())
            return false;
        return x.Key == y.Key;
    }

    public int GetHashCode(IDisplayableItemBase obj) {
        // All items with a null Key hash to 0, and two of the same type compare equal through the
        // final Key comparison.
        if (obj.Key == null)
            return 0;
        return obj.Key.GetHashCode();
    }
}
