/*
 * Holds the normalization and imputation strategy choices, an intensity threshold, a limma flag
 * and a server address, and raises PropertyChanged when one of them changes so bound views can
 * refresh. Every setter compares with the stored value first and returns early when they are
 * equal, so listeners only hear about real changes. Field initializers set the defaults without
 * raising any event.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using DraveVo.Core.Processing.Imputation;
using DraveVo.Core.Processing.Normalization;

namespace DraveVo.UI.Wpf.SettingsPersistence
{
    class AdditionalProcessingSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Both strategy fields start null until a value is assigned, and the getters return that
        /// null as it is.
        /// </summary>
        private NormalizationStrategyContainer _selectedNormalizationStrategyContainer;
        private ImputationStrategyContainer _selectedImputationStrategyContainer;
        /// <summary>
        /// The threshold defaults to 1 and is never range-checked, so zero or negative values are
        /// stored as given.
        /// </summary>
        private double _rawIntensityThreshold = 1d;
        private bool _doLimma = true;
        private string _serverUri = "https://analysis-server.example/proteomics/api/ProcessSpectronautInput";

        public event PropertyChangedEventHandler PropertyChanged;

        public NormalizationStrategyContainer SelectedNormalizationStrategyContainer
        {
            get => _selectedNormalizationStrategyContainer;
            set
            {
                // object.Equals handles null on either side and uses the container's own Equals
                // override if it has one, otherwise reference identity.
                if (Equals(_selectedNormalizationStrategyContainer, value)) return;
                _selectedNormalizationStrategyContainer = value;
                OnPropertyChanged();
            }
        }


        public ImputationStrategyContainer SelectedImputationStrategyContainer
        {
            get => _selectedImputationStrategyContainer;
            set
            {
                if (Equals(_selectedImputationStrategyContainer, value)) return;
                _selectedImputationStrategyContainer = value;
                OnPropertyChanged();
            }
        }

        public double RawIntensityThreshold
        {
            get => _rawIntensityThreshold;
            set
            {
                // This is a plain double comparison, and NaN never equals itself, so assigning NaN
                // raises PropertyChanged every time.
                if (_rawIntensityThreshold == value) return;
                _rawIntensityThreshold = value;
                OnPropertyChanged();
            }
        }

        public bool DoLimma
        {
            get => _doLimma;
            set
            {
                if (_doLimma == value) return;
                _doLimma = value;
                OnPropertyChanged();
            }
        }

        public string ServerUri
        {
            get => _serverUri;
            set
            {
                // The check is ordinal and case-sensitive, so a change in letter case alone counts
                // as a change, and null and empty string are treated as different.
                if (string.Equals(_serverUri, value, StringComparison.Ordinal)) return;
                _serverUri = value;
                OnPropertyChanged();
            }
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
