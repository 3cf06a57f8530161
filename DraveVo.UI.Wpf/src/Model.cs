namespace DraveVo.UI.Wpf;

#region Public Enums

/// <summary>
/// Enum to indicate the current processing state.
/// </summary>
public enum ProcessingState
{
    /// <summary>
    /// Idle is the enum's default value (0).
    /// </summary>
    Idle,
    Running,
    Cancelling
}

public static class FileExtensions
{
    /// <summary>
    /// Includes the leading dot.
    /// </summary>
    public const string ExcelMacroEnabledWorkbook = ".xlsm";
}
#endregion Public Enums
