/*
 * Stands in for the database behind BusinessAPI: Api wraps Handle as the request callback, Handle
 * answers NoahDataWrapper lookups itself and sends each Noah4SystemCommand to Execute, which reads
 * and writes the public lists the tests also inspect directly. AddUser and AddPatient seed those
 * lists, and the single counter _next supplies every ID this class assigns to users, patients,
 * sessions, actions and categories. TooLargeForOneRequest makes the whole-patient export command
 * fail, and BulkErrors is what the NoahES bulk-import command returns. Any command Execute does
 * not handle throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NoahDataObjects;
using NoahSystemCS_SharedLib;
using Privevex.Noah.BusinessAPI;
using User = Privevex.Noah.BusinessAPI.User;

namespace PatientManagerServer.ImportExport.Tests
{
    /// <summary>
    /// The server side of the business API's database commands, over tables the tests fill.
    /// </summary>
    internal class TestDatabase
    {
        public readonly List<Noah4Patient> Patients = new List<Noah4Patient>();
        public readonly List<Noah4User> Users = new List<Noah4User>();
        public readonly List<Noah4Session> Sessions = new List<Noah4Session>();
        public readonly List<Noah4Action> Actions = new List<Noah4Action>();
        /// <summary>
        /// Action ID to the IDs it references; an action with no entry has no references, which
        /// RefsOf reports as null.
        /// </summary>
        public readonly Dictionary<int, int[]> Refs = new Dictionary<int, int[]>();
        public readonly List<Noah4PatientComment> Comments = new List<Noah4PatientComment>();
        public readonly List<Noah4PatientModuleSetupData> Setups = new List<Noah4PatientModuleSetupData>();
        /// <summary>
        /// Names are kept unique: AddPatient and CreateUpdateCategory both reuse an existing
        /// category with the same name.
        /// </summary>
        public readonly List<Noah4Category> Categories = new List<Noah4Category>();
        public readonly List<Noah4CategoryReference> CategoryRefs = new List<Noah4CategoryReference>();
        public readonly List<Noah4PatientData> PatientData = new List<Noah4PatientData>();
        public readonly List<Noah4PatientIdentification> Identifications = new List<Noah4PatientIdentification>();
        /// <summary>
        /// SendImportEvent notifications in the order they arrive.
        /// </summary>
        public readonly List<Noah4Notification> Events = new List<Noah4Notification>();
        /// <summary>
        /// Each NoahES bulk request as received.
        /// </summary>
        public readonly List<PatientImportActionsDataES> BulkImports = new List<PatientImportActionsDataES>();
        /// <summary>
        /// Returned as the very result of ImportPatientActionsES, so a test adds entries before
        /// importing.
        /// </summary>
        public List<string> BulkErrors = new List<string>();
        /// <summary>
        /// GetPatientExportData fails as for a patient too large for one request.
        /// </summary>
        public bool TooLargeForOneRequest;
        /// <summary>
        /// Answer to GetCurrentUser; its GUID becomes CurrentSelectedUserId in bulk requests.
        /// </summary>
        public User CurrentUser = new User { UserID = 1, Initials = "CU", UserGUID = Guid.NewGuid() };
        /// <summary>
        /// Pre-incremented on each use, so the first ID handed out is 101.
        /// </summary>
        private int _next = 100;

        public BusinessAPI Api()
        {
            // Each call makes a new BusinessAPI over Handle; all of them share this database's
            // lists.
            return new BusinessAPI(Handle);
        }

        public int AddUser(string initials)
        {
            // Active user with the next ID, the initials lower-cased as user name; that ID is
            // returned.
            Users.Add(new Noah4User { ID = ++_next, Initials = initials, Name = "Name " + initials, UserName = initials.ToLower(), UserGUID = Guid.NewGuid(), UserActive = true });
            return _next;
        }

        /// <summary>
        /// A patient with two sessions, three actions (the last referencing the first two), a
        /// comment, a category, module setup data, patient data and an identification.
        /// </summary>
        public Noah4Patient AddPatient(string lastName, int userId, int actionUserId)
        {
            // In the test fixture Smith gets 103, sessions 104 and 105, actions 106 to 108 and VIP
            // 109; Jones then starts at 110.
            Noah4Patient p = new Noah4Patient
            {
                ID = ++_next, PatientGUID = Guid.NewGuid(), PatientNo = "P" + _next, ActivePatient = 0, UserID = userId,
                FirstName = "Ann", LastName = lastName, Gender = 2, BirthDate = new DateTime(1950, 3, 4),
                CreateDate = new DateTime(2020, 1, 31, 8, 5, 0, 250), City = "Town", EMail = "a@b.c"
            };
            Patients.Add(p);
            for (int s = 0; s < 2; s++)
            {
                Sessions.Add(new Noah4Session { ID = ++_next, PatientID = p.ID, CreateDate = new DateTime(2021, 5, 1 + s) });
            }
            // The loop left the two sessions holding the last two IDs.
            int session1 = _next - 1, session2 = _next;
            // The first two actions share this UTC group with milliseconds; the note gets
            // DateTime.MinValue.
            DateTime group = new DateTime(2021, 5, 1, 10, 0, 0, 123, DateTimeKind.Utc);
            int a1 = AddAction(session1, actionUserId, "Audiogram", group, new byte[] { 1, 2, 3 }, null);
            int a2 = AddAction(session1, actionUserId, "Fitting", group, new byte[] { 4 }, new FastView { Data = new byte[] { 9, 9 }, Format = FastView.DataFormat.Pdf, Version = 2, CreateDate = group });
            // The note belongs to the patient's owner, the first two actions to actionUserId.
            int a3 = AddAction(session2, userId, "Note", DateTime.MinValue, null, null);
            Refs[a3] = new[] { a1, a2 };
            Comments.Add(new Noah4PatientComment { PatientID = p.ID, Format = 1, Comment = new byte[] { 65, 66 } });
            Setups.Add(new Noah4PatientModuleSetupData { PatientID = p.ID, ModuleID = 7, SetupData = new byte[] { 5 } });
            // Only the first patient creates VIP; later patients reference the existing one.
            if (!Categories.Any(c => c.Name == "VIP"))
                Categories.Add(new Noah4Category { id = ++_next, Name = "VIP", Color = "Red", Order = 1 });
            CategoryRefs.Add(new Noah4CategoryReference { PatientId = p.ID, CategoryId = Categories.First(c => c.Name == "VIP").id });
            PatientData.Add(new Noah4PatientData { PatientID = p.ID, DataType = 1, Data = new byte[] { 8 } });
            Identifications.Add(new Noah4PatientIdentification { PatientID = p.ID, ManufactureID = 12, IdentificationData = "ID-" + lastName });
            return p;
        }

        private int AddAction(int sessionId, int userId, string description, DateTime group, byte[] blob, FastView fastView)
        {
            // The private blob is the same array as the public one, and an action is hidden
            // exactly when it has a fast view.
            Actions.Add(new Noah4Action
            {
                ID = ++_next, ActionGUID = Guid.NewGuid(), SessionID = sessionId, UserID = userId, ModuleID = 3, Description = description,
                CreateDate = new DateTime(2021, 5, 1, 9, 30, 15), LastModifiedDate = new DateTime(2021, 5, 2, 9, 30, 15),
                DataTypeCode = 1, DataFmtStd = 500, DeviceType = 4, ActionGroup = group, PublicBlob = blob, PrivateBlob = blob,
                FastView = fastView, Hidden = fastView != null
            });
            return _next;
        }

        public IEnumerable<Noah4Action> ActionsOf(int patientId)
        {
            // Joins through Sessions, so an action belongs to the patient owning its session;
            // results keep the insertion order of Actions.
            return Actions.Where(a => Sessions.Any(s => s.ID == a.SessionID && s.PatientID == patientId));
        }

        /// <summary>
        /// Every request passes through here by reference, and its answer replaces o.
        /// </summary>
        private void Handle(ref object o)
        {
            NoahDataWrapper w = o as NoahDataWrapper;
            if (w != null)
            {
                // Any other wrapper command is treated as a lookup by the patient GUID in
                // Arguments[0], giving a PatientData with only ID and GUID, or null when absent.
                if (w.Command == "GetCurrentUser")
                    o = CurrentUser;
                else
                    o = Patients.Where(p => p.PatientGUID == (Guid)w.Arguments[0]).Select(p => new PatientData { ID = p.ID, PatientGUID = p.PatientGUID }).FirstOrDefault();
                return;
            }
            // Anything that is not a wrapper must be a Noah4SystemCommand, or the cast throws.
            Noah4SystemCommand c = (Noah4SystemCommand)o;
            o = Execute(c.Command, c.Data);
        }

        private object Execute(Noah4SystemCommandEnum command, object d)
        {
            switch (command)
            {
                case Noah4SystemCommandEnum.GetUser:
                case Noah4SystemCommandEnum.GetUserByID:
                    return Users.FirstOrDefault(u => u.ID == (int)d);
                case Noah4SystemCommandEnum.GetUsers:
                    return Users.ToArray();
                case Noah4SystemCommandEnum.UpdateUser:
                    ((Noah4User)d).ID = ++_next;
                    Users.Add((Noah4User)d);
                    return _next;
                case Noah4SystemCommandEnum.GetPatient:
                    return Patients.FirstOrDefault(p => p.ID == (int)d);
                case Noah4SystemCommandEnum.UpdatePatient:
                    Noah4Patient patient = (Noah4Patient)d;
                    // ID 0 marks a new patient; one whose GUID is already stored is refused with
                    // the message ImportExportTests checks.
                    if (patient.ID == 0)
                    {
                        if (Patients.Any(p => p.PatientGUID == patient.PatientGUID))
                            throw new InvalidOperationException("Patient exists");
                        patient.ID = ++_next;
                    }
                    // For a known ID the stored record is replaced by the passed object.
                    Patients.RemoveAll(p => p.ID == patient.ID);
                    patient.LastModifiedDate = DateTime.Now;
                    Patients.Add(patient);
                    return patient;
                case Noah4SystemCommandEnum.RemovePatient:
                    Patients.RemoveAll(p => p.ID == (int)d);
                    return null;
                case Noah4SystemCommandEnum.CreateNewSession:
                    ((Noah4Session)d).ID = ++_next;
                    Sessions.Add((Noah4Session)d);
                    return d;
                case Noah4SystemCommandEnum.GetActions:
                    return Actions.Where(a => a.SessionID == (int)d).ToArray();
                case Noah4SystemCommandEnum.CreateNewActionWithGUID:
                    ((Noah4Action)d).ID = ++_next;
                    Actions.Add((Noah4Action)d);
                    return d;
                case Noah4SystemCommandEnum.UpdateMultipleActionRefs:
                    foreach (Noah4ActionRefs r in ((Noah4BundledActionRefs)d).Refs)
                        Refs[r.ActionID] = r.ActionRefs;
                    return null;
                case Noah4SystemCommandEnum.ImportPatientActionsES:
                    BulkImports.Add((PatientImportActionsDataES)d);
                    return BulkErrors;
                case Noah4SystemCommandEnum.SaveModuleSetupData:
                    Setups.Add((Noah4PatientModuleSetupData)d);
                    return null;
                case Noah4SystemCommandEnum.UpdateComment:
                    Comments.Add((Noah4PatientComment)d);
                    return null;
                case Noah4SystemCommandEnum.CreateUpdateCategory:
                    Noah4Category category = (Noah4Category)d;
                    // An existing name returns 0 and leaves the stored category untouched;
                    // otherwise the new ID is returned.
                    if (Categories.Any(c => c.Name == category.Name))
                        return 0;
                    category.id = ++_next;
                    Categories.Add(category);
                    return _next;
                case Noah4SystemCommandEnum.GetCategories:
                    return Categories.ToArray();
                case Noah4SystemCommandEnum.ReferenceCategory:
                    CategoryRefs.Add((Noah4CategoryReference)d);
                    return null;
                case Noah4SystemCommandEnum.UpdatePatientData:
                    PatientData.Add((Noah4PatientData)d);
                    return null;
                case Noah4SystemCommandEnum.UpdatePatientIdentification:
                    Identifications.Add((Noah4PatientIdentification)d);
                    return null;
                case Noah4SystemCommandEnum.SendImportEvent:
                    Events.Add((Noah4Notification)d);
                    return null;
                case Noah4SystemCommandEnum.GetPatientExportData:
                    // The whole patient in one answer; the flag turns this into a failure so
                    // callers must use the per-item commands below.
                    if (TooLargeForOneRequest)
                        throw new OutOfMemoryException();
                    int id = (int)d;
                    return new PatientExportData
                    {
                        Noah4Patient = Patients.First(p => p.ID == id),
                        Noah4Session = Sessions.Where(s => s.PatientID == id).Select(s => new Noah4SessionEx
                        {
                            ID = s.ID, PatientID = id, CreateDate = s.CreateDate,
                            Noah4Actions = Actions.Where(a => a.SessionID == s.ID).Select(a => new Noah4ActionEx { Noah4Action = a, Actionrefs = RefsOf(a.ID) }).ToArray()
                        }).ToArray(),
                        Noah4PatientComments = Comments.Where(x => x.PatientID == id).ToArray(),
                        Noah4PatientModuleSetupDatas = Setups.Where(x => x.PatientID == id).ToArray(),
                        Noah4CategoryReferences = CategoryRefs.Where(r => r.PatientId == id).Select(r => Categories.First(c => c.id == r.CategoryId)).ToArray(),
                        Noah4PatientData = PatientData.FirstOrDefault(x => x.PatientID == id),
                        Noah4PatientIdentifications = Identifications.Where(x => x.PatientID == id).ToArray()
                    };
                case Noah4SystemCommandEnum.GetSessionsXml:
                    return Sessions.Where(s => s.PatientID == (int)d).ToArray();
                case Noah4SystemCommandEnum.GetSessionActionsId:
                    return Actions.Where(a => a.SessionID == (int)d).Select(a => a.ID).ToArray();
                case Noah4SystemCommandEnum.GetCrossMachineAction:
                case Noah4SystemCommandEnum.GetAction:
                    // First throws for an unknown ID, unlike the FirstOrDefault lookups above.
                    return Actions.First(a => a.ID == (int)d);
                case Noah4SystemCommandEnum.GetActionReferenceId:
                    return RefsOf((int)d);
                case Noah4SystemCommandEnum.GetPatientComments:
                    return Comments.Where(x => x.PatientID == (int)d).ToArray();
                case Noah4SystemCommandEnum.GetPatientModuleSetupDatas:
                    return Setups.Where(x => x.PatientID == (int)d).ToArray();
                case Noah4SystemCommandEnum.GetPatientCategoryReferences:
                    return CategoryRefs.Where(r => r.PatientId == (int)d).ToArray();
                case Noah4SystemCommandEnum.GetCategoryById:
                    return Categories.First(c => c.id == (int)d);
                case Noah4SystemCommandEnum.GetPatientData:
                    Noah4PatientData key = (Noah4PatientData)d;
                    // Keyed by patient and data type together; null when there is none.
                    return PatientData.FirstOrDefault(x => x.PatientID == key.PatientID && x.DataType == key.DataType);
                case Noah4SystemCommandEnum.GetPatientIdentifiers:
                    return Identifications.Where(x => x.PatientID == (int)d).ToArray();
            }
            // Any command without a case fails here, naming the command.
            throw new NotSupportedException(command.ToString());
        }

        private int[] RefsOf(int actionId)
        {
            int[] refs;
            // Null, not an empty array, when the action has no references.
            return Refs.TryGetValue(actionId, out refs) ? refs : null;
        }
    }
}
