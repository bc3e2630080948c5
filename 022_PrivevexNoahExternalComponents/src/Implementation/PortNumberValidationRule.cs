using System.Globalization;
using System.Linq;
using System.Windows.Controls;

namespace Privevex.Noah.ExternalComponents.Implementation
{
    /// <summary>
    /// Represents a custom validation rule to be applied to a bound input field in WPF.
    /// </summary>
    public class PortNumberValidationRule : ValidationRule
    {
        /// <summary>
        /// When overridden in a derived class, performs validation checks on a value.
        /// </summary>
        /// <param name="value">The value from the binding target to check.</param>
        /// <param name="cultureInfo">The culture to use in this rule.</param>
        /// <returns>A <see cref="ValidationResult"/> object.</returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            ushort portNumber;

            // A null value gives null here, which TryParse rejects; any other non-string value
            // makes the cast throw. Text that is not an integer in 0..65535 (e.g. "70000") fails
            // at this point.
            if (!ushort.TryParse((string)value, out portNumber))
            {
                return new ValidationResult(false, "Must be a valid port number between 0 and 65535, inclusive");
            }

            // Parsing accepts 0, so port 0 only fails here, with the shorter message.
            return new ValidationResult(IsValid(portNumber), "Invalid port number");
        }

        // http://en.wikipedia.org/wiki/Port_(computer_networking)
        private bool IsValid(ushort value)
        {
            // Port 0 is reserved and cannot be used.
            return value != 0;
        }
    }
}
