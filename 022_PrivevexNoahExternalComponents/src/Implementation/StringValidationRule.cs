using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;

namespace Privevex.Noah.ExternalComponents.Implementation
{
    /// <summary>
    /// Represents an abstract validation rule that operates on a string value.
    /// </summary>
    public abstract class StringValidationRule : ValidationRule
    {
        /// <summary>
        /// When overridden in a derived class, performs validation checks on a value.
        /// </summary>
        /// <param name="value">The value from the binding target to check.</param>
        /// <param name="culture">The culture to use in this rule.</param>
        /// <returns>A <see cref="ValidationResult"/> object.</returns>
        protected abstract ValidationResult IsValid(string value, CultureInfo culture);

        /// <summary>
        /// When overridden in a derived class, performs validation checks on a value.
        /// </summary>
        /// <param name="value">The value from the binding target to check.</param>
        /// <param name="cultureInfo">The culture to use in this rule.</param>
        /// <returns>A <see cref="ValidationResult"/> object.</returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // The null-conditional skips both ToString and Trim, so null stays null. Trimming
            // means derived rules see "  80 " as "80" and whitespace-only input as an empty
            // string.
            string s = value?.ToString().Trim();

            return IsValid(s, cultureInfo);
        }
    }

    /// <summary>
    /// Represents a validation rule used to check that a string value is not empty.
    /// </summary>
    public class StringNotEmptyValidationRule : StringValidationRule
    {
        /// <summary>
        /// When overridden in a derived class, performs validation checks on a value.
        /// </summary>
        /// <param name="value">The value from the binding target to check. It is expected
        /// that the value is already 'trimmed,' so if for some reason the value is not trimmed,
        /// this method would return validation failure if there are only whitespaces in the value.</param>
        /// <param name="culture">The culture to use in this rule.</param>
        /// <returns>A <see cref="ValidationResult"/> object.</returns>
        /// <remarks>This class is intended to be used as a base class for all validation rules
        /// which ensure a string contains a value.</remarks>
        protected override ValidationResult IsValid(string value, CultureInfo culture)
        {
            // Null and empty both fail; because the base class trims first, "   " fails too.
            bool b = string.IsNullOrEmpty(value);
            // A failed result carries an empty error message.
            return new ValidationResult(!b, string.Empty);
        }
    }
}
