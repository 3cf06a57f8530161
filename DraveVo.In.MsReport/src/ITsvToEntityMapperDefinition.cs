using System;
using System.Collections.Generic;
using DraveVo.Core.Constants;
using DraveVo.Core.Model;
using DraveVo.Data.Entities;
using DraveVo.In.MsReport.Transformers;

/// <summary>
/// The tag string for each value is in Global.SupportedFeatureMappingTypeNames.
/// </summary>
public enum SupportedFeatureMappingType
{
    Global = 0,
    PerSingleSample = 1,
    PerMultiSample = 2,
    PerSingleSampleGroup = 3,
    PerMultiSampleGroup = 4
}

public enum DataMapperEntityType
{
    Sample,
    SampleGroup
}

namespace DraveVo.In.MsReport
{
    /// <summary>
    /// Undefined is the default value. GenerateProteomicsEntityFromTsvLine rejects it, along with
    /// any mode other than Global, PerSingleEntity and PerOrderedSetOfEntities.
    /// </summary>
    public enum DataMapperMode
    {
        Undefined,
        Global,
        PerSingleEntity,
        PerOrderedSetOfEntities
    }

    internal interface ITsvToEntityMapperDefinition
    {
        Type DraveVoClass { get; }
        string PropertyAccessorName { get; }
        Type PropertyType { get; }

        string SourceDataColumnName { get; }
        IValueTransformer ValueConverter { get; }

        bool ColumnNameValid(string columnName);

        // possibly should be extended for detailed description of entities
        DataMapperMode MappingMode { get; }

        string GetEntitySpecificString(TsvColumnLocator locator);

        string GetEntitySpecificString(List<IItemWithStringKey> entityItems);

        IDisplayableItemBase GetIterableEntity(TsvColumnLocator locator);
    }

    /// <summary>
    /// A definition of this kind maps one column to one value of the entity.
    /// </summary>
    internal interface ITsvToEntityMapperDefinitionOneToOne : ITsvToEntityMapperDefinition
    {
    }

    /// <summary>
    /// A definition of this kind gets a dictionary accessor, holding one entry per sample or group.
    /// </summary>
    internal interface ITsvToEntityMapperDefinitionOneToMany : ITsvToEntityMapperDefinition
    {
        string FeatureToEntitySeparator { get; }

        bool FeatureNameComesFirst { get; }

        // determines which entity or entities do we iterate through
        DataMapperEntityType MapperEntity { get; }
    }
}
