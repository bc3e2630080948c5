using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace Privevex.Utility
{
    /// <summary>
    /// Named settings kept in one file. Each value keeps its type (Int32, UInt16, UInt32, Int64,
    /// Boolean, String ...) across a save and a load, so a reader may unbox it as it was written.
    /// Keys are matched without regard to case, as registry value names are. Load, Save, Read,
    /// Write and Delete work on the collection in memory; the *Registry members and
    /// ReloadSettings work on the file the collection was last loaded from and write it at once.
    /// </summary>
    public class SettingsCollection
    {
        #region server settings file and keys
        public const string SERVER_9_100_SETTINGS_FILENAME = "Server_9_100_Settings.config";
        public const string SERVER_REMOTING_DEFAULT_SETTINGS_FILENAME = "Server_8085_Remoting.config";
        public const int SERVER_REMOTING_DEFAULT_SETTINGS_PORT = 8085;

        /// <summary>
        /// These two keys name XML files beside the settings file rather than values in it.
        /// </summary>
        public const string LoginSystemInf_Key = "LoginSystemInf.xml";
        public const string MobileCnf_Key = "MobileCnf.xml";

        public const string SETTINGSVERSION = "SettingsVersion";
        public const string BESTNICDOMAINNAME = "BestNICDomainName";
        public const string BROADCASTENABLED_KEY = "BroadCastEnabled";
        public const string INSTALLATIONTYPE = "InstallationType";
        public const string WMISERVICETIMEOUT = "WMIServiceTimeout";
        public const string XSDSCHEMAFILESVERSION = "XSDSchemaFilesVersion";
        public const string STGFOLDERPATH = "StgFolderPath";
        public const string MANAGEDDATABASEINTERFACE = "ManagedDatabaseInterface";
        public const string BROADCASTPORT = "BroadcastPort";
        public const string BROADCASTPORTMOBILETX = "BroadcastPortMobileTx";
        public const string CLIENTTIMEOUT = "ClientTimeout";
        public const string USERGUIDADDED = "UserGUIDAdded";
        public const string TOTALTIMESET = "TotalTimeSet";
        public const string TOTALTIMESETSEC = "TotalTimeSetSecondary";
        public const string ALLOWCREATEUSERATLOGON = "AllowCreateUserAtLogon";
        public const string DEFAULTUSERROLE = "DefaultUserRole";
        public const string RESTCOMMUNICATION = "RESTCommunication";
        public const string AUTHORIZESERVERBASEADDRESS = "AuthorizeServerBaseAddress";
        public const string RESOURCESERVERBASEADDRESS = "ResourceServerBaseAddress";
        public const string AUTHORIZEPATH = "AuthorizePath";
        public const string TOKENPATH = "TokenPath";
        public const string LOGINPATH = "LoginPath";
        public const string LOGOUTPATH = "LogoutPath";
        public const string LOCALAUTHORIZESERVERKEY = "LocalAuthorizeServerKey";
        public const string CLIENTID = "ClientID";
        public const string QUEUENAMEPREFIX = "QueueNamePreFix";
        public const string QUEUETIMEOUTDAYSHOURSMINSSEC = "QueueTimeOutDaysHoursMinsSec";
        public const string THROWSTACKTRACETOAPP = "ThrowStackTraceToApp";
        public const string SERVERCERTIFICATEFRIENDLYNAME = "ServerCertificateFriendlyName";
        public const string SIGNALRTCPPORT = "SignalRTCPPort";
        public const string USECLOUDCALLCONTEXT = "UseCloudCallContext";
        public const string SERVICEAPPUSERTTLMINUTES = "ServiceAppUserTTLMinutes";
        public const string CERT2020UPDATED = "Cert2020Updated";
        public const string PRE48LOGSREMOVED = "Pre48LogsRemoved";
        public const string RESTARTMOBILESERVICERETRYTIME = "RestartMobileServiceRetryTime";
        public const string TOPICERRORRETRYTIME = "TopicErrorRetryTime";
        public const string TOPICKEEPFILESTIME = "TopicKeepFilesTime";
        public const string GENUINECHANNELSLOG = "GenuineChannelsLog";
        public const string GENUINECHANNELSLOGUSESERVER = "GenuineChannelsLogUseServer";
        public const string HIPAALOGARCHIVEPATH = "HipaaLogArchivePath";
        public const string HIPAALOGMAXFILESIZEKB = "HipaaLogMaxFileSizeKb";
        public const string HIPAALOGFILESIZECHECKCOUNTER = "HipaaLogFileSizeCheckCounter";
        public const string NOTIFICATIONCATEGORIES = "NotificationCategories";
        public const string MOBILEAPPEDITPATIENTSENABLED = "MobileAppEditPatientsEnabled";
        public const string HIPAALOGENABLED = "HIPAALogEnabled";
        public const string HIPAALOGINTERFACE = "HIPAALogInterface";
        public const string PINGTIMEMINUTES = "PingTimeMinutes";
        #endregion

        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private string fileName;

        /// <summary>
        /// Replaces the values in memory with those of the file. A missing file throws
        /// FileNotFoundException; an empty file gives an empty collection.
        /// </summary>
        public void Load(string path)
        {
            string text = File.ReadAllText(path);
            var loaded = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

            if (text.Trim().Length > 0)
            {
                foreach (XElement setting in XDocument.Parse(text).Root.Elements("Setting"))
                {
                    XAttribute type = setting.Attribute("Type");
                    loaded[(string)setting.Attribute("Key")] = type == null ? null :
                        Convert.ChangeType(setting.Value, Type.GetType(type.Value, true), CultureInfo.InvariantCulture);
                }
            }

            lock (values)
            {
                values.Clear();
                foreach (var pair in loaded)
                    values.Add(pair.Key, pair.Value);
                fileName = path;
            }
        }

        public void Save(string path)
        {
            var root = new XElement("Settings");

            lock (values)
            {
                foreach (var pair in values)
                {
                    var setting = new XElement("Setting", new XAttribute("Key", pair.Key));
                    if (pair.Value != null)
                    {
                        setting.Add(new XAttribute("Type", pair.Value.GetType().FullName));
                        setting.Value = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                    }
                    root.Add(setting);
                }
            }
            new XDocument(root).Save(path);
        }

        /// <summary>
        /// The stored value, or defaultValue when the key is not there.
        /// </summary>
        public object Read(string key, object defaultValue)
        {
            lock (values)
            {
                object value;
                return values.TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        /// <summary>
        /// Only values of a simple type (numbers, Boolean, String, DateTime ...) or null can be
        /// stored; any other object throws ArgumentException.
        /// </summary>
        public void Write(string key, object value)
        {
            if (value != null && Type.GetTypeCode(value.GetType()) == TypeCode.Object)
                throw new ArgumentException("Settings value of type " + value.GetType().FullName + " cannot be stored", "value");

            lock (values)
                values[key] = value;
        }

        public void Delete(string key)
        {
            lock (values)
                values.Remove(key);
        }

        public object GetRegistry(string key, object defaultValue)
        {
            return Read(key, defaultValue);
        }

        public void SetRegistry(string key, object value)
        {
            lock (values)
            {
                Write(key, value);
                Save(fileName);
            }
        }

        public void RemoveRegistry(string key)
        {
            lock (values)
            {
                Delete(key);
                Save(fileName);
            }
        }

        /// <summary>
        /// Reads the file again, so changes made to it by another process are seen.
        /// </summary>
        public void ReloadSettings()
        {
            Load(fileName);
        }
    }
}
