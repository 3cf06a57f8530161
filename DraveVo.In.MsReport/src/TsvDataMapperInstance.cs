/*
 * Binds one mapping definition to a data accessor and a set of TSV column locators. The
 * definition's runtime type sets the mapper mode at construction. GetMatchingLocator picks the
 * column for one or more entity items. In Global mode it is the single locator. Otherwise it is
 * the locator whose header title equals the definition's column name joined to an entity-specific
 * string, cached under the items' keys. TransformAndAssignToInstance runs the definition's value
 * converter on a read value and writes the result to an instance through the accessor.
 */
using DraveVo.Core.Enums;
using DraveVo.Core.Model;
using DraveVo.Data.Accessors;
using DraveVo.In.MsReport.Transformers;

namespace DraveVo.In.MsReport;
internal class TsvDataMapperInstance
{
    /// <summary>
    /// Keyed by the tab-joined entity keys.
    /// </summary>
    private readonly Dictionary<string, TsvColumnLocator> locatorCache = new();

    public TsvDataMapperInstance(DataAccessor accessor, ITsvToEntityMapperDefinition? tsvToEntityMapperDefinition = null, HashSet<TsvColumnLocator>? tsvColumnLocators = null, Dictionary<TsvColumnLocator, IDisplayableItemBase>? locatorToEntityMapping = null)
    {
        Accessor = accessor;
        Definition = tsvToEntityMapperDefinition;
        // A null definition counts as Global, and a definition type not listed in the switch gives
        // Undefined.
        MapperMode = GetMapperType(Definition);
        TsvColumnLocators = tsvColumnLocators ?? new HashSet<TsvColumnLocator>();
        LocatorToEntityMapping = locatorToEntityMapping ?? new Dictionary<TsvColumnLocator, IDisplayableItemBase>();
    }

    public Dictionary<TsvColumnLocator, IDisplayableItemBase> LocatorToEntityMapping { get; }

    public HashSet<TsvColumnLocator> TsvColumnLocators { get; set; }

    private DataMapperMode GetMapperType(ITsvToEntityMapperDefinition? definition)
    {
        return definition switch
        {
            null => DataMapperMode.Global,
            GlobalTsvToEntityMapperDefinition => DataMapperMode.Global,
            OnePerSourceObjectTsvToEntityMapperDefinition => DataMapperMode.PerSingleEntity,
            OnePerSetOfSourceObjectsTsvToEntityMapperDefinition => DataMapperMode.PerOrderedSetOfEntities,
            _ => DataMapperMode.Undefined,
        };
    }

    public DataMapperMode MapperMode { get; set; }

    public ITsvToEntityMapperDefinition? Definition { get; }

    public IValueTransformer? Transformer
    {
        get
        {
            return Definition?.ValueConverter;
        }
    }

    public DataAccessor Accessor { get; }

    public Type? TsvDefinedType
    {
        get
        {
            return Definition?.PropertyType;
        }
    }

    public object TransformAndAssignToInstance(object sourceValue, object instance)
    {
        // With no definition or a one-to-one definition, a missing converter or a null transform
        // result keeps the source value, which is both assigned and returned.
        if (Definition is null or ITsvToEntityMapperDefinitionOneToOne)
        {
            var value = Transformer?.Transform(sourceValue) ?? sourceValue;
            Accessor.SetValue(instance, value);
            return value;
        }
        if (Definition is ITsvToEntityMapperDefinitionOneToMany)
        {
            if (Transformer != null)
            {
                // One-to-many expects the source to be a string-keyed dictionary; each value is
                // overwritten in place with its transformed value, so the caller's dictionary
                // object is changed and then assigned as a whole.
                var asDictionary = (Dictionary<string, object>)sourceValue;
                for (var i = 0; i < asDictionary.Count; i++)
                {
                    var keyValPair = asDictionary.ElementAt(i);
                    var key = keyValPair.Key;
                    var value = keyValPair.Value;
                    var transformed = Transformer.Transform(value) ?? value;
                    asDictionary[key] = transformed;
                }
            }

            Accessor.SetValue(instance, sourceValue);

            return sourceValue;
        }

        throw new NotImplementedException();
    }

    public TsvColumnLocator? GetMatchingLocator(IItemWithStringKey entityItem)
    {
        return GetMatchingLocator(new List<IItemWithStringKey> { entityItem });
    }

    public TsvColumnLocator? GetMatchingLocator(List<IItemWithStringKey> entityItems)
    {
        if (!TsvColumnLocators.Any())
        {
            return null;
        }

        if (MapperMode == DataMapperMode.Global)
        {
            // Global mode expects exactly one locator; Single throws when the set holds more than
            // one.
            return TsvColumnLocators.Single();
        }

        if (entityItems is null || entityItems.Count == 0)
        {
            return null;
        }

        // Example: items keyed "A" then "B" give the cache key "A\tB", so the same items in
        // another order are cached separately.
        var key = string.Join("\t", entityItems.Select(x => x.Key));
        if (!locatorCache.ContainsKey(key))
        {
            var result = DefineMatchingLocator(entityItems);

            // Misses are not cached, so a failed lookup is searched again on the next call.
            if (result is null)
            {
                return null;
            }

            locatorCache[key] = result;
        }

        return locatorCache[key];
    }

    private TsvColumnLocator? DefineMatchingLocator(List<IItemWithStringKey> entityItems)
    {
        if (!entityItems.Any())
        {
            return null;
        }

        // Outside Global mode the definition is assumed to be one-to-many, since its separator and
        // ordering flag build the expected header.
        var definition = Definition as ITsvToEntityMapperDefinitionOneToMany;

        var featureNameComesFirst = definition!.FeatureNameComesFirst;
        var separator = definition.FeatureToEntitySeparator;
        var namePart = GetEntitySpecificString(entityItems);
        // Example: column name "Area", separator "_" and name part "X" give "Area_X" when the
        // feature name comes first, otherwise "X_Area"; the header match ignores case.
        var expectedTitle = featureNameComesFirst ? definition.SourceDataColumnName + separator + namePart : namePart + separator + definition.SourceDataColumnName;

        return TsvColumnLocators.FirstOrDefault(locator => locator.HeaderTitle.Equals(expectedTitle, StringComparison.OrdinalIgnoreCase));
    }

    public string? GetEntitySpecificString(TsvColumnLocator locator)
    {
        return Definition?.GetEntitySpecificString(locator);
    }

    public string? GetEntitySpecificString(List<IItemWithStringKey> entityItems)
    {
        return Definition?.GetEntitySpecificString(entityItems);
    }

    /// <summary>
    /// Returns the key of the entity mapped to this locator, or null when the locator has no entry
    /// in the mapping.
    /// </summary>
    public string? GetKeyForLocator(TsvColumnLocator locator)
    {
        if (!LocatorToEntityMapping.ContainsKey(locator))
        {
            return null;
        }

        return LocatorToEntityMapping[locator].Key;
    }
}
