/*
 * Holds the server's settings in one lazily created instance. The constructor loads a key/value
 * settings file from the current directory into typed properties, along with two objects kept as
 * XML files beside it. LoadFromSettings reads every key and then fills in built-in fallbacks.
 * SaveToSettings writes the same keys back, writes both XML files, and ends with UpdateSettings,
 * which rewrites those files and reloads the collection. Callers change values either through the
 * properties and then Backup, or by key through SetGlobalClientSettings; GetGlobalClientSettings
 * answers from memory for a fixed set of keys. Failures while saving, fixing and reloading are
 * swallowed rather than reported.
 */
using Privevex.Utility;
using NoahDataObjects;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;

namespace CoreUtil
{
    public class ServerSettings
    {
        private readonly string _mutexName = "Global\\6aa7a8e1-b684-4f68-b25f-4f45990163de";
        /// <summary>
        /// The key/value store behind the properties; every get, set and remove in this class goes
        /// through it, and UpdateSettings and LoadReloadableSettings reload it.
        /// </summary>
        private Privevex.Utility.SettingsCollection settings;
        /// <summary>
        /// Read with a fixed fallback of 0 rather than its current value, and written back
        /// unchanged by SaveToSettings; no other code in this class assigns it.
        /// </summary>
        private int SettingsVersion = 0;
        private string _ManagedDatabaseInterface = null;
        private string _StgPath = null;
        private string _HIPAALogInterface = null;
        private bool _broadCastEnabled = true;
        /// <summary>
        /// These initial values are what LoadFromSettings passes as fallbacks for their keys, for
        /// example 30000 for the WMI timeout and 5040 for the broadcast port.
        /// </summary>
        private int _WMIServiceTimeout = 30000;
        private int _XSDSchemaFilesVersion = 0;
        private string _BestNICDomainName = null;
        private int _BroadcastPort = 5040;
        private int _BroadcastPortMobileTx = 5041;
        private int _ClientTimeout = 0;
        private bool _UserGUIDAdded = false;
        private bool _TotalTimeSet = false;
        private bool _TotalTimeSetSecondary = false;
        private bool _AllowCreateUserAtLogon = false;
        private int _DeaultUserRole = 0;
        private bool _RESTCommunication = false;
        private string _PublicCaTLSCertFriendlyName = "";
        /// <summary>
        /// -1 means no port is set, which makes GetTCPPort derive one from the remoting file name
        /// instead.
        /// </summary>
        private int _TCPPort = -1;
        private int _SignalRTCPPort = 0;
        private bool _UseCloudCallContext = false;
        private int _ServiceAppUserTTLMinutes = 0;
        private bool _Cert2020Updated = false;
        private bool _Pre48LogFilesRemoved = false;
        private int _RestartMobileServicesRetryTime = 0;
        private int _TopicErrorRetryTime = 0;
        private int _TopicKeepFilesTime = 0;
        private bool _GenuineChannelsLog = false;
        private bool _GenuineChannelsLogUseServer = false;
        private string _HipaaLogArchivePath = null;
        private long _HipaaLogMaxFileSizeKb = 0;
        private int _HipaaLogFileSizeCheckCounter = 0;
        private string _NotificationCategories = null;
        private bool _MobileAppEditPatientsEnabled = false;
        private bool _HIPAALogEnabled = false;
        private bool _HIPAALogTempDisabled = false;     //don't save this setting
        private int _PingTime = 0;
        private string _AuthorizeServerBaseAddress = null;
        private string _ResourceServerBaseAddres = null;
        private string _ClientID = null;
        private string _QueueNamePreFix = null;
        private string _QueueTimeOutDaysHoursMinsSec = null;
        private bool _ThrowStackTraceToApp = true;
        private string _AuthorizePath = null;
        private string _TokenPath = null;
        private string _LoginPath = null;
        private string _LogoutPath = null;
        private string _LocalAuthorizeServerKey = null;
        private LoginSystemInf _LoginSystemInf;
        private MobileCnf _MobileCnf;
        private bool bInLoadSettings = false;
        private static ServerSettings instance;

        /// <summary>
        /// Left at its default, 0, which is InstallationType.Server, until LoadFromSettings reads
        /// the stored type.
        /// </summary>
        private InstallationType _EngineInstallationType;

        /// <summary>
        /// Loads all settings under the instance lock. Any exception from loading escapes the
        /// constructor; a missing settings file throws FileNotFoundException.
        /// </summary>
        private ServerSettings()
        {
            settings = new Privevex.Utility.SettingsCollection();
            // With SettingsPath "." the file resolves against the process's current directory, not
            // the executable's folder, so the working directory has to be right before the first
            // Instance access.
            settings.Load(Path.Combine(SettingsPath, SettingsFileName));
            lock (this)
                LoadFromSettings();
        }

        /// <summary>
        /// Writes the settings held in memory back to the settings file and to the XML files beside
        /// it. Always reports success: SaveToSettings swallows a failed write.
        /// </summary>
        public bool Backup()
        {
            lock (this)
                SaveToSettings();
            return true;
        }

        /// <summary>
        /// Every file this class reads or writes is relative to this path; the XML files are built
        /// by adding a backslash and the key, giving .\ followed by the key name.
        /// </summary>
        public string SettingsPath { get { return "."; } }

        public string ServerRemotingConfigPath { get { return "."; } }

        public string SettingsFileName { get { return SettingsCollection.SERVER_9_100_SETTINGS_FILENAME; } }
        /// <summary>
        /// GetTCPPort takes its port from the text between the first and second underscore of this
        /// name.
        /// </summary>
        public string ServerRemotingFileName { get { return SettingsCollection.SERVER_REMOTING_DEFAULT_SETTINGS_FILENAME; } }

