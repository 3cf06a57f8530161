/*
 * Reads and writes the application settings as JSON. Loading tries the user's file under roaming
 * application data first, then the bundled Resources copy, and reports which path succeeded or
 * nulls when neither did. Saving always writes to the user file. Both directions share one set of
 * serializer options, so a file saved here reads back the same way.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using PropertyChanged;

namespace DraveVo.UI.Wpf.SettingsPersistence;

[AddINotifyPropertyChangedInterface]
#pragma warning disable CS0649
#pragma warning disable CS0169
internal class Settings
{
    /// <summary>
    /// Names match case-insensitively and trailing commas are tolerated on read; get-only members
    /// are skipped in both directions.
    /// </summary>
    private static          JsonSerializerOptions JsonOptions     = new JsonSerializerOptions
    {
        AllowTrailingCommas = true,
        IgnoreReadOnlyFields = true,
        IgnoreReadOnlyProperties = true,
        PropertyNameCaseInsensitive = true,
        WriteIndented = true,
    };
    public const string UserSettingsFilename = "settings.json";
    /// <summary>
    /// Relative, so it resolves against the process's current directory, not the executable's
    /// folder.
    /// </summary>
    public const string GlobalSettingsPath = "Resources/settings.json";
    public const string AppDataEnvVar = "%AppData%";

    public static string GetUserSettingsPath()
    {
        // Expands after joining, so "%AppData%\DraveVo\settings.json" becomes the DraveVo folder under
        // the user's roaming application data.
        return Environment.ExpandEnvironmentVariables(Path.Join(AppDataEnvVar, "DraveVo", UserSettingsFilename));
    }

    /// <summary>
    /// Keys missing from a file leave these initializers in place, so a partial file still yields
    /// complete sections.
    /// </summary>
    public LogSettings                    Logging              { get; set; } = new LogSettings();
    public ProcessingParameterSettings    Processing           { get; set; } = new ProcessingParameterSettings();
    public InputOutputSettings            IO                   { get; set; } = new InputOutputSettings();
    public AdditionalProcessingSettings   AdditionalProcessing { get; set; } = new AdditionalProcessingSettings();
    public string ErrorReportPostUri { get; set; } = "https://errorreports.example/proteomics/api/ErrorReport";

    /// <summary>
    /// Returns a null tuple if loading failed.
    /// </summary>
    internal static (string path, Settings settings) TryLoadPersistedSettings()
    {
        // Any exception from the user file, such as a missing file or malformed JSON, drops to the
        // bundled file.
        try
        {
            var settingsPath = GetUserSettingsPath();
            var userSettings = File.ReadAllText(settingsPath);
            var persistedSettings = JsonSerializer.Deserialize<Settings>(userSettings, JsonOptions);
            return (settingsPath, persistedSettings);
        }
        catch
        {
            try
            {
                var globalSettingsText = File.ReadAllText(GlobalSettingsPath);
                var globalSettings = JsonSerializer.Deserialize<Settings>(globalSettingsText, JsonOptions);
                return (GlobalSettingsPath, globalSettings);
            }
            catch
            {
                // Neither file could be read or parsed, so the caller falls back to defaults.
                return (null, null);
            }
        }
    }

    public static void SaveUserSettings(Settings vmSettings)
    {
        var settingsPath = GetUserSettingsPath();
        // The DraveVo folder may not exist on first save, and creating an existing one does nothing.
        // IO errors here reach the caller.
        Directory.CreateDirectory(Path.GetDirectoryName(settingsPath));
        string settingsText = JsonSerializer.Serialize(vmSettings, JsonOptions);
        File.WriteAllText(settingsPath, settingsText);
    }
}
