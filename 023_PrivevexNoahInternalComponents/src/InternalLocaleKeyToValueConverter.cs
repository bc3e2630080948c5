using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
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
        /// The text of the key given as parameter, in the language of the bound value (a language
        /// id; 0 for the current UI language). Null when no resource table of this assembly has it.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return GetText(parameter as string, value is int ? (int)value : 0);
        }

        /// <summary>
        /// The text of the key in the current UI language.
        /// </summary>
        public string GetText(string key)
        {
            return GetText(key, 0);
        }

        internal static string GetText(string key, int languageID)
        {
            if (string.IsNullOrEmpty(key))
                return null;
            CultureInfo language = languageID > 0 ? new CultureInfo(languageID) : CultureInfo.CurrentUICulture;
            foreach (string name in ExecutingAssembly.GetManifestResourceNames())
            {
                // The .g.resources table holds the compiled views and images, not texts.
                if (!name.EndsWith(".resources") || name.EndsWith(".g.resources"))
                    continue;
                string text = new ResourceManager(name.Substring(0, name.Length - ".resources".Length), ExecutingAssembly).GetString(key, language);
                if (text != null)
                    return text;
            }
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
