using System;
using System.Collections.Generic;
using System.Linq;
using DraveVo.Core.Model;
using DraveVo.Data.Dto;
using DraveVo.In.MsReport.Transformers;
using DraveVo.In.MsReport.Transformers.CsvTransformers.Base;
using DraveVo.Utils;

// ReSharper disable MergeIntoPattern

namespace DraveVo.In.MsReport;

/// <summary>
///     Being a mapper definition, this provides all the information and logic
///     for mapping between a TSV column holding data about PSM IDs, and an
///     instance of a class defined by the user, to store that information in.
///     This class is probably overkill for a single "DraveVo" type with PSM IDs;
///     but combining PSM-ID-multiple-entity style data into a dictionary in the
///     same object would be difficult.
/// </summary>
internal record
    OnePerSetOfSourceObjectsTsvToEntityMapperDefinition(
        Type DraveVoClass,
        string PropertyAccessorName,
        Type PropertyType,
        string SourceDataColumnName,
        string FeatureToEntitySeparator,
        bool FeatureNameComesFirst,
        string EntityNameDelimiter,
        DataMapperEntityType MapperEntity,
        string IteratedObjectContainerName,
        IValueTransformer? ValueConverter = null)
    : ITsvToEntityMapperDefinitionOneToMany
{
    private const int minLengthEntityName = 1; //Arbitrary
    private const int minNumberEntities = 2; //Because then it's just one

    public DataMapperMode MappingMode => DataMapperMode.PerOrderedSetOfEntities;

    // Removes the prefix and suffix from string that gets one of a number of
    // entities in a header title. Effectively transforms something like 
    // StringExtType1234567890_Label-free_H_Light into Label-free_H
    public string GetEntitySpecificString(string headerTitle)
    {
        // With column name "Light" and separator "_", 6 characters are cut from one end, so
        // "Label-free_H_Light" becomes "Label-free_H".
        var prefixOrSuffixLength = FeatureToEntitySeparator.Length + SourceDataColumnName.Length;
        if (!FeatureNameComesFirst)
            return headerTitle[..^prefixOrSuffixLength];
        return headerTitle[prefixOrSuffixLength..];
    }

    public string GetEntitySpecificString(TsvColumnLocator locator)
    {
        return GetEntitySpecificString(locator.HeaderTitle);
    }

    public string GetEntitySpecificString(List<IItemWithStringKey> entityItems)
    {
        var keys = entityItems.Select(x => x.Key).ToList();
        return string.Join(EntityNameDelimiter, keys);
    }

    public bool ColumnNameValid(string columnName)
    {
        var prefixOrSuffixLength = SourceDataColumnName.Length + FeatureToEntitySeparator.Length;
        // This is the shortest header that can hold two one-character names. With a 6-character
        // prefix and a 1-character delimiter, that is 9 characters.
        bool TotalLengthSufficient(string x)
            => x.Length >= prefixOrSuffixLength + EntityNameDelimiter.Length + minLengthEntityName * minNumberEntities;

        Predicate<string> prefixValid, prefixClassValid;
        if (FeatureNameComesFirst)
        {
            prefixValid = x => x.StartsWith(SourceDataColumnName + FeatureToEntitySeparator,
                StringComparison.OrdinalIgnoreCase);
        }
        else
        {
            prefixValid = x => x.EndsWith(FeatureToEntitySeparator + SourceDataColumnName,
                StringComparison.OrdinalIgnoreCase);
        }

        // A delimiter in the name part implies at least two names, but either side of it may be
        // empty.
        prefixClassValid = x => GetEntitySpecificString(x).Contains(EntityNameDelimiter);

        // The length check must run first. && stops at the first false, so a header shorter than
        // the prefix or suffix never reaches the slicing, which would throw. The case-insensitive
        // match still slices correctly because only lengths are used.
        return TotalLengthSufficient(columnName) && prefixValid(columnName) && prefixClassValid(columnName);
    }

    IDisplayableItemBase ITsvToEntityMapperDefinition.GetIterableEntity(TsvColumnLocator locator)
    {
        return GetIterableEntity(locator);
    }

    public GenericMultiDisplayableItem GetIterableEntity(TsvColumnLocator locator)
    {
        var entitySpecificString = GetEntitySpecificString(locator);
        // Empty names from doubled or edge delimiters are dropped. The unsplit string is still
        // passed on unchanged.
        var splitList = entitySpecificString.Split(new[] { EntityNameDelimiter }, StringSplitOptions.RemoveEmptyEntries);
        return new GenericMultiDisplayableItem(splitList, entitySpecificString);
    }
}
