/*
 * Loads persisted settings when constructed, falling back to a default Settings when none could be
 * read, and holds the processing state; the attribute has PropertyChanged weave change
 * notification into its properties.
 */
using log4net;
using DraveVo.UI.Wpf.SettingsPersistence;
using PropertyChanged;

namespace DraveVo.UI.Wpf;

[AddINotifyPropertyChangedInterface]
internal class MainWindowViewModel
{
    private readonly ILog            log = LogManager.GetLogger(typeof(MainWindowViewModel));
    private          ProcessingState processingState;

    public bool AdditionalProcessingEnabled { get; } = true;

    public MainWindowViewModel()
    {
        var (path, settingsLoaded) = Settings.TryLoadPersistedSettings();

        // Path is null only when both files failed; settings alone can be null when a file holds
        // just the JSON literal null.
        if (path == null || settingsLoaded == null)
        {
            log.Debug("Could not load any settings file, resetting all to default.");
            Settings = new Settings();
            return;
        }

        Settings = settingsLoaded;
        log.Debug("Loaded settings from " + path);
    }

    public ProcessingState ProcessingState
    {
        get => processingState;
        set
        {
            if (processingState == value)
                return;
            processingState = value;
        }
    }

    public Settings Settings { get; }
}
