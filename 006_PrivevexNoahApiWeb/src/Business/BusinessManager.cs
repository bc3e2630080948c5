/*
 * Answers the Web API's requests by naming a member of the remote host's server, passing JSON
 * arguments through RemoteHostRelay, and mapping the JSON answers back to the public model types.
 * The remote host comes from the request's IdentityContext or, for members without one, from a
 * request header. Locally it keeps only the provisioned host configurations (persisted as JSON in
 * App_Data), host infos, connection states and data chunks, all behind one lock. A host must be
 * provisioned before any call for it can be relayed, because Invoke rejects unknown host ids.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Privevex.Noah.Cloud.Model;
using Privevex.Noah.Common;
using Privevex.Noah.Interface;
using Privevex.Noah.Public.Model;
using log4net;
using Action = Privevex.Noah.Public.Model.Action;
using ConnectionStatus = Privevex.Noah.Public.Model.ConnectionStatus;

namespace Privevex.Noah.Api.Web.Business
{
    /// <summary>
    /// The Web API's data: each request's remote host (a Noah server) serves it through the relay
    /// (RemoteHostRelay), the members named being those of the server's data manager. The app keeps
    /// only the remote hosts it provisioned (App_Data/RemoteHosts.json), their infos and connection
    /// states, and the data chunks.
    /// </summary>
    public class BusinessManager : IBusinessManager, IRemoteHostProvisioning
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(BusinessManager));

        /// <summary>
        /// appSettings: the Service Bus namespace the remote hosts get their queues at (host:port of
        /// the stand-in), and how long an answer may take.
        /// </summary>
        public const string ServiceBusNamespaceSetting = "ServiceBusNamespace";
        public const string RelayTimeoutSecondsSetting = "RelayTimeoutSeconds";
        /// <summary>
        /// Becomes the SbQueueName of every remote host provisioned here.
        /// </summary>
        private const string QueuePolicyName = "RemoteHostQueue";

        /// <summary>
        /// The mobile API names no manufacturer: its identifications are those of manufacturer 0,
        /// which the server's data manager accepts where its cloud knows that manufacturer.
        /// </summary>
        private const int NoManufacturer = 0;

        /// <summary>
        /// The event the remote host's clients get for a notification about a patient
        /// (its NotificationManager's PatientNotificationEvent; parameter "patientId;category;message").
        /// </summary>
        private const int PatientNotificationEvent = 5;

        /// <summary>
        /// Guards the four collections below. Relay calls are made outside it, so a slow remote
        /// host never holds it.
        /// </summary>
        private readonly object _lock = new object();
        private readonly string _remoteHostsFile;
        /// <summary>
        /// Read once in the constructor. Every change rewrites the whole file under the lock, so
        /// the file and the list stay in step.
        /// </summary>
        private readonly List<RemoteHostConfiguration> _remoteHosts;
        /// <summary>
        /// Appended to and never replaced, so one host may have several infos;
        /// GetLocalRemoteHostInfo takes the latest.
        /// </summary>
        private readonly List<LocalRemoteHostInfo> _remoteHostInfos = new List<LocalRemoteHostInfo>();
        /// <summary>
        /// One state per host id; a newer state overwrites the older one. It is held only in
        /// memory.
        /// </summary>
        private readonly Dictionary<Guid, ConnectionStatus> _connectionStates = new Dictionary<Guid, ConnectionStatus>();
        /// <summary>
        /// Keyed by chunk id and held only in memory, so chunks do not survive an application
        /// restart.
        /// </summary>
        private readonly Dictionary<Guid, DataChunk> _dataChunks = new Dictionary<Guid, DataChunk>();
        private readonly RemoteHostRelay _relay;

        public BusinessManager()
        {
            _remoteHostsFile = Path.Combine(AppDataFolder, "RemoteHosts.json");
            // Without the file the app starts with no provisioned hosts, and the first
            // NewRemoteHostConfig creates the file.
            _remoteHosts = File.Exists(_remoteHostsFile)
                ? JsonConvert.DeserializeObject<List<RemoteHostConfiguration>>(File.ReadAllText(_remoteHostsFile))
                : new List<RemoteHostConfiguration>();
            int seconds;
            // The relay timeout comes from appSettings. "45" gives 45 seconds; a missing or
            // non-integer value such as "abc" gives 30.
            _relay = new RemoteHostRelay(TimeSpan.FromSeconds(int.TryParse(ConfigurationManager.AppSettings[RelayTimeoutSecondsSetting], out seconds) ? seconds : 30));
        }

        /// <summary>
        /// The application's App_Data (the folder of this assembly's parent outside ASP.NET).
        /// </summary>
        internal static string AppDataFolder
        {
            get
            {
                // HttpRuntime.AppDomainAppPath is null outside ASP.NET hosting, hence the
                // fallback. CreateDirectory does nothing when the folder exists, so every read
                // ensures it is there.
                string folder = Path.Combine(HttpRuntime.AppDomainAppPath ?? AppDomain.CurrentDomain.BaseDirectory, "App_Data");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        #region provisioning

        /// <summary>
        /// Fails before anything is stored when no namespace is configured. Otherwise it creates a
        /// new host with a random id and queue key and saves it at once.
        /// </summary>
        public RemoteHostConfiguration NewRemoteHostConfig(NewRemoteHostRequest request)
        {
            string sbName = ConfigurationManager.AppSettings[ServiceBusNamespaceSetting];
            if (string.IsNullOrEmpty(sbName))
                throw new NoahException("No Service Bus namespace is set (" + ServiceBusNamespaceSetting + ").");
            var config = new RemoteHostConfiguration
            {
                RemoteHostID = Guid.NewGuid(),
                Name = request.Name,
                SbName = sbName,
                SbQueueName = QueuePolicyName,
                QueueKey = NewKey()
            };
            // The "N" format writes the guid as 32 hex digits without dashes, so the queue name is
            // "remotehost-" followed by those digits.
            config.QueueName = "remotehost-" + config.RemoteHostID.ToString("N");
            // Adding and saving happen under one lock, so a concurrent provisioning or delete
            // cannot write a list that lacks this host.
            lock (_lock)
            {
                _remoteHosts.Add(config);
                SaveRemoteHosts();
            }
            log.InfoFormat("BusinessManager: remote host {0} ({1}) provisioned", config.RemoteHostID, config.Name);
            return config;
        }

        /// <summary>
        /// Returns null for an unknown id, which Invoke turns into an exception.
        /// </summary>
        public RemoteHostConfiguration GetRemoteHostConfig(Guid remoteHostID)
        {
            lock (_lock)
                return _remoteHosts.FirstOrDefault(h => h.RemoteHostID == remoteHostID);
        }

        public bool DeleteRemoteHostConfig(Guid remoteHostID)
        {
            lock (_lock)
            {
                // Removes every entry with that id. When none matches, it returns false without
                // rewriting the file.
                if (_remoteHosts.RemoveAll(h => h.RemoteHostID == remoteHostID) == 0)
                    return false;
                SaveRemoteHosts();
                return true;
            }
        }

        /// <summary>
        /// Called only while _lock is held. It replaces the file's content with the whole list.
        /// </summary>
        private void SaveRemoteHosts()
        {
            File.WriteAllText(_remoteHostsFile, JsonConvert.SerializeObject(_remoteHosts));
        }

        private static string NewKey()
        {
            // Thirty-two bytes from the cryptographic random generator, encoded as a 44-character
            // base64 string.
            var bytes = new byte[32];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(bytes);
            return Convert.ToBase64String(bytes);
        }

        #endregion

        #region relay

        /// <summary>
        /// Every relayed call goes through here. An id that was not provisioned throws
        /// NoahException before the relay is contacted; otherwise the member's JSON answer is
        /// returned as it came.
        /// </summary>
        private JToken Invoke(Guid remoteHostID, string member, params object[] arguments)
        {
            RemoteHostConfiguration host = GetRemoteHostConfig(remoteHostID);
            if (host == null)
                throw new NoahException("The remote host " + remoteHostID + " is not known.");
            return _relay.Invoke(host, member, arguments);
        }

        /// <summary>
        /// The remote host of the request being served, for the members that take no context.
        /// </summary>
        private static Guid RequestRemoteHostID
        {
            get
            {
                // A missing header, or no HTTP context (outside a request), yields null. TryParse
                // then fails and the request is rejected.
                string header = HttpContext.Current != null ? HttpContext.Current.Request.Headers[Constant.RemoteHostIDHeader] : null;
                Guid id;
                if (!Guid.TryParse(header, out id))
                    throw new NoahException("No '" + Constant.RemoteHostIDHeader + "' header provided.");
                return id;
            }
        }

        /// <summary>
        /// Returns rather than throws, so callers write "throw NotServed(...)" and the compiler
        /// sees the method end.
        /// </summary>
        private static NoahException NotServed(string member)
        {
            return new NoahException(member + ": the remote host's data manager has no member for it.");
        }

        /// <summary>
        /// The server's data contracts (NoahPatientModel, NoahActionModel): their dates as strings.
        /// </summary>
        private static JObject ToNoahPatient(Patient p)
        {
            // A null birth date becomes JSON null. Other dates use the invariant round-trip form,
            // such as 1980-05-01T00:00:00.0000000.
            return new JObject { ["Id"] = p.Id, ["PatientGuid"] = p.PatientGuid, ["FirstName"] = p.FirstName, ["LastName"] = p.LastName, ["BirthDate"] = p.BirthDate == null ? null : p.BirthDate.Value.ToString("o", CultureInfo.InvariantCulture) };
        }

        private static JObject ToNoahAction(int patientId, int actionId, Action a, DateTime? createDate)
        {
            // The create date is chosen in order: the explicit createDate, then the action's own
            // CreateDate, then now when that is DateTime.MinValue (never set).
            return new JObject
            {
                ["PatientId"] = patientId, ["Id"] = actionId, ["SessionId"] = a.SessionId, ["DataTypeCode"] = a.DataTypeCode, ["DataFormat"] = a.DataFormat,
                ["Description"] = a.Description, ["CreateDate"] = (createDate ?? (a.CreateDate == DateTime.MinValue ? DateTime.Now : a.CreateDate)).ToString("o", CultureInfo.InvariantCulture)
            };
        }

        /// <summary>
        /// A patient of the data manager's patient queries (Noah4Patient).
        /// </summary>
        private static Patient FromNoah4Patient(JToken p)
        {
            DateTime birthDate = (DateTime)p["BirthDate"];
            // The data manager's DateTime.MinValue birth date means "none" and maps to null.
            return new Patient { Id = (int)p["ID"], PatientGuid = (Guid)p["PatientGUID"], FirstName = (string)p["FirstName"], LastName = (string)p["LastName"], BirthDate = birthDate == DateTime.MinValue ? (DateTime?)null : birthDate };
        }

        /// <summary>
        /// A page of the patients whose number or names hold the text (all for none); a page size
        /// of 0 asks for the data manager's default page, counted as it comes.
        /// </summary>
        private PatientSearch FindPatients(IdentityContext context, string searchText, int page, int pageSize)
        {
            // Page 2 with page size 20 gives Skip 40, Take 20. Page size 0 gives Skip 0, Take 0,
            // which is passed on as the default page.
            var query = new JObject { ["SearchText"] = searchText, ["Skip"] = page * pageSize, ["Take"] = pageSize };
            // An answer that is not an array becomes an empty list, not an error.
            List<Patient> patients = (Invoke(context.RemoteHostID, "GetNoah4Patients", query, null) as JArray ?? new JArray()).Select(FromNoah4Patient).ToList();
            // With page size 0 the count is the number of rows received, which saves a second call
            // to the remote host.
            int total = pageSize == 0 ? patients.Count : (int)Invoke(context.RemoteHostID, "GetNoah4PatientsCountAsync", query);
            return new PatientSearch { Patients = patients, Page = page, PageSize = pageSize, TotalCount = total };
        }

        private static T As<T>(JToken token)
        {
            // A missing value or JSON null gives default(T): null for the model classes, 0 for
            // value types.
            return token == null || token.Type == JTokenType.Null ? default(T) : token.ToObject<T>();
        }

        private static Patient ToPatient(JToken model)
        {
            return As<Patient>(model);
        }

        private static Session ToSession(JToken model)
        {
            return As<Session>(model);
        }

        private static Action ToAction(JToken model)
        {
            return As<Action>(model);
        }

        private static Action ToAction(JToken model, int patientId)
        {
            Action action = ToAction(model);
            if (action != null)
                action.PatientId = patientId;
            return action;
        }

        private Action PutAction(IdentityContext context, int patientId, int actionId, Action action, DateTime? createDate)
        {
            // Session id 0 means the action has no session yet, so one is created for the patient
            // first.
            if (action.SessionId == 0)
            {
                // a new action of the patient comes in a session of its own; PutSession answers with its ref session
                var session = new JObject { ["m_intN_PatientID"] = patientId, ["CreateDate"] = createDate ?? DateTime.Now };
                Session created = ToSession((Invoke(context.RemoteHostID, "PutSession", session) as JArray ?? new JArray()).FirstOrDefault());
                // An empty PutSession answer leaves the session id 0, and the action is put with
                // it.
                action.SessionId = created != null ? created.Id : 0;
            }
            // PutAction answers with its ref action
            JToken result = Invoke(context.RemoteHostID, "PutAction", ToNoahAction(patientId, actionId, action, createDate),
                action.Data == null ? null : Convert.FromBase64String(action.Data), null, false, null, false, null);
            // The answer may be an array of out values or a single object. An empty answer still
            // returns an Action carrying the patient id.
            Action saved = ToAction(result is JArray ? result.FirstOrDefault() : result) ?? new Action();
            saved.PatientId = patientId;
            return saved;
        }

        #endregion

        #region members without a remote host context

        public List<T> GetObjectList<T>()
        {
            // ActionConverter is the only type served. Any other T throws before the remote host
            // is asked.
            if (typeof(T) != typeof(ActionConverter))
                throw NotServed("GetObjectList<" + typeof(T).Name + ">");
            // the converters the server serves (those it can convert both ways)
            var converters = Invoke(RequestRemoteHostID, RemoteHostRelay.ServerActionConverterMember + "get_Converters") as JArray ?? new JArray();
            // Each converter's AssemblyInstance becomes its Name, and its short codes become ints.
            return converters.Select(c => (T)(object)new ActionConverter
            {
                Name = (string)c["AssemblyInstance"], DataTypeCode = (int)c["ItemDataTypeCode"], FromFormat = (int)c["ItemConverterCodeFrom"], ToFormat = (int)c["ItemConverterCodeTo"]
            }).ToList();
        }

        public List<AppPermission> GetMobileAppPermissions(MobileModule module)
        {
            // A null answer gives an empty list.
            return As<List<AppPermission>>(Invoke(RequestRemoteHostID, "GetAppPermissionsAsync")) ?? new List<AppPermission>();
        }

        public List<AppPermission> GetMobileAppRequiredFields(MobileModule module)
        {
            // Derived from the permissions, so it costs the same single call to the remote host.
            return GetMobileAppPermissions(module).Where(p => p.Required).ToList();
        }

        /// <summary>
        /// The app goes to the remote host's mobile apps under its id (their module id).
        /// </summary>
        public void RegisterApps(AppRegInfo appsRegistration)
        {
            var app = new JObject { ["ModuleID"] = appsRegistration.Id, ["Name"] = appsRegistration.Name, ["MobileAppType"] = (int)appsRegistration.AppType, ["Version"] = appsRegistration.Version };
            // A host id in the registration takes precedence. Guid.Empty falls back to the request
            // header.
            Invoke(appsRegistration.RemoteHostID != Guid.Empty ? appsRegistration.RemoteHostID : RequestRemoteHostID, RemoteHostRelay.AppPermissionsManagerMember + "RegisterApp", app);
        }

        public void UnRegisterApps(int id)
        {
            Invoke(RequestRemoteHostID, RemoteHostRelay.AppPermissionsManagerMember + "UnRegisterApp", id);
        }

        public void AuditLog(string logEntry)
        {
            // The entry is stamped with this app's local time, not the remote host's.
            Invoke(RequestRemoteHostID, "HIPAALogAddRecAsync", new JObject { ["Time"] = DateTime.Now, ["Event"] = logEntry });
        }

        public void SaveConnectionStatus(ConnectionStatus connectionStatus)
        {
            // Replaces any earlier state of the same host.
            lock (_lock)
                _connectionStates[connectionStatus.RemoteHostID] = connectionStatus;
        }

        public void SaveDataChunk(DataChunk dataChunk, string identity)
        {
            lock (_lock)
                _dataChunks[dataChunk.Id] = dataChunk;
            log.InfoFormat("BusinessManager: data chunk {0} saved by '{1}'", dataChunk.Id, identity);
        }

        public string GetDataChunk(Guid id)
        {
            DataChunk chunk;
            lock (_lock)
                if (!_dataChunks.TryGetValue(id, out chunk))
                    throw new NoahException("No data chunk " + id + ".");
            return chunk.Data ?? string.Empty;
        }

        public bool IsNameAvailable(string name, int id, int typeId)
        {
            // Only the name is passed to the remote host's data manager, whose answer is read as a
            // bool.
            return (bool)Invoke(RequestRemoteHostID, RemoteHostRelay.ServerDataManagerMember + "IsHostNameAvailable", name);
        }

        public List<Manufacturer> GetAllManufacturers()
        {
            var manufacturers = Invoke(RequestRemoteHostID, "GetManufacturersAsync") as JArray ?? new JArray();
            // The manufacturer's Id is returned as its Code.
            return manufacturers.Select(m => new Manufacturer { Code = (int)m["Id"], Name = (string)m["Name"] }).ToList();
        }

        /// <summary>
        /// The host name of the server's mobile configuration; its port as its remote host info says.
        /// </summary>
        public NoahServerSettings GetNoahServerSettings()
        {
            // The header is read once, so both lookups use the same host.
            Guid remoteHostID = RequestRemoteHostID;
            JToken mobileCnf = Invoke(remoteHostID, RemoteHostRelay.ServerDataManagerMember + "GetMobileCnf");
            LocalRemoteHostInfo info = GetLocalRemoteHostInfo(remoteHostID);
            // Without a mobile configuration the server name is null, and without a stored host
            // info the port is 0.
            return new NoahServerSettings { ServerName = mobileCnf == null ? null : (string)mobileCnf["HostName"], ServerPort = info != null ? info.Port : 0 };
        }

        public User GetCurrentUser()
        {
            // The thread's principal is used unless the HTTP context has a user, whose name then
            // wins.
            string userName = Thread.CurrentPrincipal.Identity.Name;
            if (HttpContext.Current != null && HttpContext.Current.User != null)
                userName = HttpContext.Current.User.Identity.Name;
            User user = As<User>(Invoke(RequestRemoteHostID, "GetUserAsync", userName));
            if (user == null)
                throw new NoahException("The remote host has no user " + userName + ".");
            // The user name is set from the caller's identity, not from the remote host's answer.
            user.UserName = userName;
            return user;
        }

        public LocalRemoteHostInfo GetLocalRemoteHostInfo(Guid remoteHostID)
        {
            lock (_lock)
                return _remoteHostInfos.LastOrDefault(i => i.RemoteHostID == remoteHostID);
        }

        public void AddLocalRemoteHostInfo(LocalRemoteHostInfo remoteHostInfo)
        {
            lock (_lock)
                _remoteHostInfos.Add(remoteHostInfo);
        }

        #endregion

        #region patients, sessions, actions

        public Patient NewPatient(IdentityContext context, Patient patient)
        {
            // Clears any id the caller sent, then uses the same put as an update.
            patient.Id = 0;
            return UpdatePatient(context, patient);
        }

        public Patient UpdatePatient(IdentityContext context, Patient patient)
        {
            return ToPatient(Invoke(context.RemoteHostID, "PutPatientAsync", ToNoahPatient(patient)));
        }

        public IEnumerable<Patient> GetPatients(IdentityContext context)
        {
            // Page 0 with size 0 asks for the data manager's default page, and no count call is
            // made.
            return FindPatients(context, null, 0, 0).Patients;
        }

        public PatientSearch GetPatients(IdentityContext context, string searchText)
        {
            return FindPatients(context, searchText, 0, 0);
        }

        public PatientSearch GetPatients(IdentityContext context, string searchText, int page, int pageSize)
        {
            return FindPatients(context, searchText, page, pageSize);
        }

        /// <summary>
        /// The remote host's patients changed since the filter's time, a page of them.
        /// </summary>
        public PatientSearch GetUpdatedPatients(IdentityContext context, UpdatedPatientsSearchFilter filter)
        {
            // Every patient is fetched and filtered here by LastModifiedDate. A patient changed
            // exactly at UpdatedSince is included.
            List<Patient> updated = (Invoke(context.RemoteHostID, "GetNoah4Patients", new JObject(), null) as JArray ?? new JArray())
                .Where(p => (DateTime)p["LastModifiedDate"] >= filter.UpdatedSince).Select(FromNoah4Patient).ToList();
            // Paging is done here. With 45 updated patients, PageSize 20 and Page 2, Skip 40
            // returns 5 patients with TotalCount 45. A PageSize of 0 or less returns them all on
            // one page.
            int pageSize = filter.PageSize > 0 ? filter.PageSize : updated.Count;
            return new PatientSearch { Patients = updated.Skip(filter.Page * pageSize).Take(pageSize).ToList(), Page = filter.Page, PageSize = filter.PageSize, TotalCount = updated.Count };
        }

        public string AddPatientIdentification(IdentityContext context, int patientId, string identification)
        {
            Invoke(context.RemoteHostID, "PutPatientIdentificationAsync", patientId, NoManufacturer, identification);
            // Returns the identification it was given, not an answer from the remote host.
            return identification;
        }

        public string DeletePatientIdentification(IdentityContext context, int patientId, string identification)
        {
            Invoke(context.RemoteHostID, "DeletePatientIdentificationAsync", patientId, NoManufacturer, identification);
            return identification;
        }

        public PatientSearch GetPatientsFromIdentification(IdentityContext context, string identification, int page, int pageSize)
        {
            // Paging is done here, and each patient on the page costs one more call. A page size
            // of 0 gives an empty page while TotalCount still counts every id.
            int[] ids = As<int[]>(Invoke(context.RemoteHostID, "GetPatientFromIdentificationAsync", identification, NoManufacturer)) ?? new int[0];
            return new PatientSearch
            {
                Patients = ids.Skip(page * pageSize).Take(pageSize).Select(id => GetPatient(context, id)).ToList(),
                Page = page,
                PageSize = pageSize,
                TotalCount = ids.Length
            };
        }

        public Patient GetPatient(IdentityContext context, int patientId)
        {
            return ToPatient(Invoke(context.RemoteHostID, "GetPatientAsync", patientId));
        }

        public IEnumerable<Session> GetSessions(IdentityContext context, int patientId)
        {
            return (Invoke(context.RemoteHostID, "GetSessionsAsync", patientId) as JArray ?? new JArray()).Select(ToSession).ToList();
        }

        public Session GetSession(IdentityContext context, int patientId, int sessionId)
        {
            // a session that is not the route patient's is answered as an unknown one is
            Session session = ToSession(Invoke(context.RemoteHostID, "GetSessionAsync", sessionId));
            // A session of another patient returns null, like an unknown session.
            return session != null && session.PatientId == patientId ? session : null;
        }

        public IEnumerable<Action> GetActions(IdentityContext context, int patientId, int sessionId)
        {
            // Throws before fetching the actions when the session is unknown or belongs to another
            // patient.
            if (GetSession(context, patientId, sessionId) == null)
                throw new NoahException("No session " + sessionId + " of patient " + patientId + ".");
            return (Invoke(context.RemoteHostID, "GetActionsAsync", sessionId) as JArray ?? new JArray()).Select(a => ToAction(a, patientId)).ToList();
        }

        public Action GetAction(IdentityContext context, int patientId, int sessionId, int actionId, int? format)
        {
            Action action = ToAction(Invoke(context.RemoteHostID, "GetActionAsync", actionId), patientId);
            // The action's own session is checked against the patient, so an action of another
            // patient is answered as unknown.
            if (action != null && GetSession(context, patientId, action.SessionId) == null)
                action = null;
            // Without a format, the action is returned without its data.
            if (format == null || action == null)
                return action;
            // with a format: its data, which the server keeps in the action's own format, converted
            // by the server's converters along its data type's formats
            // GetActionData answers with its out public and private data
            action.Data = (string)(Invoke(context.RemoteHostID, "GetActionData", actionId, null, null) as JArray ?? new JArray()).FirstOrDefault();
            // When the requested format equals the stored one, the stored data is returned
            // unconverted.
            if (format != action.DataFormat)
            {
                // Passes the data type and the from and to formats, such as the stored format to
                // 500, with the stored data.
                JToken converted = Invoke(context.RemoteHostID, RemoteHostRelay.ServerActionConverterMember + "Convert", action.DataTypeCode, action.DataFormat, format, action.Data);
                // data that no converter changed is not relabelled
                if (converted == null || converted.Type == JTokenType.Null || (string)converted == action.Data)
                    throw new NoahException("The remote host has no converter of the action's data from format " + action.DataFormat + " to " + format + ".");
                action.Data = (string)converted;
                // The format is changed only after the data has been converted.
                action.DataFormat = format.Value;
            }
            return action;
        }

        public Action NewAction(IdentityContext context, int patientId, Action action, string createDate)
        {
            // The date is parsed with the invariant culture. Null or empty leaves the date to
            // PutAction, and an unparseable date throws FormatException.
            return PutAction(context, patientId, 0, action, string.IsNullOrEmpty(createDate) ? (DateTime?)null : DateTime.Parse(createDate, CultureInfo.InvariantCulture));
        }

        public Action NewAction(IdentityContext context, Guid patientGuid, Action action)
        {
            // The patient is looked up by guid only to get its numeric id for PutAction.
            Patient patient = ToPatient(Invoke(context.RemoteHostID, "GetPatientAsync", patientGuid));
            if (patient == null)
                throw new NoahException("No patient " + patientGuid + ".");
            return PutAction(context, patient.Id, 0, action, null);
        }

        public Action UpdateAction(IdentityContext context, int patientId, int sessionId, int actionId, Action action)
        {
            // The route's session id overrides the body's. A route session id of 0 would make
            // PutAction create a new session.
            action.SessionId = sessionId;
            return PutAction(context, patientId, actionId, action, null);
        }

        public IEnumerable<Action> GetFilteredActions(IdentityContext context, int patientId, ActionFilter filter)
        {
            // A null filter or null codes sends an empty DataTypes list.
            var noahFilter = new JObject { ["DataTypes"] = new JArray((filter != null && filter.DataTypeCodes != null ? filter.DataTypeCodes : new List<int>()).ToArray()) };
            return (Invoke(context.RemoteHostID, "GetActionsAsync", patientId, noahFilter) as JArray ?? new JArray()).Select(a => ToAction(a, patientId)).ToList();
        }

        public IEnumerable<Action> GetActionsForPatient(IdentityContext context, int patientId)
        {
            // Same as GetFilteredActions with no filter.
            return GetFilteredActions(context, patientId, null);
        }

        /// <summary>
        /// The actions of the remote host's patients changed since the filter's time, a page of them.
        /// </summary>
        public ActionSearch GetUpdatedActions(IdentityContext context, UpdatedActionsSearchFilter filter)
        {
            var updated = new List<Action>();
            // One call for the patients, then one per patient for its actions. Each action is
            // filtered here by LastModifiedDate, with UpdatedSince included.
            foreach (Patient patient in FindPatients(context, null, 0, 0).Patients)
                updated.AddRange((Invoke(context.RemoteHostID, "GetActionsAsync", patient.Id, new JObject { ["DataTypes"] = new JArray() }) as JArray ?? new JArray())
                    .Where(a => (DateTime)a["LastModifiedDate"] >= filter.UpdatedSince).Select(a => ToAction(a, patient.Id)));
            // Same paging as GetUpdatedPatients: a PageSize of 0 or less gives one page, and
            // TotalCount counts every updated action.
            int pageSize = filter.PageSize > 0 ? filter.PageSize : updated.Count;
            return new ActionSearch { Actions = updated.Skip(filter.Page * pageSize).Take(pageSize).ToList(), Page = filter.Page, PageSize = filter.PageSize, TotalCount = updated.Count };
        }

        public FastView GetFastView(IdentityContext context, int patientId, int sessionId, int actionId)
        {
            // GetFastView answers with its out fast view
            JToken fastView = (Invoke(context.RemoteHostID, "GetFastView", actionId, null) as JArray ?? new JArray()).FirstOrDefault();
            // An empty or null answer means the action has no fast view, and null is returned.
            if (fastView == null || fastView.Type == JTokenType.Null)
                return null;
            return new FastView { ActionId = actionId, Data = (string)fastView["Data"] };
        }

        /// <summary>
        /// The action is put again with its data as it is and the new fast view.
        /// </summary>
        public FastView UpdateFastView(IdentityContext context, int patientId, int sessionId, int actionId, FastView fastView)
        {
            // The stored action is sent back as the remote host returned it.
            JToken action = Invoke(context.RemoteHostID, "GetActionAsync", actionId);
            if (action == null || action.Type == JTokenType.Null)
                throw new NoahException("No action " + actionId + ".");
            // Element 0 is the public data and element 1 the private data. Missing elements go as
            // null.
            var data = Invoke(context.RemoteHostID, "GetActionData", actionId, null, null) as JArray ?? new JArray();
            var noahFastView = new JObject { ["CreateDate"] = DateTime.Now.ToString("o", CultureInfo.InvariantCulture), ["LastModifiedDate"] = DateTime.Now.ToString("o", CultureInfo.InvariantCulture), ["Data"] = fastView.Data };
            // The flag true goes with the new fast view, stamped with this app's current time.
            Invoke(context.RemoteHostID, "PutAction", action, data.ElementAtOrDefault(0), data.ElementAtOrDefault(1), true, noahFastView, false, null);
            // The fast view is read back, so the result reflects what the remote host stored.
            return GetFastView(context, patientId, sessionId, actionId);
        }

        /// <summary>
        /// The notification goes to the remote host's connected clients as an event about the
        /// patient; one of a category that the remote host does not have is not sent.
        /// </summary>
        public NotificationResponse NewNotification(IdentityContext context, Guid patientGuid, Notification notification)
        {
            // The patient is looked up by guid, because the event's parameter carries its numeric
            // id.
            Patient patient = ToPatient(Invoke(context.RemoteHostID, "GetPatientAsync", patientGuid));
            if (patient == null)
                throw new NoahException("No patient " + patientGuid + ".");
            List<string> categories = As<List<string>>(Invoke(context.RemoteHostID, RemoteHostRelay.NotificationManagerMember + "get_NotificationCategories")) ?? new List<string>();
            // The category check is exact and case-sensitive (List.Contains). An unknown category
            // returns Sent false without notifying anyone.
            if (!categories.Contains(notification.Category))
                return new NotificationResponse { Sent = false, Message = "The remote host has no notification category '" + notification.Category + "'." };
            // Patient 12, category "Reminder" and message "Hello" give the parameter
            // "12;Reminder;Hello".
            Invoke(context.RemoteHostID, RemoteHostRelay.NotificationManagerMember + "Notify",
                new JObject { ["EventType"] = PatientNotificationEvent, ["Param4"] = patient.Id + ";" + notification.Category + ";" + notification.Message });
            // Sent is true once Notify returns without throwing.
            return new NotificationResponse { Sent = true, Message = notification.Message };
        }

        public IEnumerable<string> GetNotificationCategories()
        {
            // A null answer gives an empty list.
            return As<List<string>>(Invoke(RequestRemoteHostID, RemoteHostRelay.NotificationManagerMember + "get_NotificationCategories")) ?? new List<string>();
        }

        #endregion
    }
}
