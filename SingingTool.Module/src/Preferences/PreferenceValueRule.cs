using System.Globalization;
using System.Windows.Controls;
using SingingTool.Controller;

namespace SingingTool.Module.Preferences
{
    /// <summary>
    /// Refuses a typed value that the setting cannot take; the binding then leaves the saved
    /// setting as it was and marks the box.
    /// </summary>
    public class PreferenceValueRule : ValidationRule
    {
        /// <summary>
        /// The AppConfig property that the box is bound to.
        /// </summary>
        public string Setting { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            return PreferenceController.Instance.CanTakeSetting(Setting, value as string)
                ? ValidationResult.ValidResult
                : new ValidationResult(false, "超出允许的范围");
        }
    }
}
