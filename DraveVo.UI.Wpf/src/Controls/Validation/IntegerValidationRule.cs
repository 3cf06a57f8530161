using System.Globalization;
using System.Windows.Controls;

namespace DraveVo.UI.Wpf.Controls.Validation;

/// <summary>
/// WPF validation rule for integer values.
/// </summary>
public class IntegerValidationRule : ValidationRule
{
    /// <summary>
    /// With both defaults the range is unbounded, so only the integer format is checked.
    /// </summary>
    public int Min { get; set; } = int.MinValue;
    public int Max { get; set; } = int.MaxValue;

    // Method to check if the input string can be converted to an integer
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        // Try to parse a string to integer
        if (!int.TryParse(value as string, out var rawValue))
        {
            // Returning a validation error if the value is an invalid integer number
            return new ValidationResult(false, "Invalid integer format");
        }

        // Check if the value is below the minimum value
        if (rawValue < Min)
        {
            // Min is checked first, so if Min exceeds Max every value fails.
            return new ValidationResult(false, $"Value is below the minimum value of {Min}.");
        }

        // Check if the value is above the maximum value
        if (rawValue > Max)
        {
            // Both bounds are inclusive: with Min 1 and Max 10, both 1 and 10 pass.
            return new ValidationResult(false, $"Value is above the maximum value of {Max}.");
        }

        // Returning a valid result if the value is a valid integer number and within the specified range
        return ValidationResult.ValidResult;
    }
}
