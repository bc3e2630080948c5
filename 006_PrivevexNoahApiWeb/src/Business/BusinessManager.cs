using System;
using System.Collections.Generic;
using System.Configuration;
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
        private const string QueuePolicyName = "RemoteHostQueue";

        private readonly object _lock = new object();
        private readonly string _remoteHostsFile;
        private readonly List<RemoteHostConfiguration> _remoteHosts;
        private readonly List<LocalRemoteHostInfo> _remoteHostInfos = new List<LocalRemoteHostInfo>();
        private readonly Dictionary<Guid, ConnectionStatus> _connectionStates = new Dictionary<Guid, ConnectionStatus>();
        private readonly Dictionary<Guid, DataChunk> _dataChunks = new Dictionary<Guid, DataChunk>();
        private readonly RemoteHostRelay _relay;

        public BusinessManager()
        {
            _remoteHostsFile = Path.Combine(AppDataFolder, "RemoteHosts.json");
            _remoteHosts = File.Exists(_remoteHostsFile)
                ? JsonConvert.DeserializeObject<List<RemoteHostConfiguration>>(File.ReadAllText(_remoteHostsFile))
                : new List<RemoteHostConfiguration>();
            int seconds;
            _relay = new RemoteHostRelay(TimeSpan.FromSeconds(int.TryParse(ConfigurationManager.AppSettings[RelayTimeoutSecondsSetting], out seconds) ? seconds : 30));
        }

        /// <summary>
        /// The application's App_Data (the folder of this assembly's parent outside ASP.NET).
        /// </summary>
        internal static string AppDataFolder
        {
            get
            {
                string folder = Path.Combine(HttpRuntime.AppDomainAppPath ?? AppDomain.CurrentDomain.BaseDirectory, "App_Data");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        #region provisioning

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
            config.QueueName = "remotehost-" + config.RemoteHostID.ToString("N");
            lock (_lock)
            {
                _remoteHosts.Add(config);
                SaveRemoteHosts();
            }
            log.InfoFormat("BusinessManager: remote host {0} ({1}) provisioned", config.RemoteHostID, config.Name);
            return config;
        }

        public RemoteHostConfiguration GetRemoteHostConfig(Guid remoteHostID)
        {
            lock (_lock)
                return _remoteHosts.FirstOrDefault(h => h.RemoteHostID == remoteHostID);
        }

        public bool DeleteRemoteHostConfig(Guid remoteHostID)
        {
            lock (_lock)
            {
                if (_remoteHosts.RemoveAll(h => h.RemoteHostID == remoteHostID) == 0)
                    return false;
                SaveRemoteHosts();
                return true;
            }
        }

        private void SaveRemoteHosts()
        {
            File.WriteAllText(_remoteHostsFile, JsonConvert.SerializeObject(_remoteHosts));
        }

        private static string NewKey()
        {
            var bytes = new byte[32];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(bytes);
            return Convert.ToBase64String(bytes);
        }

        #endregion

        #region relay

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
                string header = HttpContext.Current != null ? HttpContext.Current.Request.Headers[Constant.RemoteHostIDHeader] : null;
                Guid id;
                if (!Guid.TryParse(header, out id))
                    throw new NoahException("No '" + Constant.RemoteHostIDHeader + "' header provided.");
                return id;
            }
        }

        private static NoahException NotServed(string member)
        {
            return new NoahException(member + ": the remote host's data manager has no member for it.");
        }

        private static JObject ToNoahPatient(Patient p)
        {
            return new JObject { ["m_intN_PatientID"] = p.Id, ["PatientGuid"] = p.PatientGuid, ["FirstName"] = p.FirstName, ["LastName"] = p.LastName, ["DateOfBirth"] = p.BirthDate };
        }

        private static JObject ToNoahAction(int patientId, int actionId, Action a, DateTime? createDate)
        {
            return new JObject
            {
                ["ActionID"] = actionId, ["SessionID"] = a.SessionId, ["DataType"] = a.DataTypeCode, ["DataFmtStd"] = a.DataFormat,
                ["Description"] = a.Description, ["ActionDate"] = createDate ?? (a.CreateDate == DateTime.MinValue ? DateTime.Now : a.CreateDate)
            };
        }

        private static T As<T>(JToken token)
        {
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

        private Action PutAction(IdentityContext context, int patientId, int actionId, Action action, DateTime? createDate)
        {
            if (action.SessionId == 0)
            {
                // a new action of the patient comes in a session of its own; PutSession answers with its ref session
                var session = new JObject { ["m_intN_PatientID"] = patientId, ["CreateDate"] = createDate ?? DateTime.Now };
                Session created = ToSession((Invoke(context.RemoteHostID, "PutSession", session) as JArray ?? new JArray()).FirstOrDefault());
                action.SessionId = created != null ? created.Id : 0;
            }
            // PutAction answers with its ref action
            JToken result = Invoke(context.RemoteHostID, "PutAction", ToNoahAction(patientId, actionId, action, createDate),
                action.Data == null ? null : Convert.FromBase64String(action.Data), null, false, null, false, null);
            Action saved = ToAction(result is JArray ? result.FirstOrDefault() : result) ?? new Action();
            saved.PatientId = patientId;
            return saved;
        }

        #endregion

        #region members without a remote host context

        public List<T> GetObjectList<T>()
        {
            throw NotServed("GetObjectList<" + typeof(T).Name + ">");
        }

        public List<AppPermission> GetMobileAppPermissions(MobileModule module)
        {
            return As<List<AppPermission>>(Invoke(RequestRemoteHostID, "GetAppPermissionsAsync")) ?? new List<AppPermission>();
        }

        public List<AppPermission> GetMobileAppRequiredFields(MobileModule module)
        {
            return GetMobileAppPermissions(module).Where(p => p.Required).ToList();
        }

        public void RegisterApps(AppRegInfo appsRegistration)
        {
            throw NotServed(nameof(RegisterApps));
        }

        public void UnRegisterApps(int id)
        {
            throw NotServed(nameof(UnRegisterApps));
        }

        public void AuditLog(string logEntry)
        {
            Invoke(RequestRemoteHostID, "HIPAALogAddRecAsync", new JObject { ["Time"] = DateTime.Now, ["Event"] = logEntry });
        }

        public void SaveConnectionStatus(ConnectionStatus connectionStatus)
        {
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
            throw NotServed(nameof(IsNameAvailable));
        }

        public List<Manufacturer> GetAllManufacturers()
        {
            var manufacturers = Invoke(RequestRemoteHostID, "GetManufacturersAsync") as JArray ?? new JArray();
            return manufacturers.Select(m => new Manufacturer { Code = (int)m["Id"], Name = (string)m["Name"] }).ToList();
        }

        public NoahServerSettings GetNoahServerSettings()
        {
            throw NotServed(nameof(GetNoahServerSettings));
        }

        public User GetCurrentUser()
        {
            string userName = Thread.CurrentPrincipal.Identity.Name;
            if (HttpContext.Current != null && HttpContext.Current.User != null)
                userName = HttpContext.Current.User.Identity.Name;
            User user = As<User>(Invoke(RequestRemoteHostID, "GetUserAsync", userName));
            if (user == null)
                throw new NoahException("The remote host has no user " + userName + ".");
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
            patient.Id = 0;
            return UpdatePatient(context, patient);
        }

        public Patient UpdatePatient(IdentityContext context, Patient patient)
        {
            return ToPatient(Invoke(context.RemoteHostID, "PutPatientAsync", ToNoahPatient(patient)));
        }

        public IEnumerable<Patient> GetPatients(IdentityContext context)
        {
            throw NotServed(nameof(GetPatients));
        }

        public PatientSearch GetPatients(IdentityContext context, string searchText)
        {
            throw NotServed(nameof(GetPatients));
        }

        public PatientSearch GetPatients(IdentityContext context, string searchText, int page, int pageSize)
        {
            throw NotServed(nameof(GetPatients));
        }

        public PatientSearch GetUpdatedPatients(IdentityContext context, UpdatedPatientsSearchFilter filter)
        {
            throw NotServed(nameof(GetUpdatedPatients));
        }

        public string AddPatientIdentification(IdentityContext context, int patientId, string identification)
        {
            Invoke(context.RemoteHostID, "PutPatientIdentificationAsync", patientId, 0, identification);
            return identification;
        }

        public string DeletePatientIdentification(IdentityContext context, int patientId, string identification)
        {
            Invoke(context.RemoteHostID, "DeletePatientIdentificationAsync", patientId, 0, identification);
            return identification;
        }

        public PatientSearch GetPatientsFromIdentification(IdentityContext context, string identification, int page, int pageSize)
        {
            int[] ids = As<int[]>(Invoke(context.RemoteHostID, "GetPatientFromIdentificationAsync", identification, 0)) ?? new int[0];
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
            return ToSession(Invoke(context.RemoteHostID, "GetSessionAsync", sessionId));
        }

        public IEnumerable<Action> GetActions(IdentityContext context, int patientId, int sessionId)
        {
            return (Invoke(context.RemoteHostID, "GetActionsAsync", sessionId) as JArray ?? new JArray()).Select(ToAction).ToList();
        }

        public Action GetAction(IdentityContext context, int patientId, int sessionId, int actionId, int? format)
        {
            if (format != null)
                throw NotServed(nameof(GetAction) + " (format " + format + ")");
            return ToAction(Invoke(context.RemoteHostID, "GetActionAsync", actionId));
        }

        public Action NewAction(IdentityContext context, int patientId, Action action, string createDate)
        {
            return PutAction(context, patientId, 0, action, string.IsNullOrEmpty(createDate) ? (DateTime?)null : DateTime.Parse(createDate, System.Globalization.CultureInfo.InvariantCulture));
        }

        public Action NewAction(IdentityContext context, Guid patientGuid, Action action)
        {
            Patient patient = ToPatient(Invoke(context.RemoteHostID, "GetPatientAsync", patientGuid));
            if (patient == null)
                throw new NoahException("No patient " + patientGuid + ".");
            return PutAction(context, patient.Id, 0, action, null);
        }

        public Action UpdateAction(IdentityContext context, int patientId, int sessionId, int actionId, Action action)
        {
            action.SessionId = sessionId;
            return PutAction(context, patientId, actionId, action, null);
        }

        public IEnumerable<Action> GetFilteredActions(IdentityContext context, int patientId, ActionFilter filter)
        {
            var noahFilter = new JObject { ["DataTypes"] = new JArray((filter != null && filter.DataTypeCodes != null ? filter.DataTypeCodes : new List<int>()).ToArray()) };
            return (Invoke(context.RemoteHostID, "GetActionsAsync", patientId, noahFilter) as JArray ?? new JArray()).Select(ToAction).ToList();
        }

        public IEnumerable<Action> GetActionsForPatient(IdentityContext context, int patientId)
        {
            return GetFilteredActions(context, patientId, null);
        }

        public ActionSearch GetUpdatedActions(IdentityContext context, UpdatedActionsSearchFilter filter)
        {
            throw NotServed(nameof(GetUpdatedActions));
        }

        public FastView GetFastView(IdentityContext context, int patientId, int sessionId, int actionId)
        {
            // GetFastView answers with its out fast view
            JToken fastView = (Invoke(context.RemoteHostID, "GetFastView", actionId, null) as JArray ?? new JArray()).FirstOrDefault();
            if (fastView == null || fastView.Type == JTokenType.Null)
                return null;
            return new FastView { ActionId = actionId, Data = (string)fastView["Data"] };
        }

        public FastView UpdateFastView(IdentityContext context, int patientId, int sessionId, int actionId, FastView fastView)
        {
            throw NotServed(nameof(UpdateFastView));
        }

        public NotificationResponse NewNotification(IdentityContext context, Guid patientGuid, Notification notification)
        {
            throw NotServed(nameof(NewNotification));
        }

        public IEnumerable<string> GetNotificationCategories()
        {
            throw NotServed(nameof(GetNotificationCategories));
        }

        #endregion
    }
}
