using System;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using Privevex.Noah.ExternalComponents;

namespace Privevex.Noah.InternalComponents
{
    /// <summary>
    /// Multi-binding converter for status bar tooltips; every values array, including an empty one,
    /// yields null.
    /// </summary>
    public class StatusBarTooltipMultiValueConverter : IMultiValueConverter
    {
        /// <summary>
        /// Cached once per type, so each conversion does not look up the assembly again.
        /// </summary>
        private static Assembly ExecutingAssembly = Assembly.GetExecutingAssembly();

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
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
