using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using Privevex.Noah.ExternalComponents;

namespace Privevex.Noah.InternalComponents
{
    /// <summary>
    /// Multi-binding converter for status bar tooltips: values[0] is the language id, the parameter
    /// the text key, and any further values fill the text's placeholders (e.g. the module name).
    /// </summary>
    public class StatusBarTooltipMultiValueConverter : IMultiValueConverter
    {
        /// <summary>
        /// Cached once per type, so each conversion does not look up the assembly again.
        /// </summary>
        private static Assembly ExecutingAssembly = Assembly.GetExecutingAssembly();

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length == 0)
                return null;
            string text = InternalLocaleKeyToValueConverter.GetText(parameter as string, values[0] is int ? (int)values[0] : 0);
            return text == null || values.Length == 1 ? text : string.Format(text, values.Skip(1).ToArray());
        }

        /// <summary>
        /// Tooltips are display-only, so conversion back returns null instead of an array per
        /// target type.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
