/*
 * Maps one named source column to one property of a given type, and gives the same result for
 * every entity: each entity-specific lookup returns null.
 */
using System;
using System.Collections.Generic;

namespace DraveVo.In.MsReport
{
    internal record GlobalTsvToEntityMapperDefinition(
            Type DraveVoClass,
            string PropertyAccessorName,
            Type PropertyType,
            string SourceDataColumnName,
            Transformers.IValueTransformer? ValueConverter = null
            ) : ITsvToEntityMapperDefinitionOneToOne
    { 
        public DataMapperMode MappingMode => DataMapperMode.Global;

        public string? GetEntitySpecificString(TsvColumnLocator locator)
        {
            return null;
        }

        public string? GetEntitySpecificString(List<Core.Model.IItemWithStringKey> entityItems)
        {
            return null;
        }

        public bool ColumnNameValid(string columnName)
        {
            // Ordinal case-insensitive comparison, so a column "Revenue" matches
            // SourceDataColumnName "REVENUE"; a null columnName throws NullReferenceException.
            return columnName.Equals(SourceDataColumnName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A global mapping yields no entity to iterate over.
        /// </summary>
        public Core.Model.IDisplayableItemBase? GetIterableEntity(TsvColumnLocator locator)
        {
            return null;
        }
    }
}
