/*
 * Holds the input and output file names and an open-after-processing flag. PropertyChanged is
 * raised with the property's name whenever one of them actually changes, and the three values
 * start as null, null and false.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DraveVo.UI.Wpf.SettingsPersistence
{
    class InputOutputSettings : INotifyPropertyChanged
    {
        private string _inputFilename;
        private string _outputFilename;
        private bool _openAfterProcessing;

        public event PropertyChangedEventHandler PropertyChanged;

        public string InputFilename
        {
            get => _inputFilename;
            set
            {
                // The comparison is null-safe and ordinal, so assigning null over null raises
                // nothing, while going from null to empty string or changing only letter case
                // raises the event.
                if (string.Equals(_inputFilename, value, StringComparison.Ordinal)) return;
                _inputFilename = value;
                OnPropertyChanged();
            }
        }

        public string OutputFilename
        {
            get => _outputFilename;
            set
            {
                if (string.Equals(_outputFilename, value, StringComparison.Ordinal)) return;
                _outputFilename = value;
                OnPropertyChanged();
            }
        }

        public bool OpenAfterProcessing
        {
            get => _openAfterProcessing;
            set
            {
                if (_openAfterProcessing == value) return;
                _openAfterProcessing = value;
                OnPropertyChanged();
            }
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers the null-conditional call does nothing, and CallerMemberName
            // fills in the calling property's name, so renaming a property changes the name
            // listeners receive.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