        private int GetTCPPort()
        {
            // Any value other than -1 is returned as is, without parsing the file name.
            if (_TCPPort != -1)
                return _TCPPort;
            try
            {
                // An underscore at position 0, or no underscore at all, throws here, and the catch
                // turns that into the default port.
                int nFirstEnd = ServerRemotingFileName.IndexOf("_");
                if (nFirstEnd <= 0)
                    throw new Exception("unexpected ServerRemotingFileName ");

                string ssString = ServerRemotingFileName.Substring(nFirstEnd + 1);

                int nSecondend = ssString.IndexOf("_");
                if (nSecondend <= 0)
                    throw new Exception("unexpected ServerRemotingFileName");

                // For a name such as abc_9100_x.config, the text after the first underscore is
                // 9100_x.config and the part before its next underscore, 9100, is returned;
                // non-numeric text there makes Convert throw and also falls back.
                return Convert.ToInt32(ssString.Substring(0, nSecondend));
            }
            catch
            {
            }
            // Reached only when parsing failed; the parsed port is not stored in _TCPPort, so each
            // TCPPort read parses the name again.
            return SettingsCollection.SERVER_REMOTING_DEFAULT_SETTINGS_PORT;
        }


        #region LoadSettings
        private void LegacyLoadFromRegistry()
        {
        }

        void LoadFromRegistry()
        {
        }

        /// <summary>
        /// Called at the end of SaveToSettings and by SetGlobalClientSettings: it first runs the
        /// two XML files beside the settings file through FixLoginSystemInfKey, then reloads the
        /// collection; each step swallows its own failure, so a failed fix still lets the reload
        /// happen.
        /// </summary>
        void UpdateSettings()
        {
            try
            {
                FixLoginSystemInfKey(SettingsCollection.LoginSystemInf_Key);
                FixLoginSystemInfKey(SettingsCollection.MobileCnf_Key);
            }
            catch
            {
            }
            try
            {
                settings.ReloadSettings();
            }
            catch
            {
            }
        }

        /// <summary>
        /// The getSettings overload is picked by the static type of the fallback, and the
        /// value-type overloads unbox, so a stored value of another type throws. Nothing here
        /// catches: an exception from a read, or from loading LoginSystemInf, ends the load with
        /// earlier properties already set and later ones unchanged.
        /// </summary>
        private void LoadFromSettings()
        {
            // Unlike every other key, the fallback is a fixed 0 and not the current value.
            this.SettingsVersion = getSettings(SettingsCollection.SETTINGSVERSION, 0);
            this.BestNICDomainName = getSettings(SettingsCollection.BESTNICDOMAINNAME, this.BestNICDomainName);
            this.BroadCastEnabled = getSettings(SettingsCollection.BROADCASTENABLED_KEY, this.BroadCastEnabled);

            // Before anything is loaded the getter returns Server, so that is the fallback. The
            // int is cast to the enum without a range check, so an unlisted number such as 7 is
            // kept as it is.
            this.EngineInstallationType = (InstallationType)getSettings(SettingsCollection.INSTALLATIONTYPE, (int)this.EngineInstallationType);
            // Read without a catch, so a failure here escapes the load; the MobileCnf read on the
            // next line returns null instead.
            this.LoginSystemInf = getLoginSystemInf();
            this.MobileCnf = getMobileCnf();
            this.WMIServiceTimeout = getSettings(SettingsCollection.WMISERVICETIMEOUT, this.WMIServiceTimeout);
            this.XSDSchemaFilesVersion = getSettings(SettingsCollection.XSDSCHEMAFILESVERSION, this.XSDSchemaFilesVersion);
            this.StgPath = getSettings(SettingsCollection.STGFOLDERPATH, this.StgPath);
            this.ManagedDatabaseInterface = getSettings(SettingsCollection.MANAGEDDATABASEINTERFACE, this.ManagedDatabaseInterface);
            // Both the fallback and the result go through UInt16, so the UInt16 overload is used;
            // a property above 65535 is narrowed first, for example 70000 becomes 4464.
            this.BroadcastPort = (UInt16)getSettings(SettingsCollection.BROADCASTPORT, (UInt16)this.BroadcastPort);

            this.BroadcastPortMobileTx = (UInt16)getSettings(SettingsCollection.BROADCASTPORTMOBILETX, (UInt16)this.BroadcastPortMobileTx);
            // Read through the int overload and then narrowed to 16 bits, so a stored 70000
            // becomes 4464 in the property.
            this.ClientTimeout = (UInt16)getSettings(SettingsCollection.CLIENTTIMEOUT, this.ClientTimeout);
            this.UserGUIDAdded = getSettings(SettingsCollection.USERGUIDADDED, this.UserGUIDAdded);
            this.TotalTimeSet = getSettings(SettingsCollection.TOTALTIMESET, this.TotalTimeSet);
            this.TotalTimeSetSecondary = getSettings(SettingsCollection.TOTALTIMESETSEC, this.TotalTimeSetSecondary);
            this.AllowCreateUserAtLogon = getSettings(SettingsCollection.ALLOWCREATEUSERATLOGON, this.AllowCreateUserAtLogon);
            this.DeaultUserRole = getSettings(SettingsCollection.DEFAULTUSERROLE, this.DeaultUserRole);
            this.RESTCommunication = getSettings(SettingsCollection.RESTCOMMUNICATION, this.RESTCommunication);
            this.AuthorizeServerBaseAddress = getSettings(SettingsCollection.AUTHORIZESERVERBASEADDRESS, this.AuthorizeServerBaseAddress);
            this.ResourceServerBaseAddres = getSettings(SettingsCollection.RESOURCESERVERBASEADDRESS, this.ResourceServerBaseAddres);
            this.AuthorizePath = getSettings(SettingsCollection.AUTHORIZEPATH, this.AuthorizePath);
            this.TokenPath = getSettings(SettingsCollection.TOKENPATH, this.TokenPath);
            this.LoginPath = getSettings(SettingsCollection.LOGINPATH, this.LoginPath);
            this.LogoutPath = getSettings(SettingsCollection.LOGOUTPATH, this.LogoutPath);
            this.LocalAuthorizeServerKey = getSettings(SettingsCollection.LOCALAUTHORIZESERVERKEY, this.LocalAuthorizeServerKey);

            this.ClientID = getSettings(SettingsCollection.CLIENTID, this.ClientID);
            this.QueueNamePreFix = getSettings(SettingsCollection.QUEUENAMEPREFIX, this.QueueNamePreFix);
            this.QueueTimeOutDaysHoursMinsSec = getSettings(SettingsCollection.QUEUETIMEOUTDAYSHOURSMINSSEC, this.QueueTimeOutDaysHoursMinsSec);
            this.ThrowStackTraceToApp = getSettings(SettingsCollection.THROWSTACKTRACETOAPP, this.ThrowStackTraceToApp);
            this.PublicCaTLSCertFriendlyName = getSettings(SettingsCollection.SERVERCERTIFICATEFRIENDLYNAME, this.PublicCaTLSCertFriendlyName);
            this.SignalRTCPPort = getSettings(SettingsCollection.SIGNALRTCPPORT, this.SignalRTCPPort);
            this.UseCloudCallContext = getSettings(SettingsCollection.USECLOUDCALLCONTEXT, this.UseCloudCallContext);
            this.ServiceAppUserTTLMinutes = getSettings(SettingsCollection.SERVICEAPPUSERTTLMINUTES, this.ServiceAppUserTTLMinutes);
            this.Cert2020Updated = getSettings(SettingsCollection.CERT2020UPDATED, this.Cert2020Updated);
            this.Pre48LogsRemoved = getSettings(SettingsCollection.PRE48LOGSREMOVED, this.Pre48LogsRemoved);
            this.RestartMobileServicesRetryTime = getSettings(SettingsCollection.RESTARTMOBILESERVICERETRYTIME, this.RestartMobileServicesRetryTime);
            this.TopicErrorRetryTime = getSettings(SettingsCollection.TOPICERRORRETRYTIME, this.TopicErrorRetryTime);
            this.TopicKeepFilesTime = getSettings(SettingsCollection.TOPICKEEPFILESTIME, this.TopicKeepFilesTime);
            this.GenuineChannelsLog = getSettings(SettingsCollection.GENUINECHANNELSLOG, this.GenuineChannelsLog);
            this.GenuineChannelsLogUseServer = getSettings(SettingsCollection.GENUINECHANNELSLOGUSESERVER, this.GenuineChannelsLogUseServer);
            this.HipaaLogArchivePath = getSettings(SettingsCollection.HIPAALOGARCHIVEPATH, this.HipaaLogArchivePath);
            // The long property selects the long overload, so this key has to hold a boxed long
            // for the unbox to succeed.
            this.HipaaLogMaxFileSizeKb = getSettings(SettingsCollection.HIPAALOGMAXFILESIZEKB, this.HipaaLogMaxFileSizeKb);
            this.HipaaLogFileSizeCheckCounter = getSettings(SettingsCollection.HIPAALOGFILESIZECHECKCOUNTER, this.HipaaLogFileSizeCheckCounter);
            // Assigned to the field because the property is an array; the comma-joined text is
            // kept as stored and split only when read.
            this._NotificationCategories = getSettings(SettingsCollection.NOTIFICATIONCATEGORIES, this._NotificationCategories);
            this.MobileAppEditPatientsEnabled = getSettings(SettingsCollection.MOBILEAPPEDITPATIENTSENABLED, this.MobileAppEditPatientsEnabled);

            this.HIPAALogEnabled = getSettings(SettingsCollection.HIPAALOGENABLED, this.HIPAALogEnabled);
            this.HIPAALogInterface = getSettings(SettingsCollection.HIPAALOGINTERFACE, this.HIPAALogInterface);

            this.PingTime = getSettings(SettingsCollection.PINGTIMEMINUTES, this.PingTime);

            // These fallbacks run after all reads. A stored empty string is not null and is kept.
            // Values filled in here stay in memory and reach the file with the next
            // SaveToSettings.
            if (HipaaLogArchivePath == null)
            {
                HipaaLogArchivePath = @"DataLogs\Archive";
            }
            if (HipaaLogMaxFileSizeKb == 0)
            {
                // 100 * 1024 gives 102400 KB, that is 100 MB, whenever the stored size is 0, so 0
                // itself cannot be kept for this setting.
                HipaaLogMaxFileSizeKb = 100 * 1024;
            }
            if (HipaaLogFileSizeCheckCounter == 0)
            {
                // As with the size, a stored 0 counts as unset and becomes 10000.
                HipaaLogFileSizeCheckCounter = 10000;
            }
            if (AuthorizePath == null)
            {
                AuthorizePath = "Token";
            }
            if (TokenPath == null)
            {
                TokenPath = "Token";
            }
            if (LoginPath == null)
            {
                LoginPath = "Login";
            }
            if (LogoutPath == null)
            {
                LogoutPath = "Login";
            }


        }

