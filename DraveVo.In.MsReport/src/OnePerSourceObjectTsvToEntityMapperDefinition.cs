/*
 * Maps TSV header columns onto one entity each, where a column title joins an entity name and the
 * source column name around a separator. ColumnNameValid checks that the source column name and
 * separator sit at the expected end of the title. GetEntitySpecificString then cuts them off to
 * leave the entity part, which GetIterableEntity wraps as a displayable item.
 */
using DraveVo.Core.Model;
using DraveVo.In.MsReport.Transformers;

namespace DraveVo.In.MsReport;

internal record OnePerSourceObjectTsvToEntityMapperDefinition(
	Type DraveVoClass,
	string PropertyAccessorName,
	Type PropertyType,
	string SourceDataColumnName,
	string FeatureToEntitySeparator,
	bool FeatureNameComesFirst,
	DataMapperEntityType MapperEntity,
	IValueTransformer? ValueConverter = null) : ITsvToEntityMapperDefinitionOneToMany
{
	public DataMapperMode MappingMode { get; } = DataMapperMode.PerSingleEntity;

	public string GetEntitySpecificString(string headerTitle)
	{
		// With separator "_", source column "Value" and FeatureNameComesFirst false, header
		// "Alpha_Value" gives 6 here, leaving "Alpha". A title that fails ColumnNameValid can be
		// cut wrongly or make Substring throw.
		var spacerPlusSourceDataColumnName = FeatureToEntitySeparator.Length + SourceDataColumnName.Length;
		return !FeatureNameComesFirst
			? headerTitle.Substring(0, headerTitle.Length - spacerPlusSourceDataColumnName)
			: headerTitle.Substring(spacerPlusSourceDataColumnName);
	}
	public string GetEntitySpecificString(TsvColumnLocator locator) => GetEntitySpecificString(locator.HeaderTitle);
	public string GetEntitySpecificString(List<IItemWithStringKey> entityItems)
	{
		return entityItems.Single().Key;
	}

	public bool ColumnNameValid(string columnName)
	{
		// The extra character keeps the entity part left after cutting from being empty.
		Func<string, bool> columnNameAtLeastPlausibleLength
			= x => x.Length >= SourceDataColumnName.Length + FeatureToEntitySeparator.Length + 1;

		Predicate<string> columnNameCoincidesWithSourceDataColumnAndSeparatorAtTheEnds = FeatureNameComesFirst
			? x => x.StartsWith(SourceDataColumnName + FeatureToEntitySeparator, StringComparison.OrdinalIgnoreCase)
			: x => x.EndsWith(FeatureToEntitySeparator + SourceDataColumnName, StringComparison.OrdinalIgnoreCase);

		return columnNameAtLeastPlausibleLength(columnName) && columnNameCoincidesWithSourceDataColumnAndSeparatorAtTheEnds(columnName);
	}

	IDisplayableItemBase ITsvToEntityMapperDefinition.GetIterableEntity(TsvColumnLocator locator) => GetIterableEntity(locator);
	public GenericDisplayableItem GetIterableEntity(TsvColumnLocator locator) => new GenericDisplayableItem(GetEntitySpecificString(locator));
}
