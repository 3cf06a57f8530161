/*
 * Holds the options for a processing run: an imputation flag, which result levels to show, and
 * whether to add hyperlinks, QC and an analysis summary. It also keeps three color-scale bounds as
 * text, a PSM-only flag, and the chosen data source name and layout definition path. Each setter
 * compares against the stored value and returns early when they are equal, so PropertyChanged
 * fires once per real change and carries the property's name. All fields start at false or null,
 * and no property constrains any other.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DraveVo.UI.Wpf.SettingsPersistence
{
    class ProcessingParameterSettings : INotifyPropertyChanged
    {
        private bool _impute;
        private bool _showPeptideGroups;
        private bool _showPeptideIsoforms;
        /// <summary>
        /// This flag is independent of _psmsOnly below, and this class does nothing to keep the two
        /// consistent with each other.
        /// </summary>
        private bool _showPSMs;
        private bool _showIons;
        private bool _createHyperlinks;
        private bool _createQc;
        private bool _createAnalysisSummary;
        /// <summary>
        /// The color bounds are stored as raw text and never parsed, so any string is kept as
        /// given, whether empty, non-numeric or out of order such as min "5" with max "1".
        /// </summary>
        private string _minColorValueAsText;
        private string _midColorValueAsText;
        private string _maxColorValueAsText;
        private bool _psmsOnly;
        private string _selectedDataSourceName;
        private string _selectedLayoutDefinitionPath;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool Impute
        {
            get => _impute;
            set
            {
                // The equal-value check comes first, so assigning true when the flag is already
                // true raises no event.
                if (_impute == value) return;
                _impute = value;
                OnPropertyChanged();
            }
        }

        public bool ShowPeptideGroups
        {
            get => _showPeptideGroups;
            set
            {
                if (_showPeptideGroups == value) return;
                _showPeptideGroups = value;
                OnPropertyChanged();
            }
        }

        public bool ShowPeptideIsoforms
        {
            get => _showPeptideIsoforms;
            set
            {
                if (_showPeptideIsoforms == value) return;
                _showPeptideIsoforms = value;
                OnPropertyChanged();
            }
        }

        public bool ShowPSMs
        {
            get => _showPSMs;
            set
            {
                if (_showPSMs == value) return;
                _showPSMs = value;
                OnPropertyChanged();
            }
        }

        public bool ShowIons
        {
            get => _showIons;
            set
            {
                if (_showIons == value) return;
                _showIons = value;
                OnPropertyChanged();
            }
        }

        public bool CreateHyperlinks
        {
            get => _createHyperlinks;
            set
            {
                if (_createHyperlinks == value) return;
                _createHyperlinks = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The event names this property "CreateQC", taken from the property through
        /// CallerMemberName and not from the field.
        /// </summary>
        public bool CreateQC
        {
            get => _createQc;
            set
            {
                if (_createQc == value) return;
                _createQc = value;
                OnPropertyChanged();
            }
        }

        public bool CreateAnalysisSummary
        {
            get => _createAnalysisSummary;
            set
            {
                if (_createAnalysisSummary == value) return;
                _createAnalysisSummary = value;
                OnPropertyChanged();
            }
        }

        public string MinColorValueAsText
        {
            get => _minColorValueAsText;
            set
            {
                // The comparison is ordinal, so "1.5" and "1.50" count as different even though
                // they would parse to the same number, and both assignments raise the event.
                if (string.Equals(_minColorValueAsText, value, StringComparison.Ordinal)) return;
                _minColorValueAsText = value;
                OnPropertyChanged();
            }
        }

        public string MidColorValueAsText
        {
            get => _midColorValueAsText;
            set
            {
                if (string.Equals(_midColorValueAsText, value, StringComparison.Ordinal)) return;
                _midColorValueAsText = value;
                OnPropertyChanged();
            }
        }

        public string MaxColorValueAsText
        {
            get => _maxColorValueAsText;
            set
            {
                if (string.Equals(_maxColorValueAsText, value, StringComparison.Ordinal)) return;
                _maxColorValueAsText = value;
                OnPropertyChanged();
            }
        }

        public bool PsmsOnly
        {
            get => _psmsOnly;
            set
            {
                if (_psmsOnly == value) return;
                _psmsOnly = value;
                OnPropertyChanged();
            }
        }

        public string SelectedDataSourceName
        {
            get => _selectedDataSourceName;
            set
            {
                // The check is null-safe, so clearing an unset name (null to null) raises nothing,
                // but null to empty string does.
                if (string.Equals(_selectedDataSourceName, value, StringComparison.Ordinal)) return;
                _selectedDataSourceName = value;
                OnPropertyChanged();
            }
        }

        public string SelectedLayoutDefinitionPath
        {
            get => _selectedLayoutDefinitionPath;
            set
            {
                // The layout path is stored verbatim, and this setter checks neither whether the
                // file exists nor its format.
                if (string.Equals(_selectedLayoutDefinitionPath, value, StringComparison.Ordinal)) return;
                _selectedLayoutDefinitionPath = value;
                OnPropertyChanged();
            }
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Nothing is raised when no handler is attached, and attached handlers run
            // synchronously on the setter's thread before the setter returns.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
