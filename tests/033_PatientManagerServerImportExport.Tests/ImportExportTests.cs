/*
 * Moves patients through a password-protected .nhax archive between in-memory TestDatabase
 * instances and checks what the import creates, replaces or merges. The constructor fills a source
 * database with two users and two patients whose actions belong to both users. Each test exports
 * some patients with Export and reads the file back with Import, whose callback sets options on
 * each directory entry before that patient is imported. Both helpers share _files, which Dispose
 * deletes from disk, and _errors, which the importer fills with per-patient failures.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NoahDataObjects;
using NoahSystemCS_SharedLib;
using NoahWebIntegration;
using Privevex.Noah.BusinessAPI;
using Xunit;

namespace PatientManagerServer.ImportExport.Tests
{
    public class ImportExportTests : IDisposable
    {
        /// <summary>
        /// Temp files made by Export and by the invalid-file test; Dispose deletes each of them.
        /// </summary>
        private readonly List<string> _files = new List<string>();
        /// <summary>
        /// Passed to every importer, which appends per-patient errors; tests that expect a clean
        /// run assert it is empty.
        /// </summary>
        private readonly List<PatientError> _errors = new List<PatientError>();
        private readonly TestDatabase _source = new TestDatabase();
        /// <summary>
        /// Database IDs of users AB and CD in _source; with TestDatabase's counter starting at 100
        /// they are 101 and 102.
        /// </summary>
        private readonly int _ab, _cd;
        /// <summary>
        /// Smith is owned by AB with CD on its first two actions; Jones has the roles swapped, so
        /// any import of either must map both users.
        /// </summary>
        private readonly Noah4Patient _p1, _p2;

        public ImportExportTests()
        {
            // xUnit builds a new instance for each test, so setting the server type here undoes
            // the NoahES switch of the bulk-import test before other tests run.
            BusinessAPI.GetNoahProperties().ServerType = NoahServerType.Noah;
            _ab = _source.AddUser("AB");
            _cd = _source.AddUser("CD");
            _p1 = _source.AddPatient("Smith", _ab, _cd);
            _p2 = _source.AddPatient("Jones", _cd, _ab);
        }

        public void Dispose()
        {
            _files.ForEach(File.Delete);
        }

        private string Export(TestDatabase db, params int[] patientIds)
        {
            // A GUID name keeps repeated exports from colliding in the shared temp folder.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".nhax");
            _files.Add(file);
            // The archive is written with the password "secret", which Import and the direct
            // importer in later tests must repeat.
            using (Nhax_Export export = new Nhax_Export(file, db.Api(), "secret", true))
            {
                foreach (int id in patientIds)
                    export.ExportPatient(id);
                // Patients are written first, then the users, and finalize runs before the
                // exporter is disposed.
                export.ExportUsers();
                export.NHAX_ExportFinalize();
            }
            return file;
        }

        /// <summary>
        /// Returns the IDs ImportPatient hands back, in directory order; choose runs on each entry
        /// first so a test can set ImportOption and forcedid.
        /// </summary>
        private List<int> Import(TestDatabase db, string file, Action<Noah4PatientDirectory> choose, bool autoNumbering = false)
        {
            List<int> ids = new List<int>();
            using (Nhax_Import import = new Nhax_Import(file, db.Api(), autoNumbering, "secret", _errors))
            {
                import.NHAx_ImportUserSection();
                // The user section is read before the patient directory is enumerated.
                foreach (Noah4PatientDirectory entry in import.GetPatientDirectory())
                {
                    choose(entry);
                    bool inaccessible;
                    // The inaccessible flag is dropped here; the test that needs it calls the
                    // importer directly.
                    ids.Add(import.ImportPatient(entry, null, out inaccessible, new StreamWrapperFactory(StreamWrapper.Type.MemoryStream)));
                }
                import.NHAX_ImportFinalize(true, ids.ToArray());
            }
            return ids;
        }

        [Fact]
        public void Exported_patients_import_as_new_with_their_users_actions_and_records()
        {
            string file = Export(_source, _p1.ID, _p2.ID);
            TestDatabase target = new TestDatabase();
            // Only AB exists in the target, so the import must match AB and create CD.
            int targetAb = target.AddUser("AB");

            List<int> ids = Import(target, file, e => { });

            Assert.Empty(_errors);
            Assert.Equal(2, target.Patients.Count);
            Noah4Patient smith = target.Patients.Single(p => p.ID == ids[0]);
            // ActivePatient stays 0 as in the source, while Replace yields 1.
            Assert.Equal(new object[] { _p1.PatientGUID, _p1.PatientNo, "Ann", "Smith", (short)2, _p1.BirthDate, _p1.CreateDate, "Town", (short)0 },
                new object[] { smith.PatientGUID, smith.PatientNo, smith.FirstName, smith.LastName, smith.Gender, smith.BirthDate, smith.CreateDate, smith.City, smith.ActivePatient });
            // The owner is mapped to the target's own AB, not to the source ID 101.
            Assert.Equal(targetAb, smith.UserID);
            Assert.Equal("AB", smith.CreatedBy);

            // AB existed; CD is created, inactive, remembering the archive's initials
            Assert.Equal(2, target.Users.Count);
            Noah4User cd = target.Users.Single(u => u.Initials == "CD");
            Assert.False(cd.UserActive);
            Assert.Equal("CD", cd.ImportedInitials);
            Assert.Equal(_source.Users.Single(u => u.ID == _cd).UserGUID, cd.UserGUID);

            Noah4Action[] sourceActions = _source.ActionsOf(_p1.ID).ToArray();
            Noah4Action[] actions = target.ActionsOf(smith.ID).ToArray();
            Assert.Equal(2, target.Sessions.Count(s => s.PatientID == smith.ID));
            Assert.Equal(sourceActions.Select(a => a.ActionGUID), actions.Select(a => a.ActionGUID));
            Assert.Equal(sourceActions.Select(a => a.ActionGroup), actions.Select(a => a.ActionGroup));
            Assert.Equal(sourceActions.Select(a => a.CreateDate), actions.Select(a => a.CreateDate));
            // Smith's first two actions were made by CD and the note by AB, so they map to the new
            // CD and the existing AB.
            Assert.Equal(new[] { cd.ID, cd.ID, targetAb }, actions.Select(a => a.UserID));
            Assert.Equal(new byte[] { 1, 2, 3 }, actions[0].PublicBlob);
            Assert.True(actions[1].Hidden);
            Assert.Equal(new byte[] { 9, 9 }, actions[1].FastView.Data);
            Assert.Equal(FastView.DataFormat.Pdf, actions[1].FastView.Format);
            // The note's references point at the new IDs of the first two imported actions.
            Assert.Equal(new[] { actions[0].ID, actions[1].ID }, target.Refs[actions[2].ID]);

            Assert.Equal(new byte[] { 65, 66 }, target.Comments.Single(c => c.PatientID == smith.ID).Comment);
            Assert.Equal(new byte[] { 5 }, target.Setups.Single(c => c.PatientID == smith.ID).SetupData);
            Assert.Equal(new byte[] { 8 }, target.PatientData.Single(c => c.PatientID == smith.ID).Data);
            Assert.Equal("ID-Smith", target.Identifications.Single(c => c.PatientID == smith.ID).IdentificationData);
            // the second patient's category is found by name, not created again
            Assert.Single(target.Categories);
            // CreateUpdateCategory answers 0 for an existing name, yet both patients still
            // reference the one VIP category.
            Assert.Equal(2, target.CategoryRefs.Count(r => r.CategoryId == target.Categories[0].id));

            // Events are stored in send order: ImportFinished comes first, then one Patient event
            // per imported patient.
            Assert.Equal(new[] { Noah4NotificationTypeEnum.ImportFinished, Noah4NotificationTypeEnum.Patient, Noah4NotificationTypeEnum.Patient },
                target.Events.Select(n => n.NotificationType).ToArray());
        }

        [Fact]
        public void Replace_removes_the_patient_and_inserts_it_again_active()
        {
            string file = Export(_source, _p1.ID);

            // Imports into the source itself with forcedid pointing at Smith's own record.
            List<int> ids = Import(_source, file, e => { e.ImportOption = NativeImportOptions.Replace; e.forcedid = _p1.ID; });

            Assert.Empty(_errors);
            // A new ID with the same GUID is only possible in TestDatabase if the old record was
            // removed before UpdatePatient inserted one with ID 0.
            Assert.DoesNotContain(_source.Patients, p => p.ID == _p1.ID);
            Noah4Patient replaced = _source.Patients.Single(p => p.PatientGUID == _p1.PatientGUID);
            Assert.Equal(ids[0], replaced.ID);
            Assert.Equal(1, replaced.ActivePatient);
            // Only the three imported actions count, since the old sessions still carry the old
            // patient ID.
            Assert.Equal(3, _source.ActionsOf(replaced.ID).Count());
            Assert.Equal(_ab, replaced.UserID);
        }

        [Fact]
        public void Merge_adds_the_sessions_to_the_chosen_patient_and_keeps_its_record()
        {
            string file = Export(_source, _p1.ID);

            // Smith's archive is merged into Jones.
            List<int> ids = Import(_source, file, e => { e.ImportOption = NativeImportOptions.Merge; e.forcedid = _p2.ID; });

            Assert.Equal(_p2.ID, ids[0]);
            // Jones's 2 sessions plus Smith's 2, and 3 + 3 actions.
            Assert.Equal(4, _source.Sessions.Count(s => s.PatientID == _p2.ID));
            Assert.Equal(6, _source.ActionsOf(_p2.ID).Count());
            Assert.Equal("Jones", _source.Patients.Single(p => p.ID == _p2.ID).LastName);
            // No patient record is added by a merge.
            Assert.Equal(2, _source.Patients.Count);
        }

        [Fact]
        public void Export_of_a_patient_too_large_for_one_request_fetches_it_part_by_part()
        {
            // GetPatientExportData now throws OutOfMemoryException, so the archive can only be
            // built from the finer-grained commands TestDatabase also answers.
            _source.TooLargeForOneRequest = true;
            string file = Export(_source, _p1.ID);
            TestDatabase target = new TestDatabase();

            int id = Import(target, file, e => { })[0];

            Noah4Action[] actions = target.ActionsOf(id).ToArray();
            Assert.Equal(3, actions.Length);
            Assert.Equal(new[] { actions[0].ID, actions[1].ID }, target.Refs[actions[2].ID]);
            Assert.Equal("VIP", target.Categories.Single().Name);
            Assert.Equal(new byte[] { 8 }, target.PatientData.Single().Data);
        }

        [Fact]
        public void NoahES_imports_all_actions_of_a_patient_in_one_request_and_keeps_server_errors()
        {
            // Only this test switches to NoahES; the constructor resets it for the others.
            BusinessAPI.GetNoahProperties().ServerType = NoahServerType.NoahES;
            string file = Export(_source, _p1.ID);
            TestDatabase target = new TestDatabase();
            int targetAb = target.AddUser("AB");
            // The bulk command returns this list, so its text must surface in _errors.
            target.BulkErrors.Add("action rejected");

            Import(target, file, e => { });

            PatientImportActionsDataES bulk = target.BulkImports.Single();
            Assert.Equal(_p1.PatientGUID, bulk.PatientId);
            Assert.Equal(target.CurrentUser.UserGUID, bulk.CurrentSelectedUserId);
            Noah4ActionEx[] actions = bulk.PatientSessionsAndActions.ToArray();
            Assert.Equal(_source.ActionsOf(_p1.ID).Select(a => a.ID), actions.Select(a => a.Noah4Action.ID));
            // Sessions are numbered 1 and 2 in the request rather than by database ID; the first
            // two actions share Smith's first session.
            Assert.Equal(new[] { 1, 1, 2 }, actions.Select(a => a.Noah4Action.SessionID));
            Assert.Equal(new[] { actions[0].Noah4Action.ID, actions[1].Noah4Action.ID }, actions[2].Actionrefs);
            // AB exists here without imported initials, and keeps its actions.
            Assert.Equal(targetAb, actions[2].Noah4Action.UserID);
            Assert.Equal("action rejected", _errors.Single().Message);
        }

        [Fact]
        public void Auto_numbering_numbers_the_patient_from_its_database_id()
        {
            string file = Export(_source, _p1.ID);
            TestDatabase target = new TestDatabase();

            int id = Import(target, file, e => { }, true)[0];

            // The number is the ID padded to seven digits, e.g. ID 103 gives "0000103".
            Assert.Equal(id.ToString("D7"), target.Patients.Single().PatientNo);
        }

        [Fact]
        public void A_new_patient_that_exists_already_is_imported_into_the_existing_one()
        {
            string file = Export(_source, _p1.ID);
            // Read after the importer is disposed, so it is declared outside the using block.
            bool inaccessible = false;

            using (Nhax_Import import = new Nhax_Import(file, _source.Api(), false, "secret", _errors))
            {
                import.NHAx_ImportUserSection();
                Noah4PatientDirectory entry = import.GetPatientDirectory().Single();
                // With no option set the importer tries a new patient; UpdatePatient refuses the
                // known GUID with "Patient exists" and Smith's existing ID comes back.
                Assert.Equal(_p1.ID, import.ImportPatient(entry, null, out inaccessible, null));
            }

            Assert.True(inaccessible);
            Assert.StartsWith("Patient exists", _errors.Single().Message);
            // Smith's 3 original actions plus the 3 imported ones.
            Assert.Equal(6, _source.ActionsOf(_p1.ID).Count());
        }

        [Fact]
        public void Replace_without_a_patient_to_replace_fails_the_patient()
        {
            string file = Export(_source, _p1.ID);

            // Replace without forcedid throws out of Import after recording one error.
            Assert.Throws<ApplicationException>(() => Import(_source, file, e => e.ImportOption = NativeImportOptions.Replace));

            Assert.Single(_errors);
            // Neither patient was removed.
            Assert.Equal(2, _source.Patients.Count);
        }

        [Fact]
        public void A_wrong_password_or_a_file_that_is_no_archive_is_an_invalid_import_file()
        {
            string file = Export(_source, _p1.ID);
            string text = Path.GetTempFileName();
            _files.Add(text);
            File.WriteAllText(text, "not an archive");

            // A wrong password and a plain text file give the same resource key.
            ArgumentException wrong = Assert.Throws<ArgumentException>(() => new Nhax_Import(file, _source.Api(), false, "other", _errors));
            ArgumentException noArchive = Assert.Throws<ArgumentException>(() => new Nhax_Import(text, _source.Api(), false, "secret", _errors));

            Assert.Equal("ErrorMessagesRes:tbInvalidImportFile", wrong.Message);
            Assert.Equal("ErrorMessagesRes:tbInvalidImportFile", noArchive.Message);
        }
    }
}
