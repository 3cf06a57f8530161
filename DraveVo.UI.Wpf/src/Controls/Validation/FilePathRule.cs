using System;
using System.Globalization;
using System.IO;
using System.Windows.Controls;

namespace DraveVo.UI.Wpf.Controls.Validation;

/// <summary>
/// Validation rule to check if the inserted path is a valid file
/// </summary>
public class FilePathRule : ValidationRule
{
    /// <summary>
    /// When false (the default), a rooted, well-formed path passes even if no file exists there.
    /// </summary>
    public bool CheckExists { get; set; }

    // Method to check if the input string is a path
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        // Checking if the value is an absolute path
        if (value is not string stringValue || !Path.IsPathRooted(stringValue))
        {
            // Returning a validation error if the value is not an absolute path
            return new ValidationResult(false, "No absolute path given.");
        }

        // Try to create a FileInfo object to check if the path is valid
        try
        {
            // The instance is discarded; only the constructor's exception for a malformed path
            // matters here.
            var fileInfo = new FileInfo(stringValue);
        }
        catch (Exception ex)
        {
            // Returning a validation error if the value is an invalid path
            return new ValidationResult(false, ex.Message);
        }

        // Check if the path exists
        if (CheckExists && !File.Exists(stringValue))
        {
            // File.Exists is also false for a directory or an unreadable path.
            return new ValidationResult(false, "File does not exist.");
        }

        // Returning a valid result if the value is a valid path
        return ValidationResult.ValidResult;
    }
}
