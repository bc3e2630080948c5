using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using NoahDataObjects;

namespace Privevex.Noah.NoahServerRESTApi.Infrastructure.AppPermissions
{
    /// <summary>
    /// The mobile apps on the server, the permissions their packages ask for and the states their
    /// users gave them, kept in MobileApps.json beside the server settings.
    /// </summary>
    internal class MobileAppsStore
    {
        public const string FileName = "MobileApps.json";

        private static readonly object sync = new object();

        public List<NoahDataObjects.MobileApp> Apps { get; set; } = new List<NoahDataObjects.MobileApp>();

        public List<MobileAppPermission> Permissions { get; set; } = new List<MobileAppPermission>();

        public List<AppPermission> UserPermissions { get; set; } = new List<AppPermission>();

        private static string FilePath
        {
            get { return Path.Combine(CoreUtil.ServerSettings.Instance.SettingsPath, FileName); }
        }

        /// <summary>
        /// Reads the stored apps (none while the file is missing).
        /// </summary>
        public static T Read<T>(Func<MobileAppsStore, T> read)
        {
            lock (sync)
                return read(Load());
        }

        /// <summary>
        /// Changes the stored apps and writes them back.
        /// </summary>
        public static void Change(Action<MobileAppsStore> change)
        {
            lock (sync)
            {
                MobileAppsStore store = Load();
                change(store);
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(store, Formatting.Indented));
            }
        }

        private static MobileAppsStore Load()
        {
            return File.Exists(FilePath) ? JsonConvert.DeserializeObject<MobileAppsStore>(File.ReadAllText(FilePath)) : new MobileAppsStore();
        }
    }
}
