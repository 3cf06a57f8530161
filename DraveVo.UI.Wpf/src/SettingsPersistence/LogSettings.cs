/*
 * Keeps two log switches, one for clearing and one for verbose output, both false until set, and
 * raises PropertyChanged only when a switch flips to a new value.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DraveVo.UI.Wpf.SettingsPersistence
{
    class LogSettings : INotifyPropertyChanged
    {
        private bool _clearLog;
        private bool _verboseMode;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool ClearLog
        {
            get => _clearLog;
            set
            {
                if (_clearLog == value) return;
                _clearLog = value;
                OnPropertyChanged();
            }
        }

        public bool VerboseMode
        {
            get => _verboseMode;
            set
            {
                if (_verboseMode == value) return;
                _verboseMode = value;
                OnPropertyChanged();
            }
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The event carries the setter's property name through CallerMemberName, and setting a
            // switch to its current value never reaches this call.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
