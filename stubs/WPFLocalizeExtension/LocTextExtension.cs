// Stand-in for WPFLocalizeExtension.Extensions.LocTextExtension of the WPFLocalizeExtension
// package (not served by any registry here): only the members CommonUtil calls. It looks the
// key up in the named dictionary (a .resources file embedded in the named assembly) for the
// forced culture, or the current UI culture when none is forced.
using System.Globalization;
using System.Linq;
using System.Resources;

namespace WPFLocalizeExtension.Extensions
{
    public class LocTextExtension
    {
        public LocTextExtension()
        {
        }

        public LocTextExtension(string key)
        {
            Key = key;
        }

        public string Key { get; set; }

        public string Assembly { get; set; }

        public string Dict { get; set; }

        public string ForceCulture { get; set; }

        /// <summary>
        /// False, and a null value, when the assembly has no such dictionary or the dictionary no
        /// such key.
        /// </summary>
        public bool ResolveLocalizedValue(out string resolvedValue)
        {
            resolvedValue = null;
            System.Reflection.Assembly assembly = System.Reflection.Assembly.Load(Assembly);
            string resourceName = assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("." + Dict + ".resources"));
            if (resourceName == null)
                return false;

            ResourceManager manager = new ResourceManager(resourceName.Substring(0, resourceName.Length - ".resources".Length), assembly);
            CultureInfo culture = string.IsNullOrEmpty(ForceCulture) ? CultureInfo.CurrentUICulture : new CultureInfo(ForceCulture);
            resolvedValue = manager.GetString(Key, culture);
            return resolvedValue != null;
        }
    }
}
