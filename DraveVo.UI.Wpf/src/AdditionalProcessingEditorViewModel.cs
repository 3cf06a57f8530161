/*
 * Offers fixed lists of normalization and imputation choices for the additional-processing editor,
 * each entry a named container, and keeps one selected entry of each kind in Settings. The
 * constructor fills both lists and preselects their first entries. InitSettings takes a settings
 * object from elsewhere, matches each stored selection to a list entry by Name, falls back to the
 * first entry when nothing matches, and then adopts that object as Settings.
 */
using DraveVo.Core.Processing.Imputation;
using DraveVo.Core.Processing.Normalization;
using DraveVo.UI.Wpf.SettingsPersistence;
using System.Collections.Generic;
using System.Linq;

namespace DraveVo.UI.Wpf
{
    internal class AdditionalProcessingEditorViewModel
    {
        public AdditionalProcessingSettings Settings { get; set; } = new AdditionalProcessingSettings();

        /// <summary>
        /// The lists must be filled before the selections are made, because each selection is read
        /// from its list.
        /// </summary>
        public AdditionalProcessingEditorViewModel()
        {
            AvailableNormalizationStrategies = GetHardcodedNormalizationStrategies();
            AvailableImputationStrategies = GetHardcodedImputationStrategies();

            Settings.SelectedNormalizationStrategyContainer = AvailableNormalizationStrategies.FirstOrDefault();
            Settings.SelectedImputationStrategyContainer = AvailableImputationStrategies.FirstOrDefault();
        }

        private List<NormalizationStrategyContainer> GetHardcodedNormalizationStrategies()
        {
            return new List<NormalizationStrategyContainer>
            {
                new() { Name="None (Keep original)"},
                new() { Name="Median Protein Signal (not yet implemented)"},
            };
        }

        private List<ImputationStrategyContainer> GetHardcodedImputationStrategies()
        {
            // The first entry has a null Strategy, so it is the fallback choice and passes no
            // imputation object on.
            return new List<ImputationStrategyContainer>
            {
                new() {Name="no imputation", Strategy = null},
                new() {Name="raw signal threshold", Strategy = new ImputeFromMinSignalThreshold(1) },
                new() {Name="5 percentile (not yet implemented)", Strategy = new ImputeFromPercentileOfSingleSample(5) },
            };
        }

        public List<NormalizationStrategyContainer> AvailableNormalizationStrategies { get; }
        public List<ImputationStrategyContainer> AvailableImputationStrategies { get; }

        public void InitSettings(AdditionalProcessingSettings settings)
        {
            // Matching is by Name only. A null stored selection gives a null name, which matches
            // no entry here. SingleOrDefault throws if two entries share a name.
            var storedImputation = AvailableImputationStrategies.SingleOrDefault(x => x.Name == settings.SelectedImputationStrategyContainer?.Name);
            var storedNormalization = AvailableNormalizationStrategies.SingleOrDefault(x => x.Name == settings.SelectedNormalizationStrategyContainer?.Name);

            settings.SelectedImputationStrategyContainer = storedImputation ?? AvailableImputationStrategies.First();
            settings.SelectedNormalizationStrategyContainer = storedNormalization ?? AvailableNormalizationStrategies.First();

            // Settings is replaced only after both of its selections point at instances from the
            // lists.
            Settings = settings;
        }
    }
}
