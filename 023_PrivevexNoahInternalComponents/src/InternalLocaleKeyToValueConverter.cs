using System;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace Privevex.Noah.InternalComponents
{
    /// <summary>
    /// IValueConverter for localized text; the instance is stateless, so one shared resource can
    /// serve every binding.
    /// </summary>
    public class InternalLocaleKeyToValueConverter : IValueConverter
    {
        /// <summary>
        /// Cached once per type, so each conversion does not look up the assembly again.
        /// </summary>
        private static Assembly ExecutingAssembly = Assembly.GetExecutingAssembly();

        /// <summary>
        /// Returns null for every key, so a bound text shows nothing.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        /// <summary>
        /// Conversion is one-way; null is handed back for every value.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
