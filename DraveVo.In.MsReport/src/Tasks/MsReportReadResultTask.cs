/*
 * Imports an MsReport protein table into the shared data provider. Process picks the data source,
 * loads the experiment design with its samples and sample groups, then reads the protein TSV. The
 * column mapper parses the header, and the containers it names are merged into the provider. One
 * accessor is then registered per matching mapping definition, and each data row becomes one
 * entity filled by those mapper instances. The design must be loaded before rows are read, since
 * per-sample and per-group columns are resolved against the Samples and SampleGroups arrays.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using log4net.Core;
using DraveVo.Core.Configuration;
using DraveVo.Core.Constants;
using DraveVo.Core.Model;
using DraveVo.Core.Model.Proteomics;
using DraveVo.Core.Tasks;
using DraveVo.Data;
using DraveVo.Data.Accessors;
using DraveVo.Data.Containers;
using DraveVo.Data.Entities;
using DraveVo.Data.Providers;
using DraveVo.Data.Readers.Tsv;
using DraveVo.In.MsReport.Constants;
using DraveVo.Utils.Helpers;

namespace DraveVo.In.MsReport.Tasks
{
    public class MsReportReadResultTask : DraveVoTask
    {
        public MsReportDataSource DataSource
        {
            get;
            set;
        }

        public IDisplayableSampleItem[] Samples
        {
            get;
            set;
        }

        public IDisplayableSampleGroupItem[] SampleGroups
        {
            get;
            set;
        }

        /// <summary>
        /// Built once per task from the mapping file. ProcessType calls ParseColumns on it before
        /// reading its IteratedContainers, EntryToLocatorMapping and LocatorToEntityMapping, so
        /// those reflect the header of the file being read.
        /// </summary>
        private readonly FeatureToTsvColumnMapper tsvImportFieldMapper;
        private readonly List<(DataMapperEntityType mapping, IDisplayableItemBase entry)> notFoundItems = new List<(DataMapperEntityType, IDisplayableItemBase)>();

        public MsReportReadResultTask()
        {
            tsvImportFieldMapper = FeatureToTsvColumnMapper.FromMappingFile(Global.TsvColumnMappingFileLocation);
        }

        protected override async Task Process()
        {
            Log.Debug("Msreport importer is processing");

            var configuration = DataProvider.GetData<ProcessingConfiguration>();
            // A data source set on the processing configuration wins over one registered directly
            // with the provider. If neither exists, the task logs an error and stops with an
            // ArgumentException.
            var configDataSource = configuration?.PrimaryDataSource as MsReportDataSource;
            var dataProviderDataSource = DataProvider.GetData<MsReportDataSource>();
            var dataSource = configDataSource ?? dataProviderDataSource;

            if (dataSource == null)
            {
                Log.Error("Error parsing the data source object");
                throw new ArgumentException();
            }

            DataSource = dataSource;

            var proteomicsResultFile = configuration.ProteomicsResultFileName;

            // Loading the design fills Samples and SampleGroups, which row parsing later iterates
            // for per-entity columns, so this call must come before ProcessType.
            LoadDesignFromFile(proteomicsResultFile);

            var proteinTsv = DataSource.GetProteinFileName(proteomicsResultFile);

            // Only the protein table is read here, and each protein gets a 1-based row index.
            ProcessType<Protein>(proteinTsv, true);
        }

        private void LoadDesignFromFile(string fileToRead)
        {
            ExperimentDesign = DataSource.GetDesign(fileToRead);

            var (samples, sampleGroups) = DataSource.GetSamplesAndGroups(fileToRead);

            // The arrays stay on the task for row parsing. The same items are also appended to the
            // provider's sample and sample group containers, which are created when absent.
            Samples = samples.ToArray();
            SampleGroups = sampleGroups.ToArray();

            DataProvider.GetExistingContainerOrCreateAndAddNew<IDisplayableSampleItem>(ProteomicsEntityTypes.Sample.Name).Items.AddRange(samples);
            DataProvider.GetExistingContainerOrCreateAndAddNew<IDisplayableSampleGroupItem>(ProteomicsEntityTypes.SampleGroup.Name).Items.AddRange(sampleGroups);
        }

        public List<MsReportDesignDefinition> ExperimentDesign
        {
            get;
            set;
        }

        private void ProcessType<T>(string proteinTsvPath, bool requestAddIndex) where T : DynamicEntity, new()
        {
            // The first line of the file becomes the header, and the rest are the data rows.
            var (proteinTsvHeader, proteinTsvData) = ReadAndPreparseTsvFile(proteinTsvPath);

            // Parsing the header decides which columns feed which definitions; everything read
            // from the mapper below depends on this call.
            tsvImportFieldMapper.ParseColumns(proteinTsvHeader);

            foreach (var keyValues in tsvImportFieldMapper.IteratedContainers)
            {
                var containerKey = keyValues.Key;
                var containerItems = keyValues.Value;

                // Containers named by the mapper are created empty when the provider lacks them,
                // so the cast and AddRange below have a target.
                if (!DataProvider.Contains(containerKey))
                {
                    var emptyContainer = new DataContainer<IDisplayableItemBase>(containerKey);
                    DataProvider.AddContainer(emptyContainer);
                }

                (DataProvider[containerKey] as DataContainer<IDisplayableItemBase>).Items.AddRange(containerItems);
            }

            // Accessors are registered on the new container before rows are parsed, because the
            // index mapper looks its accessor up in this container's accessor list.
            var (dataContainer, mappers) = GenerateDataContainerWithValidAccessors<T>(requestAddIndex);
            var proteins = GenerateObjects<T>(proteinTsvData, mappers, dataContainer.Accessors.ToList(), requestAddIndex);

            dataContainer.Items.AddRange(proteins);

            // The filled container is handed to the provider only after every row has been
            // converted.
            DataProvider.AddContainer(dataContainer);
        }

        private (List<string> header, List<string> data) ReadAndPreparseTsvFile(string proteinTsvPath)
        {
            var readLinesFromFile = File.ReadAllLines(proteinTsvPath);

            // StringSplitOptions.None keeps empty header cells, so header positions line up with
            // field positions in each data row. A file with no lines fails when reading element 0.
            var tsvHeader = readLinesFromFile[0].Split(new[] { "\t" }, StringSplitOptions.None).ToList();
            var tsvData = readLinesFromFile.Skip(1).ToList();
            return (tsvHeader, tsvData);
        }

        private (DataContainer<TContainerObjectType>, List<TsvDataMapperInstance>) GenerateDataContainerWithValidAccessors<TContainerObjectType>(bool requestAddIndex)
        {
            var dataContainer = new DataContainer<TContainerObjectType>();

            var availableMapperInstances = new List<TsvDataMapperInstance>();

            var definitionToLocatorMapping = tsvImportFieldMapper.EntryToLocatorMapping;

            foreach (var mappedEntry in definitionToLocatorMapping)
            {
                var tsvToEntityMapperDefinition = mappedEntry.Key;
                var usedLocators = mappedEntry.Value;

                // Only definitions targeting the requested entity class get an accessor;
                // definitions for other classes are skipped.
                if (tsvToEntityMapperDefinition.DraveVoClass != typeof(TContainerObjectType))
                {
                    continue;
                }

                if (!definitionToLocatorMapping.ContainsKey(tsvToEntityMapperDefinition))
                {
                    continue;
                }

                var accessor = AutoCreateAppropriateAccessor<TContainerObjectType>(tsvToEntityMapperDefinition, dataContainer);

                // Each mapper instance pairs the new accessor with its definition, the columns
                // found for that definition, and the mapper's shared locator-to-entity lookup.
                availableMapperInstances.Add(new TsvDataMapperInstance(accessor, tsvToEntityMapperDefinition, usedLocators, tsvImportFieldMapper.LocatorToEntityMapping));
            }

            // generate data index column
            if (requestAddIndex)
            {
                // The index accessor is added only if no mapped definition already registered one
                // with the same name, compared without regard to case.
                var hasIndexField = dataContainer.Accessors.Any(x => x.Name.Equals(StandardNames.Accessor_Index, StringComparison.OrdinalIgnoreCase));
                if (!hasIndexField)
                {
                    dataContainer.AutoCreateAndRegisterAccessor(StandardNames.Accessor_Index, typeof(int));
                }
            }

            return (dataContainer, availableMapperInstances);
        }

        private DataAccessor AutoCreateAppropriateAccessor<TContainerObjectType>(ITsvToEntityMapperDefinition tsvToEntityMapperDefinition, DataContainer<TContainerObjectType> dataContainer)
        {
            Type targetType;

            // One-to-one definitions store a single value of their declared type. One-to-many
            // definitions store a dictionary keyed by entity or user-given key, so their accessor
            // type is Dictionary<string, object>. Any other definition kind throws
            // NotSupportedException.
            if (tsvToEntityMapperDefinition is ITsvToEntityMapperDefinitionOneToOne)
            {
                targetType = tsvToEntityMapperDefinition.PropertyType;
            }
            else
                if (tsvToEntityMapperDefinition is ITsvToEntityMapperDefinitionOneToMany)
                {
                    targetType = typeof(Dictionary<string, object>);
                }
                else
                {
                    throw new NotSupportedException();
                }

            return dataContainer.AutoCreateAndRegisterAccessor(tsvToEntityMapperDefinition.PropertyAccessorName, targetType);
        }

        private List<T> GenerateObjects<T>(IEnumerable<string> tsvData, List<TsvDataMapperInstance> mappers, List<DataAccessor> availAccessors,
            bool requestAddIndex = true)
            where T : DynamicEntity, new()
        {
            var items = new List<T>();

            // Fetched once for all rows. It throws ArgumentException when indexing is requested
            // but no index accessor exists.
            var indexingMapper = GetIndexMapperInstance<T>(mappers, availAccessors, requestAddIndex);
            var currentIndex = 0;

            foreach (var tsvRecord in tsvData)
            {
                // Fields are split on tabs just like the header, so a field's position matches the
                // ColumnIndex of the header-derived locators.
                var tsvRecordFields = tsvRecord.Split('\t');
                var createdItem = GenerateProteomicsEntityFromTsvLine<T>(tsvRecordFields, mappers);

                if (requestAddIndex)
                {
                    // The counter is incremented before assignment, so the first data row gets
                    // index 1; three rows get 1, 2 and 3.
                    currentIndex++;
                    indexingMapper.TransformAndAssignToInstance(currentIndex, createdItem);
                }

                items.Add(createdItem);
            }

            return items;
        }

        private static TsvDataMapperInstance GetIndexMapperInstance<T>(List<TsvDataMapperInstance> mappers, List<DataAccessor> availAccessors, bool requestAddIndex) where T : new()
        {
            var hasUidMapping = mappers.Any(x => string.Equals(x.Accessor.Name, StandardNames.Accessor_Index, StringComparison.OrdinalIgnoreCase));
            var usedMapping = mappers;
            if (requestAddIndex & hasUidMapping)
            {
                usedMapping = new List<TsvDataMapperInstance>(mappers);
                usedMapping.Where(x => string.Equals(x.Accessor.Name, StandardNames.Accessor_Index, StringComparison.OrdinalIgnoreCase)).ToList()
                    .ForEach(x => usedMapping.Remove(x));
            }

            // SingleOrDefault throws if more than one accessor matches the index name.
            var uidAccessor = availAccessors.SingleOrDefault(x => x.Name.Equals(StandardNames.Accessor_Index, StringComparison.OrdinalIgnoreCase));

            if (requestAddIndex && uidAccessor == null)
            {
                throw new ArgumentException();
            }

            // Only the accessor is set on the returned instance, which is used solely to write the
            // row index.
            return new TsvDataMapperInstance(uidAccessor, null, null, null);
        }

        private T GenerateProteomicsEntityFromTsvLine<T>(string[] tsvRecordFields, List<TsvDataMapperInstance> mappers)
        where T : DynamicEntity, new()
        {
            var createdProteomicsData = new T();

            foreach (var mapper in mappers)
            {
                var fieldType = mapper.TsvDefinedType;

                object value = null;

                switch (mapper.MapperMode)
                {
                    case DataMapperMode.Global:
                        {
                            // SingleOrDefault gives null when no column was found, which
                            // GetValueFromTsvRecord turns into a null value; it throws if several
                            // columns matched.
                            var tsvColumnLocator = mapper.TsvColumnLocators.SingleOrDefault(); // there is only one
                            value = GetValueFromTsvRecord(tsvRecordFields, tsvColumnLocator, fieldType);
                            mapper.TransformAndAssignToInstance(value, createdProteomicsData);
                        }
                        break;
                    case DataMapperMode.PerSingleEntity:
                    case DataMapperMode.PerOrderedSetOfEntities:
                        {
                            // A fresh dictionary is built per mapper and row, and is then stored
                            // whole through the dictionary-typed accessor.
                            var filledInData = new Dictionary<string, object>();

                            // iteration over dictionary items - samples, sample groups 
                            // or groups of samples... however the user decides
                            if (mapper.Definition is OnePerSourceObjectTsvToEntityMapperDefinition onePerSourceObjectMapper)
                            {
                                // Entities come from the design loaded earlier. An entity type
                                // other than Sample or SampleGroup yields an empty dictionary.
                                var definedMapType = onePerSourceObjectMapper.MapperEntity;
                                IDisplayableItemBase[] displayableItems;
                                switch (definedMapType)
                                {
                                    case DataMapperEntityType.Sample: displayableItems = Samples; break;
                                    case DataMapperEntityType.SampleGroup: displayableItems = SampleGroups; break;
                                    default: displayableItems = Array.Empty<IDisplayableItemBase>(); break;
                                }

                                foreach (var significantEntry in displayableItems)
                                {
                                    // Each entity gets an entry keyed by its Key, even if its
                                    // column value is null. Dictionary.Add throws if two entities
                                    // share a Key.
                                    var columnLocator = mapper.GetMatchingLocator(significantEntry);
                                    value = GetValueFromTsvRecord(tsvRecordFields, columnLocator, fieldType);
                                    filledInData.Add(significantEntry.Key, value);
                                }
                            }
                            else if (mapper.Definition is OnePerSetOfSourceObjectsTsvToEntityMapperDefinition onePerSetOfSourceObjectMapperInstance)
                            {
                                // explicit input in the locator terms
                                foreach (var columnLocator in mapper.TsvColumnLocators)
                                {
                                    // get key - name of sample group, sample or file
                                    // following information comes from custom user input
                                    var entryKey = mapper.GetKeyForLocator(columnLocator);
                                    // Keys here come from the locators rather than from the loaded
                                    // design. A repeated key makes Add throw.
                                    value = GetValueFromTsvRecord(tsvRecordFields, columnLocator, fieldType);
                                    filledInData.Add(entryKey, value);
                                }
                            }
                            else
                            {
                                // Per-entity modes accept only the two definition classes handled
                                // above.
                                throw new NotSupportedException();
                            }

                            mapper.TransformAndAssignToInstance(filledInData, createdProteomicsData);
                        }
                        break;
                    default:
                        throw new NotSupportedException();
                }
            }

            return createdProteomicsData;
        }

        #region helpers

        private object GetValueFromTsvRecord(string[] tsvRecordFields, TsvColumnLocator locator, Type fieldType)
        {
            // A missing locator yields null rather than an error, so an absent column leaves the
            // property unset.
            if (locator == null)
            {
                return null;
            }

            // A row with fewer fields than the locator's ColumnIndex throws
            // IndexOutOfRangeException.
            var stringValue = tsvRecordFields[locator.ColumnIndex];
            var readyToParse = TsvStringPreparse(stringValue, fieldType);
            return ObjectHelper.ParseStringAsTypeOrDefault(readyToParse, fieldType);
        }

        private string TsvStringPreparse(string sourceValue, Type type)
        {
            // MsReport string values for doubles are NOT written in invariant culture (comma instead of dot)
            if ((type == typeof(double)) || (type == typeof(float)))
            {
                // Empty or whitespace floating-point fields become "0" instead of reaching the
                // parser.
                if (string.IsNullOrWhiteSpace(sourceValue))
                {
                    return "0";
                }

                var nfi = System.Globalization.CultureInfo.InvariantCulture.NumberFormat;
                var requestedFormat = nfi.NumberDecimalSeparator;

                // Both dots and commas are replaced with the invariant decimal separator, so
                // "3,25" and "3.25" both become "3.25". Non-floating types pass through unchanged.
                return sourceValue.Replace(".", requestedFormat).Replace(",", requestedFormat);
            }

            return sourceValue;
        }

        #endregion
    }
}
