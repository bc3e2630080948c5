/*
 * Carries out the business API's requests handed in by reference and puts each result in the
 * request's place. HandleNoahDataWrapper picks one of two Execute methods by the request's type.
 * Those methods, the other handlers and the helpers reach the data manager only through the Data
 * property, and they wait on its async calls synchronously. Patient changes reach the connected
 * clients through SendEvent as PatientUpdatedEvent with the text "patientId;0".
 * UpdateSchemaValidationFiles unpacks a zip into the schema folder and raises the settings' schema
 * version. The ToNoah4, ToPatient and ToAction helpers map between the API's Noah4 objects and the
 * data manager's objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;

using CoreUtil;
using NoahDataObjects;
using NoahServerLib;
using NoahSystemCS_SharedLib;
using Privevex.Noah;
using Privevex.Noah.BusinessAPI;
using log4net;

using DataManager = NoahDatabaseCoreCloud.NoahDatabaseCoreCloud;
using ApiUser = Privevex.Noah.BusinessAPI.User;
using Action = NoahDataObjects.Action;

namespace NoahServerCore
{
    /// <summary>
    /// The server's handler of the business API's requests: each Noah4SystemCommand and each
    /// NoahDataWrapper does what its name says through the server's data manager and its result
    /// takes the request's place. Changes are told to the connected clients unless the command
    /// says SkipSendEvent; SendImportEvent tells them of an import.
    /// </summary>
    public class NoahServerSideManager : ManagerIF, INoahServerSideManager
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(NoahServerSideManager));

        /// <summary>
        /// The event of an ended import (1 is GlobalObjectsManager.GlobalObjectsUpdatedEvent, 2
        /// NotificationManager.PatientUpdatedEvent, 3 ConnectionManager.SelectPatientEvent).
        /// </summary>
        public const int ImportFinishedEvent = 4;

        /// <summary>
        /// The schema files' folder beside the settings when the system names none.
        /// </summary>
        public const string SchemaFolderName = "Schemas";

        /// <summary>
        /// The server's schema folder: the system's, else SchemaFolderName beside the settings.
        /// </summary>
        public static string SchemaFolder
        {
            // GetFullPath makes a relative settings path absolute against the current directory.
            // For a settings path S with no system folder, the result is S\Schemas.
            get { return PRIVEVEX.Noah.CommonUtil.Util.GetSchemaFolderBase() ?? Path.Combine(Path.GetFullPath(ServerSettings.Instance.SettingsPath), SchemaFolderName); }
        }

        /// <summary>
        /// May be null. Data checks it on each use, so a server without a data manager still builds
        /// and only its data requests fail.
        /// </summary>
        private readonly DataManager dataManager;
        /// <summary>
        /// Used without a null check, by the Connection lookup only.
        /// </summary>
        private readonly ConnectionManager connectionManager;
        /// <summary>
        /// Used without a null check, by SendEvent and SendImportEvent.
        /// </summary>
        private readonly NotificationManager notificationManager;

        /// <summary>
        /// Stores the three managers as given and checks none of them here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NoahServerSideManager(DataManager dataManager, ConnectionManager connectionManager, NotificationManager notificationManager)
        {
            this.dataManager = dataManager;
            this.connectionManager = connectionManager;
            this.notificationManager = notificationManager;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object InitializeLifetimeService()
        { return (null); }

        /// <summary>
        /// Every data call goes through this property. Without a data manager, a request fails with
        /// this InvalidOperationException and its message, not with a NullReferenceException.
        /// </summary>
        private DataManager Data
        {
            get
            {
                if (dataManager == null)
                    throw new InvalidOperationException("The server has no data manager (no cloud database in its settings).");
                return dataManager;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void HandleNoahDataWrapper(ref object noahDataWrapper, Guid connectionGuid)
        {
            log.DebugFormat("HandleNoahDataWrapper({0}, {1})", noahDataWrapper, connectionGuid);
            // A system command is tested first. A null request matches neither pattern and reaches
            // the throw at the end, which reports "null".
            if (noahDataWrapper is Noah4SystemCommand command)
            {
                noahDataWrapper = Execute(command);
                return;
            }
            if (noahDataWrapper is NoahDataWrapper wrapper)
            {
                noahDataWrapper = Execute(wrapper, connectionGuid);
                return;
            }
            throw new NotSupportedException("Not a request of the business API: " + (noahDataWrapper == null ? "null" : noahDataWrapper.GetType().FullName));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void HandleNoahDataObjectWrapperInDb(ref object noahDataObjectWrapper, Guid connectionGuid)
        {
            log.DebugFormat("HandleNoahDataObjectWrapperInDb({0}, {1})", noahDataObjectWrapper, connectionGuid);
            // The same variable goes down by reference and then takes the returned value. The
            // caller ends up with the return value, whatever the callee wrote through the
            // reference.
            noahDataObjectWrapper = Data.HandleNoahDataObjectWrapper(ref noahDataObjectWrapper);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void HandleNoahEngineDataObject(ref object noahEngineDataObject)
        {
            // The reference is passed straight through, so anything the configuration interface
            // writes to it reaches the caller.
            Data.CfgDatabaseInterface.HandleNoahEngineDataObject(ref noahEngineDataObject);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object DataAccessNoLogin(object obj)
        {
            // Blocks the calling thread until the data manager's task ends.
            return Data.DataAccessNoLoginAsync(obj).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The files keep their names (folders within the zip included); existing ones are replaced.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int UpdateSchemaValidationFiles(byte[] zipFile)
        {
            ServerSettings settings = ServerSettings.Instance;
            string root = Path.GetFullPath(SchemaFolder);
            // The whole zip sits in memory as the caller's byte array.
            using (var zip = new ZipArchive(new MemoryStream(zipFile), ZipArchiveMode.Read))
            {
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    // Folder entries have an empty Name and hold no file. Their folders appear
                    // anyway through CreateDirectory below.
                    if (entry.Name.Length == 0)
                        continue;
                    // Backslashes become forward slashes so that entries named with Windows
                    // separators still land in subfolders. GetFullPath then resolves any ".."
                    // segments before the check.
                    string target = Path.GetFullPath(Path.Combine(root, entry.FullName.Replace('\\', '/')));
                    // Adding one separator to the trimmed root stops a sibling such as "Schemas2"
                    // from passing as inside "Schemas". An entry "../a.xsd" resolves beside the
                    // folder and throws. Entries extracted before it stay on disk, and the version
                    // is not raised.
                    if (!target.StartsWith(root.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar))
                        throw new InvalidDataException("A schema file outside the schema folder: " + entry.FullName);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    // True overwrites an existing file of the same path.
                    entry.ExtractToFile(target, true);
                }
            }
            // The version rises once per call, even for a zip with no files.
            lock (settings)
                settings.XSDSchemaFilesVersion++;
            settings.Backup();
            log.InfoFormat("UpdateSchemaValidationFiles(): schema files version {0} in {1}", settings.XSDSchemaFilesVersion, root);
            // The new version number, read again from the settings.
            return settings.XSDSchemaFilesVersion;
        }

        #region NoahDataWrapper

        /// <summary>
        /// The business API's own requests: configurations, manufacturers, the connection's user.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object Execute(NoahDataWrapper wrapper, Guid connectionGuid)
        {
            // Null arguments become an empty array. A command that reads args[0] then throws
            // IndexOutOfRangeException.
            object[] args = wrapper.Arguments ?? new object[0];
            switch (wrapper.Command)
            {
                case "GetNoahConfiguration":
                    // "config.default" is the global scope, also used for integrations and
                    // excluded from the names list.
                    return Configuration("config.default");
                case "GetIntegrationConfiguration":
                    // The integration's own properties come first, at level 0. The global ones
                    // follow at level 1, so a name set in both appears twice. For example,
                    // integration X=a and global X=b give X=a at level 0 and X=b at level 1.
                    NoahConfiguration integration = Configuration((string)args[0]);
                    foreach (NoahConfigurationProperty p in Configuration("config.default").Properties)
                        integration.Properties.Add(new NoahConfigurationProperty { Name = p.Name, Value = p.Value, Level = p.Level + 1 });
                    return integration;
                case "GetIntegrationNames":
                    // Every scope but the global one, the table of contents and its signature.
                    return Data.CfgDatabaseInterface.GetConfigurationScopes().Where(s => s != "config.default" && s != NoahDataInterfacesExt.ConfigurationScopeHelper.CONFIG_TOC_SCOPE && s != NoahDataInterfacesExt.ConfigurationScopeHelper.CONFIG_SIG_SCOPE).ToArray();
                case "GetUserName":
                    // Null when the connection is not among the connected clients.
                    return Connection(connectionGuid)?.UserName;
                case "GetCurrentUser":
                    ConnectedClientInfo client = Connection(connectionGuid);
                    if (client == null)
                        return null;
                    // Looks the connection's UserId up in the pre-sign-in user list. An unknown id
                    // gives null.
                    Noah4User user = Users().FirstOrDefault(u => u.ID == client.UserId);
                    return user == null ? null : new ApiUser { UserID = user.ID, UserGUID = user.UserGUID, Initials = user.Initials };
                case "GetPatient":
                    // args[0] must be a boxed Guid. Only the id and the GUID are handed back.
                    Patient patient = Data.GetPatientAsync((Guid)args[0]).GetAwaiter().GetResult();
                    return patient == null ? null : new PatientData { ID = patient.m_intN_PatientID, PatientGUID = patient.PatientGuid };
                case "GetManufacturer":
                    int manufacturerId = (int)args[0];
                    // Fetches every manufacturer and keeps the one with this id.
                    NoahGlobalObjects.Manufacturer known = Data.GetManufacturersAsync().GetAwaiter().GetResult().FirstOrDefault(m => m.Id == manufacturerId);
                    return known == null ? null : Manufacturer(known);
                case "GetManufacturers":
                    // Manufacturer fetches setups once for each manufacturer.
                    return Data.GetManufacturersAsync().GetAwaiter().GetResult().Select(Manufacturer).ToArray();
                case "SaveManufacturerConfig":
                    SaveManufacturerConfig((int)args[0], (ManufacturerConfiguration)args[1]);
                    return null;
            }
            // Also reached by any command name these cases do not spell exactly.
            throw new NotSupportedException("Unknown request of the business API: " + wrapper.Command);
        }

        /// <summary>
        /// A scope's properties from the configuration database's records of the scope (the single
        /// read answers the table of contents only), at level 0; a later record's value wins.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private NoahConfiguration Configuration(string scope)
        {
            var configuration = new NoahConfiguration();
            NoahDataInterfacesExt.CfgScopeValues values;
            // A null result leaves the configuration empty.
            Data.CfgDatabaseInterface.GetAllConfigurationDataByScope(scope, out values);
            if (values != null)
                foreach (NoahDataInterfacesExt.CfgProperty p in values.Children.SelectMany(record => record.Properties))
                {
                    // Removing the name before adding it keeps one entry per name. Records {A=1}
                    // then {A=2} leave only A=2.
                    configuration.Properties.RemoveAll(c => c.Name == p.Name);
                    configuration.Properties.Add(new NoahConfigurationProperty { Name = p.Name, Value = p.Value, Level = 0 });
                }
            return configuration;
        }

        /// <summary>
        /// A manufacturer with its setups as its configuration; a setup without data is a removed key.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Privevex.Noah.Manufacturer Manufacturer(NoahGlobalObjects.Manufacturer manufacturer)
        {
            // A null answer counts as no setups.
            ManufacturerSetup[] setups = Data.GetManufacturerSetupAsync(manufacturer.Id, null).GetAwaiter().GetResult() ?? new ManufacturerSetup[0];
            var configurations = new Dictionary<string, byte[]>();
            // Null data marks a removed key, the form SaveManufacturerConfig writes, so such
            // setups are left out.
            foreach (ManufacturerSetup setup in setups.Where(s => s.SetupData != null))
                configurations[setup.Key] = setup.SetupData;
            return new Privevex.Noah.Manufacturer { ID = manufacturer.Id, Name = manufacturer.Name, Configuration = new ManufacturerConfiguration { Configurations = configurations } };
        }

        /// <summary>
        /// Puts every key of the configuration; keys it no longer holds are put without data.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveManufacturerConfig(int manufacturerId, ManufacturerConfiguration configuration)
        {
            // A null dictionary counts as empty, so every stored key is then put without data.
            Dictionary<string, byte[]> configurations = configuration.Configurations ?? new Dictionary<string, byte[]>();
            var setups = configurations.Select(c => new ManufacturerSetup { ManufacturerID = manufacturerId, Key = c.Key, SetupData = c.Value }).ToList();
            // With stored keys {a, b} and configuration {a, c}, a and c are put with data and b
            // without. All of them go in one Put call.
            foreach (string removed in Data.GetManufacturerSetupKeysAsync(manufacturerId).GetAwaiter().GetResult().Where(k => !configurations.ContainsKey(k)))
                setups.Add(new ManufacturerSetup { ManufacturerID = manufacturerId, Key = removed, SetupData = null });
            Data.PutManufacturerSetupAsync(setups.ToArray()).GetAwaiter().GetResult();
        }

        private ConnectedClientInfo Connection(Guid connectionGuid)
        {
            // A linear search of the connected clients that gives null when none matches.
            return connectionManager.ConnectedClients.FirstOrDefault(c => c.ConnectionGuid == connectionGuid);
        }

        #endregion

        #region Noah4SystemCommand

        /// <summary>
        /// Commands whose data the cloud database does not keep (categories, comments, patient
        /// data, patient groups, the bulk import of a NoahES server) are refused as unknown ones.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object Execute(Noah4SystemCommand command)
        {
            // Each case casts the data to the type it expects. Data of any other type throws
            // InvalidCastException.
            object d = command.Data;
            switch (command.Command)
            {
                case Noah4SystemCommandEnum.GetPatient:
                    // The data may be a patient's GUID or its int id. An unknown patient gives
                    // null through ToNoah4.
                    Patient patient = d is Guid guid ? Data.GetPatientAsync(guid).GetAwaiter().GetResult() : Data.GetPatientAsync((int)d).GetAwaiter().GetResult();
                    return ToNoah4(patient);
                case Noah4SystemCommandEnum.UpdatePatient:
                    Noah4Patient updated = ToNoah4(Data.PutPatientAsync(ToPatient((Noah4Patient)d)).GetAwaiter().GetResult());
                    // The date is the server's local time after the put, not a value read back
                    // from the database.
                    updated.LastModifiedDate = DateTime.Now;
                    // Uses the id the put returned, so a newly stored patient is reported under
                    // its stored id.
                    SendEvent(command, updated.ID);
                    return updated;
                case Noah4SystemCommandEnum.RemovePatient:
                    Data.DeletePatientAsync((int)d).GetAwaiter().GetResult();
                    SendEvent(command, (int)d);
                    return null;
                case Noah4SystemCommandEnum.CreateNewSession:
                    Noah4Session noah4Session = (Noah4Session)d;
                    // Each new session gets a fresh GUID. The id from the request goes in, and
                    // PutSession writes the stored id back through the reference.
                    var session = new Session { m_intN_SessionID = noah4Session.ID, m_intN_PatientID = noah4Session.PatientID, CreateDate = noah4Session.CreateDate, SessionGuid = Guid.NewGuid() };
                    Data.PutSession(ref session);
                    // The request object, with the stored id copied in, is the reply.
                    noah4Session.ID = session.m_intN_SessionID;
                    SendEvent(command, noah4Session.PatientID);
                    return noah4Session;
                case Noah4SystemCommandEnum.GetSessionsXml:
                    return Data.GetSessionsAsync((int)d).GetAwaiter().GetResult().Select(s => new Noah4Session { ID = s.m_intN_SessionID, PatientID = s.m_intN_PatientID, CreateDate = s.CreateDate }).ToArray();
                case Noah4SystemCommandEnum.GetActions:
                    // Actions without their data or fast view.
                    return Data.GetActionsAsync((int)d).GetAwaiter().GetResult().Select(a => ToNoah4(a, false)).ToArray();
                case Noah4SystemCommandEnum.GetSessionActionsId:
                    return Data.GetActionsAsync((int)d).GetAwaiter().GetResult().Select(a => a.ActionID).ToArray();
                case Noah4SystemCommandEnum.GetAction:
                case Noah4SystemCommandEnum.GetCrossMachineAction:
                    // Both commands answer with the action, its data and its fast view.
                    return ToNoah4(Data.GetActionAsync((int)d).GetAwaiter().GetResult(), true);
                case Noah4SystemCommandEnum.CreateNewActionWithGUID:
                    Noah4Action noah4Action = (Noah4Action)d;
                    Action action = ToAction(noah4Action);
                    // The fast view counts as present only when the request holds one.
                    Data.PutAction(ref action, noah4Action.PublicBlob, noah4Action.PrivateBlob, noah4Action.FastView != null, noah4Action.FastView, false, null);
                    noah4Action.ID = action.ActionID;
                    noah4Action.ActionGUID = action.ActionGuid;
                    // The check comes before the session lookup so that a skipped event costs no
                    // lookup. SendEvent checks the flag again.
                    if (!command.SkipSendEvent)
                        SendEvent(command, Data.GetSessionAsync(noah4Action.SessionID).GetAwaiter().GetResult().m_intN_PatientID);
                    return noah4Action;
                case Noah4SystemCommandEnum.GetActionReferenceId:
                    return Data.GetActionReferencesAsync((int)d).GetAwaiter().GetResult();
                case Noah4SystemCommandEnum.UpdateMultipleActionRefs:
                    foreach (Noah4ActionRefs refs in ((Noah4BundledActionRefs)d).Refs)
                    {
                        int[] actionRefs = refs.ActionRefs ?? new int[0];
                        // Without DeleteExisting, the stored references are merged in, and Union
                        // drops duplicates. Stored {1,2} and sent {2,3} give {1,2,3}. With
                        // DeleteExisting the result is {2,3}, and a null list clears them all.
                        if (!refs.DeleteExisting)
                            actionRefs = (Data.GetActionReferencesAsync(refs.ActionID).GetAwaiter().GetResult() ?? new int[0]).Union(actionRefs).ToArray();
                        Data.PutActionReferencesAsync(refs.ActionID, actionRefs).GetAwaiter().GetResult();
                    }
                    return null;
                case Noah4SystemCommandEnum.GetUsers:
                    return Users();
                case Noah4SystemCommandEnum.GetUser:
                case Noah4SystemCommandEnum.GetUserByID:
                    // Both commands search the full user list by id.
                    return Users().FirstOrDefault(u => u.ID == (int)d);
                case Noah4SystemCommandEnum.UpdateUser:
                    // Returns the data manager's answer and sends no event.
                    return Data.PutUserAsync((Noah4User)d).GetAwaiter().GetResult();
                case Noah4SystemCommandEnum.SaveModuleSetupData:
                    Noah4PatientModuleSetupData setup = (Noah4PatientModuleSetupData)d;
                    Data.PutPatientSetupAsync(setup.PatientID, setup.ModuleID, setup.SetupData).GetAwaiter().GetResult();
                    SendEvent(command, setup.PatientID);
                    return null;
                case Noah4SystemCommandEnum.GetPatientModuleSetupDatas:
                    return ModuleSetups((int)d);
                case Noah4SystemCommandEnum.UpdatePatientIdentification:
                    Noah4PatientIdentification identification = (Noah4PatientIdentification)d;
                    Data.PutPatientIdentificationAsync(identification.PatientID, identification.ManufactureID, identification.IdentificationData).GetAwaiter().GetResult();
                    SendEvent(command, identification.PatientID);
                    return null;
                case Noah4SystemCommandEnum.GetPatientExportData:
                    return ExportData((int)d);
                case Noah4SystemCommandEnum.SendImportEvent:
                    Noah4Notification notification = (Noah4Notification)d;
                    // An ended import becomes ImportFinishedEvent with empty text. Any other
                    // notification becomes a patient update for its PatientID. SkipSendEvent is
                    // not consulted here.
                    if (notification.NotificationType == Noah4NotificationTypeEnum.ImportFinished)
                        notificationManager.NotifyAllClients(new NotifyEventArgs(ImportFinishedEvent, ""));
                    else
                        notificationManager.NotifyAllClients(new NotifyEventArgs(NotificationManager.PatientUpdatedEvent, notification.PatientID + ";0"));
                    return null;
            }
            throw new NotSupportedException("Unknown command of the business API: " + command.Command);
        }

        /// <summary>
        /// Tells the connected clients that the patient changed, unless the command says
        /// SkipSendEvent; the server's own changes carry the cookie 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendEvent(Noah4SystemCommand command, int patientId)
        {
            // Patient 17, for example, gives the text "17;0".
            if (!command.SkipSendEvent)
                notificationManager.NotifyAllClients(new NotifyEventArgs(NotificationManager.PatientUpdatedEvent, patientId + ";0"));
        }

        /// <summary>
        /// The database's users, as the data manager hands them out before a sign-in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Noah4User[] Users()
        {
            // The request is an empty Noah4User array, and the answer is cast back to that array
            // type. A null answer becomes an empty array.
            return (Noah4User[])Data.DataAccessNoLoginAsync(new Noah4User[0]).GetAwaiter().GetResult() ?? new Noah4User[0];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Noah4PatientModuleSetupData[] ModuleSetups(int patientId)
        {
            // A null answer counts as no setups. Each setup keeps its module id and data under the
            // given patient.
            return (Data.GetPatientsSetupAsync(patientId, 0).GetAwaiter().GetResult() ?? new PatientSetup[0])
                .Select(s => new Noah4PatientModuleSetupData { PatientID = patientId, ModuleID = s.ModuleID, SetupData = s.Data }).ToArray();
        }

        /// <summary>
        /// The patient, its sessions with their actions (data and references) and its module setups.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private PatientExportData ExportData(int patientId)
        {
            // Costs one session read for each session's actions and one reference read for each
            // action, besides the data reads inside ToNoah4. Comments, categories and
            // identifications are always empty arrays. An unknown patient still has its sessions
            // read.
            return new PatientExportData
            {
                Noah4Patient = ToNoah4(Data.GetPatientAsync(patientId).GetAwaiter().GetResult()),
                Noah4Session = Data.GetSessionsAsync(patientId).GetAwaiter().GetResult().Select(s => new Noah4SessionEx
                {
                    ID = s.m_intN_SessionID,
                    PatientID = patientId,
                    CreateDate = s.CreateDate,
                    Noah4Actions = Data.GetActionsAsync(s.m_intN_SessionID).GetAwaiter().GetResult().Select(a => new Noah4ActionEx
                    {
                        Noah4Action = ToNoah4(a, true),
                        Actionrefs = Data.GetActionReferencesAsync(a.ActionID).GetAwaiter().GetResult()
                    }).ToArray()
                }).ToArray(),
                Noah4PatientModuleSetupDatas = ModuleSetups(patientId),
                Noah4PatientComments = new Noah4PatientComment[0],
                Noah4CategoryReferences = new Noah4Category[0],
                Noah4PatientIdentifications = new Noah4PatientIdentification[0]
            };
        }

        #endregion

        #region Data objects

        /// <summary>
        /// Null gives null, and a missing birth date becomes DateTime.MinValue.
        /// </summary>
        private static Noah4Patient ToNoah4(Patient p)
        {
            if (p == null)
                return null;
            return new Noah4Patient
            {
                ID = p.m_intN_PatientID,
                PatientGUID = p.PatientGuid,
                PatientNo = p.PatientNo,
                FirstName = p.FirstName,
                LastName = p.LastName,
                BirthDate = p.DateOfBirth ?? DateTime.MinValue,
                Gender = (short)p.Sex,
                CreateDate = p.CreateDate
            };
        }

        /// <summary>
        /// Reverses ToNoah4, so DateTime.MinValue becomes a missing birth date again and the round
        /// trip keeps it missing.
        /// </summary>
        private static Patient ToPatient(Noah4Patient p)
        {
            return new Patient
            {
                m_intN_PatientID = p.ID,
                PatientGuid = p.PatientGUID,
                PatientNo = p.PatientNo,
                FirstName = p.FirstName,
                LastName = p.LastName,
                DateOfBirth = p.BirthDate == DateTime.MinValue ? (DateTime?)null : p.BirthDate,
                Sex = p.Gender,
                CreateDate = p.CreateDate
            };
        }

        /// <summary>
        /// With its data and fast view when withData.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Noah4Action ToNoah4(Action a, bool withData)
        {
            // Null gives null.
            if (a == null)
                return null;
            var action = new Noah4Action
            {
                ID = a.ActionID,
                ActionGUID = a.ActionGuid,
                SessionID = a.SessionID,
                ModuleID = a.ModuleID,
                DataTypeCode = (short)a.DataType,
                DataFmtStd = (short)a.DataFmtStd,
                Description = a.Description,
                CreateDate = a.ActionDate,
                LastModifiedDate = a.LastModifiedDate
            };
            // Makes two more data manager calls, one for the action's data and one for its fast
            // view, both by the action's id.
            if (withData)
            {
                byte[] publicData, privateData;
                Data.GetActionData(a.ActionID, out publicData, out privateData);
                action.PublicBlob = publicData;
                action.PrivateBlob = privateData;
                FastView fastView;
                Data.GetFastView(a.ActionID, out fastView);
                action.FastView = fastView;
            }
            return action;
        }

        /// <summary>
        /// Maps the action's fields only. Its data and fast view go to PutAction as separate
        /// arguments.
        /// </summary>
        private static Action ToAction(Noah4Action a)
        {
            return new Action
            {
                ActionID = a.ID,
                ActionGuid = a.ActionGUID,
                SessionID = a.SessionID,
                ModuleID = a.ModuleID,
                DataType = a.DataTypeCode,
                DataFmtStd = a.DataFmtStd,
                Description = a.Description,
                ActionDate = a.CreateDate,
                LastModifiedDate = a.LastModifiedDate
            };
        }

        #endregion
    }
}
