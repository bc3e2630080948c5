/*
 * Reads the UserSettings section of the settings file under the common application data folder on
 * first use, and keeps it for later reads.
 */
using System;
using System.Collections.Specialized;
using System.IO;

namespace SettingsCollection
{
    /// <summary>
    /// The "UserSettings" section of the Noah settings file, read once.
    /// </summary>
    public static class UserSettings
    {
        public static string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Noah.5", "ClientData", "Config", "NoahSettings.config");

        private static NameValueCollection section = null;

        public static NameValueCollection Section
        {
            get
            {
                // A missing file or section leaves null, so the next access reads the file again;
                // once a section is cached, a changed FilePath is no longer read.
                if (section == null)
                    section = CoreSettingsAPI.GetNameValueCollectionSection("UserSettings", FilePath);
                return section;
            }
        }
    }
}