        /// <summary>
        /// Reloads the settings file and re-reads only MobileAppEditPatientsEnabled; every other
        /// property keeps its in-memory value.
        /// </summary>
        public void LoadReloadableSettings()
        {
            // Taken before the reload and outside the lock, so the code can tell after the re-read
            // whether the flag changed.
            bool oldEditPatients = MobileAppEditPatientsEnabled;

            try
            {
                // A failed reload is swallowed, and the re-read below then sees whatever the
                // collection still holds.
                settings.ReloadSettings();
            }
            catch
            {
            }
            lock (this)
            {
                bInLoadSettings = true;
                try
                {
                    // The current value is the fallback. If the key holds a non-bool, the unbox
                    // throws, the catch swallows it, and the flag stays as it was.
                    MobileAppEditPatientsEnabled = getSettings(SettingsCollection.MOBILEAPPEDITPATIENTSENABLED, MobileAppEditPatientsEnabled);
                    if (MobileAppEditPatientsEnabled != oldEditPatients)
                    {
                        // The mobile side is reinitialised only on a real change and only when a
                        // server instance exists. If InitializeMobile throws, the new flag is
                        // already stored, so the next call sees no change and does not try again.
                        if (ServerImp.Instance != null)
                        {
                            ServerImp.Instance.InitializeMobile();
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    bInLoadSettings = false;
                }
            }
        }

        /// <summary>
        /// Writes every key in a fixed order and then calls UpdateSettings. One try covers all of
        /// it: an exception at any step leaves the keys after it unwritten, skips UpdateSettings,
        /// and is not reported to the caller.
        /// </summary>
        private void SaveToSettings()
        {
            try
            {

                setSettings(SettingsCollection.SETTINGSVERSION, this.SettingsVersion);
                setSettings(SettingsCollection.BESTNICDOMAINNAME, this.BestNICDomainName);

                setSettings(SettingsCollection.BROADCASTENABLED_KEY, this.BroadCastEnabled);
                // Goes through the getter, so a stored ClientServer (3) is written back as
                // NonNetwork (2).
                setSettings(SettingsCollection.INSTALLATIONTYPE, (int)this.EngineInstallationType);
                // The XML file is written in the middle of the key writes, so a failure here also
                // stops every key below it.
                setLoginSystemInf(this.LoginSystemInf);

                setSettings(SettingsCollection.WMISERVICETIMEOUT, this.WMIServiceTimeout);
                setSettings(SettingsCollection.XSDSCHEMAFILESVERSION, this.XSDSchemaFilesVersion);
                setSettings(SettingsCollection.STGFOLDERPATH, this.StgPath);
                setSettings(SettingsCollection.MANAGEDDATABASEINTERFACE, this.ManagedDatabaseInterface);
                // Boxed as UInt16, the same type the UInt16 overload unboxes when LoadFromSettings
                // reads this key; the casts on both sides have to stay in step.
                setSettings(SettingsCollection.BROADCASTPORT, (UInt16)this.BroadcastPort);
                setSettings(SettingsCollection.BROADCASTPORTMOBILETX, (UInt16)this.BroadcastPortMobileTx);
                // Written as int, matching the int overload that reads it before the 16-bit
                // narrowing.
                setSettings(SettingsCollection.CLIENTTIMEOUT, this.ClientTimeout);
                setSettings(SettingsCollection.USERGUIDADDED, this.UserGUIDAdded);
                setSettings(SettingsCollection.TOTALTIMESET, this.TotalTimeSet);
                setSettings(SettingsCollection.TOTALTIMESETSEC, this.TotalTimeSetSecondary);

                setSettings(SettingsCollection.ALLOWCREATEUSERATLOGON, this.AllowCreateUserAtLogon);
                setSettings(SettingsCollection.DEFAULTUSERROLE, this.DeaultUserRole);
                setSettings(SettingsCollection.RESTCOMMUNICATION, this.RESTCommunication);
                setSettings(SettingsCollection.AUTHORIZESERVERBASEADDRESS, this.AuthorizeServerBaseAddress);
                setSettings(SettingsCollection.RESOURCESERVERBASEADDRESS, this.ResourceServerBaseAddres);
                setSettings(SettingsCollection.AUTHORIZEPATH, this.AuthorizePath);
                setSettings(SettingsCollection.TOKENPATH, this.TokenPath);
                setSettings(SettingsCollection.LOGINPATH, this.LoginPath);
                setSettings(SettingsCollection.LOGOUTPATH, this.LogoutPath);
                setSettings(SettingsCollection.LOCALAUTHORIZESERVERKEY, this.LocalAuthorizeServerKey);
                setSettings(SettingsCollection.CLIENTID, this.ClientID);
                setSettings(SettingsCollection.QUEUENAMEPREFIX, this.QueueNamePreFix);
                setSettings(SettingsCollection.QUEUETIMEOUTDAYSHOURSMINSSEC, this.QueueTimeOutDaysHoursMinsSec);
                setSettings(SettingsCollection.THROWSTACKTRACETOAPP, this.ThrowStackTraceToApp);
                setSettings(SettingsCollection.SERVERCERTIFICATEFRIENDLYNAME, this.PublicCaTLSCertFriendlyName);
                setSettings(SettingsCollection.SIGNALRTCPPORT, this.SignalRTCPPort);
                setSettings(SettingsCollection.USECLOUDCALLCONTEXT, this.UseCloudCallContext);
                setSettings(SettingsCollection.SERVICEAPPUSERTTLMINUTES, this.ServiceAppUserTTLMinutes);
                setSettings(SettingsCollection.CERT2020UPDATED, this.Cert2020Updated);
                setSettings(SettingsCollection.PRE48LOGSREMOVED, this.Pre48LogsRemoved);
                setSettings(SettingsCollection.RESTARTMOBILESERVICERETRYTIME, this.RestartMobileServicesRetryTime);
                setSettings(SettingsCollection.TOPICERRORRETRYTIME, this.TopicErrorRetryTime);
                setSettings(SettingsCollection.TOPICKEEPFILESTIME, this.TopicKeepFilesTime);

                setSettings(SettingsCollection.GENUINECHANNELSLOG, this.GenuineChannelsLog);
                setSettings(SettingsCollection.GENUINECHANNELSLOGUSESERVER, this.GenuineChannelsLogUseServer);
                setSettings(SettingsCollection.HIPAALOGARCHIVEPATH, this.HipaaLogArchivePath);
                setSettings(SettingsCollection.HIPAALOGMAXFILESIZEKB, this.HipaaLogMaxFileSizeKb);
                setSettings(SettingsCollection.HIPAALOGFILESIZECHECKCOUNTER, this.HipaaLogFileSizeCheckCounter);
                // The raw comma-joined field is stored, not the array the property returns.
                setSettings(SettingsCollection.NOTIFICATIONCATEGORIES, this._NotificationCategories);
                setSettings(SettingsCollection.MOBILEAPPEDITPATIENTSENABLED, this.MobileAppEditPatientsEnabled);
                // Skipped for a null MobileCnf, so a missing mobile configuration leaves its file
                // untouched.
                setMobileCnf(this.MobileCnf);
                setSettings(SettingsCollection.HIPAALOGENABLED, this.HIPAALogEnabled);
                setSettings(SettingsCollection.HIPAALOGINTERFACE, this.HIPAALogInterface);
                setSettings(SettingsCollection.PINGTIMEMINUTES, this.PingTime);


                // Runs only when every write above succeeded.
                UpdateSettings();
            }
            catch
            {

            }

        }

        /// <summary>
        /// The value is boxed as its static type at the call site, and that type decides which
        /// getSettings overload can read it back.
        /// </summary>
        private void setSettings(string key, object val)
        {
            settings.SetRegistry(key, val);
        }
        
        /// <summary>
        /// Writes to a file named after the LoginSystemInf key under SettingsPath, with a backslash
        /// added when the path lacks one.
        /// </summary>
        private void setLoginSystemInf(LoginSystemInf lsi)
        {
            var sPath = SettingsPath;

            if (!SettingsPath.EndsWith(@"\"))
                sPath = sPath + @"\";
            lsi.SaveAsXml(sPath + SettingsCollection.LoginSystemInf_Key);
        }

        private void setMobileCnf(MobileCnf nmc)
        {
            var sPath = SettingsPath;

            if (!SettingsPath.EndsWith(@"\"))
                sPath = sPath + @"\";
            
            // A null object writes nothing, so any previous file stays in place.
            if (nmc != null)
            {
                var fName = sPath + SettingsCollection.MobileCnf_Key;
                File.WriteAllText(fName, nmc.SaveAsXmlText0());
                File.SetAttributes(fName, FileAttributes.Normal); //prevent readonly attribute from being set
            }
        }
        
        
        /// <summary>
        /// Removes the key from the collection only; a property tied to that key keeps its
        /// in-memory value.
        /// </summary>
        private void removeSettings(string key)
        {
            settings.RemoveRegistry(key);
        }

        private string getSettings(string key, string defaultval)
        {
            // as string turns a stored non-string value into null instead of throwing, so a
            // null-based fallback in LoadFromSettings, such as the one for AuthorizePath, can then
            // apply.
            return settings.GetRegistry(key, defaultval) as string;
        }

        /// <summary>
        /// Empty-string fallback; getSettingsObj below does the same but returns the result as
        /// object.
        /// </summary>
        private string getSettings(string key)
        {
            return getSettings(key, "");
        }

        private object getSettingsObj(string key)
        {
            return getSettings(key, "");
        }

        /// <summary>
        /// Unboxes, so a stored null or a value boxed as another type throws here, unlike the
        /// string overload.
        /// </summary>
        private int getSettings(string key, int defaultval)
        {
            return (int)settings.GetRegistry(key, defaultval);
        }

        private long getSettings(string key, long defaultval)
        {
            return (long)settings.GetRegistry(key, defaultval);
        }

        /// <summary>
        /// Needs a boxed UInt16 exactly; a boxed int under the key throws InvalidCastException.
        /// </summary>
        private UInt16 getSettings(string key, UInt16 defaultval)
        {
            return (UInt16)settings.GetRegistry(key, defaultval);
        }

        private bool getSettings(string key, bool defaultval)
        {
            return (bool)settings.GetRegistry(key, defaultval);
        }

        /// <summary>
        /// Strips placeholder namespace declarations from one XML file beside the settings file. It
        /// then checks that the file on disk deserializes as LoginSystemInf, and only after that
        /// saves the edited document over it. A failure before the save leaves the file as it was.
        /// </summary>
        private void FixLoginSystemInfKey(string Key)
        {
            string sPath = SettingsPath;

            if (!SettingsPath.EndsWith(@"\"))
                sPath = sPath + @"\";

            string filepath = sPath + Key;

            // A missing file is not an error, and nothing is created.
            if (!File.Exists(filepath))
                return;
            
            try
            {
                var doc = XDocument.Load(filepath);
                // ToList takes a snapshot, so removing attributes in the loop does not change the
                // sequence being enumerated.
                var Atts = doc.Descendants().Attributes().Where(a => a.IsNamespaceDeclaration).ToList();
                foreach (var a in Atts)
                {
                    //This removes the placeholder xml namespace which otherwise may appear in many elements. (This must be the first step.)
                    if (a.Value == "xml-deserializer-placeholder")
                        a.Remove();
                }

                // This reader opens the file on disk, which still has the placeholders because the
                // edited document is not saved yet. The deserialized object is discarded; only a
                // throw matters, because it skips the save.
                XmlReader reader = XmlReader.Create(filepath);

                using (reader) { var nmc = CoreUtil.CoreUtility._Deserialize(typeof(LoginSystemInf), reader) as LoginSystemInf; }
                reader.Close();
                // Runs after the reader is disposed, so the file is no longer open for reading
                // when it is overwritten.
                doc.Save(filepath);
                doc = null;
            }
            catch
            {
            }
        }

        private void FixLoginSystemInf()
        {
            FixLoginSystemInfKey(SettingsCollection.LoginSystemInf_Key);
        }

        /// <summary>
        /// Gives null if the loaded object is not a LoginSystemInf; exceptions are not caught here
        /// and reach LoadFromSettings.
        /// </summary>
        private LoginSystemInf getLoginSystemInf()
        {
            string sPath = SettingsPath;

            if (!SettingsPath.EndsWith(@"\"))
                sPath = sPath + @"\";

            return LoginSystemInf.GetXmlSettingsAsObject(sPath + SettingsCollection.LoginSystemInf_Key) as LoginSystemInf;
        }

        private MobileCnf getMobileCnf()
        {
            string sPath = SettingsPath;

            if (!SettingsPath.EndsWith(@"\"))
                sPath = sPath + @"\";
            try
            {

                return MobileCnf.GetXmlSettingsAsObject(sPath + SettingsCollection.MobileCnf_Key) as MobileCnf;
            }
            catch
            {
            }
            // Any failure to read or parse the file gives null, which LoadFromSettings stores as
            // MobileCnf.
            return null;
        }

        #endregion

        /// <summary>
        /// Client installs use a folder from ClientTempFolder. Every other type, including a stored
        /// ClientServer that the getter reports as NonNetwork, uses StgPath, with null turned into
        /// an empty string.
        /// </summary>
        public string GetNoahDatabaseFolder()
        {
            if (this.EngineInstallationType == InstallationType.Client)
            {
                return ClientTempFolder.GetFolder();
            }
            if (this.StgPath == null)
                return "";

            return this.StgPath;
        }

        public static ServerSettings Instance
        {
            get
            {
                if (instance == null)
                {
                    try
                    { instance = new ServerSettings(); }
                    catch
                    {}
                    // A first failure is swallowed and construction is tried once more. If that
                    // also throws, the exception reaches the caller and instance stays null, so
                    // the next access starts over.
                    if (instance == null)
                        instance = new ServerSettings();

                }
                return instance;

            }
        }

        public enum InstallationType
        {
            Undefined = -1, // not installed
            Server = 0, //server only
            Client = 1, //client only
            NonNetwork = 2,  //server and client
            /// <summary>
            /// EngineInstallationType reports this as NonNetwork, so the value appears only in the
            /// backing field and the stored number.
            /// </summary>
            ClientServer = 3
        }

        // Summary:
        //     Determines how free space value will be interpreted.
        public enum enumFreeSpaceValueTypes
        {
            // Summary:
            //     The associated value, in percentage of the drive’s total size of bytes,
            //     represents the percentage of free space under which the drive will not be
            //     considered “eligible” for backing up files. For example, if this value is
            //     set to the default 0.75, any drive that’s between 100 percent and 75 percent
            //     full will not be considered eligible for backup. The drive will have to be
            //     at or below 75 percent full to be considered eligible for backups. Note that
            //     a value of zero will make any drive be considered eligible for backups. This
            //     mode is useful if the drive-containing files are also not too large, but there
            //     is enough, say, 25 percent of free space in the drive to accommodate the sum
            //     total size of all the files.
            PctValue = 0,
            //
            // Summary:
            //     The associated value, in megabytes, represent the amount of free space under
            //     which the drive will no longer be considered “eligible” for performing backups.
            //     For example, if the drive’s free space, in bytes, is under this associated
            //     value, then the drive will not be considered eligible for performing backups.
            //     This type of free space value is really when a minimum free space value is
            //     needed, but not directly proportional to the scope of the drive’s total size
            //     which still allows for very large drives (100gig+) to be backed up.
            BytesValue = 1
        }

        /// <summary>
        /// Property-grid editor for file paths: opens a modal dialog limited to existing .xml files
        /// and returns the chosen path.
        /// </summary>
        public class FileSelectorTypeEditor : UITypeEditor
        {
            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                return UITypeEditorEditStyle.Modal;
            }
            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                OpenFileDialog openFile = new OpenFileDialog();

                openFile.Filter = "XML files|*.xml";
                openFile.Title = "Select XML File";
                openFile.CheckFileExists = true;
                openFile.CheckPathExists = true;
                if (DialogResult.OK == openFile.ShowDialog())
                {
                    return openFile.FileName;
                }
                // Cancelling the dialog returns the value unchanged.
                return value;
            }
        }

        /// <summary>
        /// Folder-path editor used by StgPath; cancelling keeps the old value.
        /// </summary>
        public class FolderSelectorTypeEditor : UITypeEditor
        {
            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                return UITypeEditorEditStyle.Modal;
            }
            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                FolderBrowserDialog openFile = new FolderBrowserDialog();

                if (DialogResult.OK == openFile.ShowDialog())
                {
                    return openFile.SelectedPath;
                }
                return value;
            }
        }

        /// <summary>
        /// Sets one setting by key. The two object keys only replace the in-memory object, which
        /// reaches its XML file on the next SaveToSettings. All other keys go through the file and
        /// reload every property. Failures are swallowed without telling the caller.
        /// </summary>
        public void SetGlobalClientSettings(string Key, object o)
        {
            lock (this)
            {
                try
                {
                    // Only the key name is logged, not the new value.
                    if (Key == SettingsCollection.MANAGEDDATABASEINTERFACE)
                    {
                        CoreLogger.LogDebug(Key);
                    }
                    // as gives null for an object of the wrong type, so such a call clears the
                    // in-memory object.
                    if (Key == SettingsCollection.LoginSystemInf_Key)
                        this.LoginSystemInf = o as LoginSystemInf;
                    else if (Key == SettingsCollection.MobileCnf_Key)
                        this.MobileCnf = o as MobileCnf;
                    else
                    {
                        // What is held in memory is saved first and the properties are read
                        // again after the set, so they hold the new value at once, nothing held
                        // is lost, and a following Backup keeps the value.
                        SaveToSettings();
                        setSettings(Key, o);
                        LoadFromSettings();
                    }
                    // Runs for both branches; in the else branch SaveToSettings has already called
                    // it once.
                    UpdateSettings();
                }
                catch
                {

                }

            }
        }

        /// <summary>
        /// Writes the key without touching the ManagedDatabaseInterface property, so the next
        /// SaveToSettings or Backup writes the property's old value over it.
        /// </summary>
        public void UpdateManagedDBInterfaceSetting(object o)
        {
            lock (this)
                setSettings(SettingsCollection.MANAGEDDATABASEINTERFACE, o);
        }

        /// <summary>
        /// Answers from memory, without the lock, for the listed keys only. Any other key returns
        /// null, including keys present in the settings file. Value types come back boxed.
        /// </summary>
        public object GetGlobalClientSettings(string Key)
        {
            if (Key == SettingsCollection.LoginSystemInf_Key)
                return this.LoginSystemInf;
            if (Key == SettingsCollection.MobileCnf_Key)
                return this.MobileCnf;

            if (Key == SettingsCollection.GENUINECHANNELSLOG)
            {
                return GenuineChannelsLog;
            }

            if (Key == SettingsCollection.HIPAALOGARCHIVEPATH)
            {
                return HipaaLogArchivePath;
            }
            if (Key == SettingsCollection.HIPAALOGMAXFILESIZEKB)
            {
                return HipaaLogMaxFileSizeKb;
            }
            if (Key == SettingsCollection.HIPAALOGFILESIZECHECKCOUNTER)
            {
                return HipaaLogFileSizeCheckCounter;
            }
            if (Key == SettingsCollection.NOTIFICATIONCATEGORIES)
            {
                // Returns the split string[] from the property, not the stored comma-joined text.
                return NotificationCategories;
            }
            if (Key == SettingsCollection.HIPAALOGENABLED)
            {
                return HIPAALogEnabled;
            }
            if (Key == SettingsCollection.HIPAALOGINTERFACE)
            {
                return HIPAALogInterface;
            }
            if (Key == SettingsCollection.MOBILEAPPEDITPATIENTSENABLED)
            {
                return MobileAppEditPatientsEnabled;
            }

            if (Key == SettingsCollection.AUTHORIZESERVERBASEADDRESS)
            {
                return AuthorizeServerBaseAddress;
            }

            if (Key == SettingsCollection.RESOURCESERVERBASEADDRESS)
            {
                return ResourceServerBaseAddres;
            }

            if (Key == SettingsCollection.AUTHORIZEPATH)
            {
                return AuthorizePath;
            }

            if (Key == SettingsCollection.TOKENPATH)
            {
                return TokenPath;
            }

            if (Key == SettingsCollection.LOGINPATH)
            {
                return LoginPath;
            }

            if (Key == SettingsCollection.LOGOUTPATH)
            {
                return LogoutPath;
            }

            if (Key == SettingsCollection.LOCALAUTHORIZESERVERKEY)
            {
                return LocalAuthorizeServerKey;
            }
            if (Key == SettingsCollection.CLIENTID)
            {
                return ClientID;
            }
            if (Key == SettingsCollection.THROWSTACKTRACETOAPP)
            {
                return ThrowStackTraceToApp;
            }
            if (Key == SettingsCollection.RESTARTMOBILESERVICERETRYTIME)
            {
                return RestartMobileServicesRetryTime;
            }
            if (Key == SettingsCollection.TOPICERRORRETRYTIME)
            {
                return TopicErrorRetryTime;
            }
            if (Key == SettingsCollection.TOPICKEEPFILESTIME)
            {
                return TopicKeepFilesTime;
            }
            if (Key == SettingsCollection.QUEUENAMEPREFIX)
            {
                return QueueNamePreFix;
            }
            if (Key == SettingsCollection.QUEUETIMEOUTDAYSHOURSMINSSEC)
            {
                return QueueTimeOutDaysHoursMinsSec;
            }
            if (Key == SettingsCollection.GENUINECHANNELSLOGUSESERVER)
            {
                return GenuineChannelsLogUseServer;
            }
            return null;
        }

        /// <summary>
        /// Removes the key from the collection only; for a key that SaveToSettings writes, the
        /// property's value goes back into the file on the next save.
        /// </summary>
        public void RemoveGlobalClientSettings(string Key)
        {
            lock (this)
            {
                removeSettings(Key);
            }
        }

        /// <summary>
        /// The attributes place this path in a property grid under the Noah 4 Database category,
        /// with the XML file picker as its editor.
        /// </summary>
        [DescriptionAttribute("")]
        [CategoryAttribute("Noah 4 Database")]
        [Editor(typeof(ServerSettings.FileSelectorTypeEditor), typeof(UITypeEditor))]
        public string ManagedDatabaseInterface
        {
            get { return _ManagedDatabaseInterface; }
            set { _ManagedDatabaseInterface = value; }
        }

        /// <summary>
        /// Edited with the folder picker; GetNoahDatabaseFolder returns it for installs that are
        /// not Client.
        /// </summary>
        [DescriptionAttribute("")]
        [EditorAttribute(typeof(ServerSettings.FolderSelectorTypeEditor), typeof(UITypeEditor))]
        [CategoryAttribute("Noah 4 Database")]
        public string StgPath
        {
            get { return _StgPath; }
            set { _StgPath = value; }
        }

        [DescriptionAttribute("")]
        [CategoryAttribute("Noah 4 Server")]
        public bool BroadCastEnabled
        {
            get { return _broadCastEnabled; }
            set { _broadCastEnabled = value; }
        }
        [CategoryAttribute("Noah 4 Server")]
        [DescriptionAttribute("")]
        public int WMIServiceTimeout
        {
            get { return _WMIServiceTimeout; }
            set { _WMIServiceTimeout = value; }
        }

        [CategoryAttribute("Noah 4 Server")]
        [DescriptionAttribute("")]
        public int XSDSchemaFilesVersion
        {
            get { return _XSDSchemaFilesVersion; }
            set { _XSDSchemaFilesVersion = value; }
        }
        [DescriptionAttribute("")]
        [CategoryAttribute("Noah 4 Server")]
        public string BestNICDomainName
        {
            get { return _BestNICDomainName; }
            set { _BestNICDomainName = value; }
        }

        public int BroadcastPort
        {
            get { return _BroadcastPort; }
            set { _BroadcastPort = value; }
        }

        public int BroadcastPortMobileTx
        {
            get { return _BroadcastPortMobileTx; }
            set { _BroadcastPortMobileTx = value; }
        }



        public int ClientTimeout
        {
            get { return _ClientTimeout; }
            set { _ClientTimeout = value; }
        }

        public bool UserGUIDAdded
        {
            get { return _UserGUIDAdded; }
            set { _UserGUIDAdded = value; }
        }

        public bool TotalTimeSet
        {
            get { return _TotalTimeSet; }
            set { _TotalTimeSet = value; }
        }

        public bool TotalTimeSetSecondary
        {
            get { return _TotalTimeSetSecondary; }
            set { _TotalTimeSetSecondary = value; }
        }

        public bool AllowCreateUserAtLogon
        {
            get
            {
                return this._AllowCreateUserAtLogon;
            }
            set
            {
                _AllowCreateUserAtLogon = value;
            }
        }

        public int DeaultUserRole
        {
            get { return _DeaultUserRole; }
            set { _DeaultUserRole = value; }
        }
        public bool RESTCommunication
        {
            get { return _RESTCommunication; }
            set { _RESTCommunication = value; }
        }
        public string PublicCaTLSCertFriendlyName
        {
            get
            {
                return _PublicCaTLSCertFriendlyName;
            }
            set
            {
                _PublicCaTLSCertFriendlyName = value;
            }
        }
        /// <summary>
        /// Computed by GetTCPPort on each read; there is no setter.
        /// </summary>
        public int TCPPort
        {
            get
            {
                return GetTCPPort();
            }
        }

        public int SignalRTCPPort
        {
            get
            {
                return _SignalRTCPPort;
            }
            set
            {
                _SignalRTCPPort = value;
            }
        }

        public bool UseCloudCallContext
        {
            get { return _UseCloudCallContext; }
            set
            {
                _UseCloudCallContext = value;
            }
        }
        public int ServiceAppUserTTLMinutes
        {
            get { return _ServiceAppUserTTLMinutes; }
            set { _ServiceAppUserTTLMinutes = value; }
        }
        public bool Cert2020Updated
        {
            get { return _Cert2020Updated; }
            set { _Cert2020Updated = value; }
        }
        public bool Pre48LogsRemoved
        {
            get { return _Pre48LogFilesRemoved; }
            set { _Pre48LogFilesRemoved = value; }
        }

        /// <summary>
        /// When the server host started; it is not saved.
        /// </summary>
        public DateTime StartTime { get; set; }

        public int RestartMobileServicesRetryTime
        {
            get { return _RestartMobileServicesRetryTime; }
            set { _RestartMobileServicesRetryTime = value; }
        }
        public int TopicErrorRetryTime
        {
            get { return _TopicErrorRetryTime; }
            set { _TopicErrorRetryTime = value; }
        }
        public int TopicKeepFilesTime
        {
            get { return _TopicKeepFilesTime; }
            set { _TopicKeepFilesTime = value; }
        }

        public bool GenuineChannelsLog
        {
            get { return _GenuineChannelsLog; }
            set { _GenuineChannelsLog = value; }
        }

        public bool GenuineChannelsLogUseServer
        {
            get { return _GenuineChannelsLogUseServer; }
            set { _GenuineChannelsLogUseServer = value; }
        }

        public string HipaaLogArchivePath
        {
            get
            {
                return _HipaaLogArchivePath;
            }
            set
            {
                _HipaaLogArchivePath = value;
            }
        }

        public long HipaaLogMaxFileSizeKb
        {
            get { return _HipaaLogMaxFileSizeKb; }
            set { _HipaaLogMaxFileSizeKb = value; }
        }

        public int HipaaLogFileSizeCheckCounter
        {
            get { return _HipaaLogFileSizeCheckCounter; }
            set { _HipaaLogFileSizeCheckCounter = value; }
        }

        /// <summary>
        /// Stored as one comma-joined string. For example, {"a","b"} becomes "a,b". An item that
        /// itself contains a comma comes back as two items. Without a stored value there are none.
        /// </summary>
        public string[] NotificationCategories
        {
            get
            {
                return _NotificationCategories?.Split(',') ?? new string[0];
            }
            set
            {
                // A null array makes string.Join throw ArgumentNullException. An empty array
                // stores an empty string, which the getter then splits into one empty item, not
                // none.
                _NotificationCategories = string.Join(",", value);
            }
        }

        [DescriptionAttribute("")]
        [CategoryAttribute("Noah 4 HIPAA")]
        [EditorAttribute(typeof(ServerSettings.FileSelectorTypeEditor), typeof(UITypeEditor))]
        public string HIPAALogInterface
        {
            get { return _HIPAALogInterface; }
            set
            {
                _HIPAALogInterface = value;

            }
        }

        [CategoryAttribute("Noah 4 ")]
        [DescriptionAttribute("")]
        public bool MobileAppEditPatientsEnabled
        {
            get { return _MobileAppEditPatientsEnabled; }
            set { _MobileAppEditPatientsEnabled = value; }
        }

        [DescriptionAttribute("")]
        [CategoryAttribute("Noah 4 HIPAA")]
        public bool HIPAALogEnabled
        {
            get { return _HIPAALogEnabled; }
            set
            {
                _HIPAALogEnabled = value;

            }
        }

        public int PingTime
        {
            get { return _PingTime; }
            set { _PingTime = value; }
        }

        public string AuthorizeServerBaseAddress
        {
            get { return _AuthorizeServerBaseAddress; }
            set { _AuthorizeServerBaseAddress = value;}
        }

        public string ResourceServerBaseAddres
        {
            get { return _ResourceServerBaseAddres; }
            set { _ResourceServerBaseAddres = value;}
        }
            
        
        public string ClientID
        {
            get { return _ClientID; }
            set {_ClientID = value;}
        }

        public string QueueNamePreFix
        {
            get { return _QueueNamePreFix; }
            set { _QueueNamePreFix = value; }
        }

        public string QueueTimeOutDaysHoursMinsSec
        {
            get { return _QueueTimeOutDaysHoursMinsSec; }
            set { _QueueTimeOutDaysHoursMinsSec = value; }
        }

        public bool ThrowStackTraceToApp
        {
            get { return _ThrowStackTraceToApp; }
            set { _ThrowStackTraceToApp = value; }
        }

        public string AuthorizePath
        {
            get { return _AuthorizePath; }
            set { _AuthorizePath = value; }
        }

        public string TokenPath
        {
            get { return this._TokenPath; }
            set { _TokenPath = value;  }

        }

        public string LoginPath
        {
            get { return _LoginPath; }
            set { _LoginPath = value; }
        }

        public string LogoutPath
        {
            get { return _LogoutPath; }
            set { _LogoutPath = value; }
        }

        public string LocalAuthorizeServerKey
        {
            get { return _LocalAuthorizeServerKey; }
            set { _LocalAuthorizeServerKey = value; }
        }

        /// <summary>
        /// Clears HIPAALogInterface in memory and sets the flag. The cleared name is an ordinary
        /// property value, so the next SaveToSettings writes the empty string under
        /// HIPAALOGINTERFACE.
        /// </summary>
        public void HIPAALogTempDisable()
        {
            _HIPAALogTempDisabled = true;
            try
            {
                HIPAALogInterface = "";
            }
            catch
            {
            }
        }

        /// <summary>
        /// Hidden from property grids, and saved to its own XML file rather than as a key.
        /// </summary>
        [Browsable(false)]
        public LoginSystemInf LoginSystemInf
        {
            get
            {
                return _LoginSystemInf;
            }

            set { _LoginSystemInf = value; }
        }

        [Browsable(false)]
        public MobileCnf MobileCnf
        {
            get
            {
                return _MobileCnf;
            }

            set { _MobileCnf = value; }
        }

        [CategoryAttribute("Noah 4 InstallationInfo ")]
        [DescriptionAttribute("")]
        public InstallationType EngineInstallationType
        {
            get
            {
                // Whenever the field holds ClientServer (3), this returns NonNetwork (2), so
                // callers comparing against ClientServer through this getter never match.
                if (this._EngineInstallationType == InstallationType.ClientServer)
                    return InstallationType.NonNetwork;

                return this._EngineInstallationType;
            }

            // Set only by LoadFromSettings. Changing it from outside takes SetGlobalClientSettings
            // with the INSTALLATIONTYPE key and a boxed int, after which the reload reads the new
            // value.
            private set { this._EngineInstallationType = value; }
        }
    }
}
