/*
 * Runs the library's patient, user, session, action and setup operations end to end against the
 * local cloud API server that CloudFixture starts. xUnit creates that fixture once for the class,
 * and every test in the class shares it. Each test signs in through ConnectedAsync, creates a
 * patient of its own through NewPatientAsync under a distinct last name, writes through the
 * library and checks that the read methods return the same data. Two tests build their own
 * instances instead, one against a second server with another client and one that never connects,
 * to check refusals and their error codes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using interop.NoahErrorDef;
using Noah.Cloud.App.ApiClient.Exceptions;
using NoahDataObjects;
using NoahServerLib;
using Xunit;
using Action = NoahDataObjects.Action;

namespace NoahDatabaseCoreCloud.Tests
{
    /// <summary>
    /// The jobs through the library's public class against the cloud API stand-in.
    /// </summary>
    public class NoahDatabaseCoreCloudTests : IClassFixture<CloudFixture>
    {
        /// <summary>
        /// Shared by every test in the class through the class fixture, so rows one test writes to
        /// its server remain there for tests that run later.
        /// </summary>
        private readonly CloudFixture cloud;

        public NoahDatabaseCoreCloudTests(CloudFixture cloud) { this.cloud = cloud; }

        /// <summary>
        /// Sends a patient with no id and returns what PutPatientAsync gives back; the callers rely
        /// on that result carrying the id the server assigned, which must be above zero. PatientNo
        /// is built from the last name, for example "Lund" gives "P-Lund".
        /// </summary>
        private static async Task<Patient> NewPatientAsync(NoahDatabaseCoreCloud core, string last)
        {
            return await core.PutPatientAsync(new Patient { PatientNo = "P-" + last, FirstName = "Ann", LastName = last, Sex = 2 });
        }

        [Fact]
        public async Task ConnectSignsInAndAWrongSecretIsRefused()
        {
            // A sign-in with the fixture's secret is enough to read user 1, and that user is the
            // fixture client's user.
            NoahDatabaseCoreCloud core = await cloud.ConnectedAsync();
            Assert.Equal("audiologist", (await core.GetUserAsync(1)).UserName);

            var wrong = new NoahDatabaseCoreCloud("http://127.0.0.1", cloud.Port, "not-the-secret", "http://127.0.0.1", cloud.Port);
            // An instance built with a different secret fails already in ConnectAsync with
            // NoahHttpException, not on its first data call.
            await Assert.ThrowsAsync<NoahHttpException>(() => wrong.ConnectAsync());
        }

        [Fact]
        public async Task PatientsArePutUpdatedFoundAndIdentified()
        {
            NoahDatabaseCoreCloud core = await cloud.ConnectedAsync();
            Patient patient = await NewPatientAsync(core, "Lund");
            Assert.True(patient.m_intN_PatientID > 0);

            patient.LastName = "Lund-Berg";
            // The same object, now carrying its id, is sent again; the later read by id returns
            // the new last name, so this put updates the row instead of adding one.
            await core.PutPatientAsync(patient);
            Assert.Equal("Lund-Berg", (await core.GetPatientAsync(patient.m_intN_PatientID)).LastName);
            // Reading by PatientGuid must reach the same row as reading by the numeric id.
            Assert.Equal(patient.m_intN_PatientID, (await core.GetPatientAsync(patient.PatientGuid)).m_intN_PatientID);

            // An identification is keyed by patient id, manufacturer code 17 (the manufacturer the
            // fixture adds) and the identifier string; once deleted, the lookup returns an empty
            // array rather than null.
            await core.PutPatientIdentificationAsync(patient.m_intN_PatientID, 17, "HA-1");
            Assert.Equal(new[] { patient.m_intN_PatientID }, await core.GetPatientFromIdentificationAsync("HA-1", 17));
            await core.DeletePatientIdentificationAsync(patient.m_intN_PatientID, 17, "HA-1");
            Assert.Empty(await core.GetPatientFromIdentificationAsync("HA-1", 17));
        }

        [Fact]
        public async Task AnIdentificationOfAnUnknownManufacturerIsRefused()
        {
            NoahDatabaseCoreCloud core = await cloud.ConnectedAsync();
            Patient patient = await NewPatientAsync(core, "Holm");

            // No manufacturer 99 exists on the server, so the put must fail with the
            // access-rights-for-manufacturer code as a NoahException rather than as an HTTP error.
            var e = await Assert.ThrowsAsync<NoahException>(() => core.PutPatientIdentificationAsync(patient.m_intN_PatientID, 99, "X"));
            Assert.Equal(ENOAHErrorCode.NOAH_ERROR_NO_ACCESSRIGHTS_FOR_MANID, e.ErrorCode);
        }

        [Fact]
        public async Task UsersAreFoundAndKeepTheirSetups()
        {
            NoahDatabaseCoreCloud core = await cloud.ConnectedAsync();
            User self = await core.GetUserAsync("audiologist");
            Assert.Equal(self.UserId, (await core.GetUserAsync(self.UserGuid)).UserId);
            // The fixture's client user is expected to be an administrator, with IsAdmin equal to
            // 1.
            Assert.Equal(1, self.IsAdmin);

            // The second put for the same user and key 5 replaces the first, so the read returns
            // {3}; after the delete the read returns null rather than an empty array.
            await core.PutUserSetupAsync(self.UserId, 5, new byte[] { 1, 2 });
            await core.PutUserSetupAsync(self.UserId, 5, new byte[] { 3 });
            Assert.Equal(new byte[] { 3 }, await core.GetUserSetupAsync(self.UserId, 5));
            await core.DeleteUserSetupAsync(self.UserId, 5);
            Assert.Null(await core.GetUserSetupAsync(self.UserId, 5));
        }

        [Fact]
        public async Task SessionsArePutListedFoundAndDeleted()
        {
            NoahDatabaseCoreCloud core = await cloud.ConnectedAsync();
            Patient patient = await NewPatientAsync(core, "Berg");
            var session = new Session { m_intN_PatientID = patient.m_intN_PatientID };
            // PutSession takes the session by ref and is expected to fill in both m_intN_SessionID
            // and SessionGuid, which the reads below use.
            core.PutSession(ref session);

            Assert.Equal(session.m_intN_SessionID, (await core.GetSessionsAsync(patient.m_intN_PatientID)).Single().m_intN_SessionID);
            Assert.Equal(patient.m_intN_PatientID, (await core.GetSessionAsync(session.m_intN_SessionID)).m_intN_PatientID);
            Assert.Equal(session.m_intN_SessionID, (await core.GetSessionAsync(session.SessionGuid)).m_intN_SessionID);

            await core.DeleteSessionAsync(session.m_intN_SessionID);
            Assert.Empty(await core.GetSessionsAsync(patient.m_intN_PatientID));
        }

        [Fact]
        public async Task ActionsKeepTheirDataFastViewAndReferences()
        {
            NoahDatabaseCoreCloud core = await cloud.ConnectedAsync();
            Patient patient = await NewPatientAsync(core, "Dahl");
            var session = new Session { m_intN_PatientID = patient.m_intN_PatientID };
            core.PutSession(ref session);
            var first = new Action { SessionID = session.m_intN_SessionID, ModuleID = 301, DataType = 3, Description = "tone" };
            // The first action is stored without a FastView or references; in each call the flag
            // before the FastView and before the reference array is true only when that argument
            // is given.
            core.PutAction(ref first, new byte[] { 1 }, new byte[] { 2 }, false, null, false, null);
            var action = new Action { SessionID = session.m_intN_SessionID, ModuleID = 302, DataType = 4, Description = "speech" };
            var fastView = new FastView { Format = FastView.DataFormat.Pdf, Version = 1, Data = new byte[] { 9, 9 } };
            // The second action refers to the first by the id that the previous PutAction wrote
            // back through ref.
            core.PutAction(ref action, new byte[] { 5 }, new byte[] { 6 }, true, fastView, true, new[] { first.ActionID });

            Assert.Equal("speech", (await core.GetActionAsync(action.ActionID)).Description);
            Assert.Equal(action.ActionID, (await core.GetActionAsync(action.ActionGuid)).ActionID);
            // With a single int, GetActionsAsync takes a session id and returns both actions.
            Assert.Equal(2, (await core.GetActionsAsync(session.m_intN_SessionID)).Length);
            // With a patient id and a filter on data type 4, only the second action (data type 4)
            // matches.
            Assert.Equal(action.ActionID, (await core.GetActionsAsync(patient.m_intN_PatientID, new ActionFilter { DataTypes = new[] { 4 } })).Single().ActionID);
            // Module id 301 belongs to the first action only, so the collection has exactly one
            // entry.
            Assert.Equal(first.ActionID, (await core.GetActionCollectionAsync(301)).Single().ActionID);
            core.GetActionData(action.ActionID, out byte[] publicData, out byte[] privateData);
            Assert.Equal(new byte[] { 5 }, publicData);
            Assert.Equal(new byte[] { 6 }, privateData);
            core.GetFastView(action.ActionID, out FastView stored);
            Assert.Equal(FastView.DataFormat.Pdf, stored.Format);
            Assert.Equal(new[] { first.ActionID }, await core.GetActionReferencesAsync(action.ActionID));

            await core.DeleteActionAsync(action.ActionID);
            // After the delete, the read by id returns null instead of throwing.
            Assert.Null(await core.GetActionAsync(action.ActionID));
        }

        [Fact]
        public async Task AnUpdatedActionKeepsItsReferencesUnlessTheyAreModified()
        {
            NoahDatabaseCoreCloud core = await cloud.ConnectedAsync();
            Patient patient = await NewPatientAsync(core, "Vik");
            var session = new Session { m_intN_PatientID = patient.m_intN_PatientID };
            core.PutSession(ref session);
            var action = new Action { SessionID = session.m_intN_SessionID, ModuleID = 301, DataType = 3 };
            // The action is stored with one reference, 7, and public data {1}.
            core.PutAction(ref action, new byte[] { 1 }, null, false, null, true, new[] { 7 });
            int id = action.ActionID;

            // The second put sends new public data but false and null for references; the test
            // expects the action to keep its id and its reference list and to take only the new
            // data.
            core.PutAction(ref action, new byte[] { 2 }, null, false, null, false, null);

            Assert.Equal(id, action.ActionID);
            Assert.Equal(new[] { 7 }, await core.GetActionReferencesAsync(id));
            core.GetActionData(id, out byte[] publicData, out _);
            Assert.Equal(new byte[] { 2 }, publicData);
        }

        [Fact]
        public async Task PatientSetupsArePutListedAndDeletedAlsoForTheCompanyModules()
        {
            // Modules 401 and 402 are placed in group 400 on the server before the sign-in, and
            // the company read below is done by that group id.
            cloud.Server.SetModuleGroup(401, 400);
            cloud.Server.SetModuleGroup(402, 400);
            NoahDatabaseCoreCloud core = await cloud.ConnectedAsync();
            Patient patient = await NewPatientAsync(core, "Sand");

            await core.PutPatientSetupAsync(patient.m_intN_PatientID, 401, new byte[] { 1 });
            await core.PutPatientSetupAsync(patient.m_intN_PatientID, 402, new byte[] { 2 });
            await core.PutPatientSetupAsync(patient.m_intN_PatientID, 402, new byte[] { 3 });
            Assert.Equal(new byte[] { 3 }, await core.GetPatientSetupAsync(patient.m_intN_PatientID, 402));
            // Module id 0 lists every setup of the patient; the third put to 402 replaced the
            // second, so there are two, not three.
            Assert.Equal(new[] { 401, 402 }, (await core.GetPatientsSetupAsync(patient.m_intN_PatientID, 0)).Select(s => s.ModuleID).OrderBy(m => m));
            // A concrete module id lists only that module's setup.
            Assert.Single(await core.GetPatientsSetupAsync(patient.m_intN_PatientID, 401));
            PatientSetup[] company = await core.GetPatientSetupForCompanyModulesAsync(400);
            // The company read covers every patient in the group, so only this patient's entries
            // are counted.
            Assert.Equal(2, company.Count(s => s.PatientID == patient.m_intN_PatientID));

            await core.DeletePatientSetupAsync(patient.m_intN_PatientID, 401);
            Assert.Null(await core.GetPatientSetupAsync(patient.m_intN_PatientID, 401));
        }

        [Fact]
        public async Task AUserWhoIsNoAdministratorWritesOnlyOwnSetupsAndPatientsThatExist()
        {
            // A second server, disposed at the end of the block; its client is added with a fourth
            // argument 0, and the test treats the user it signs in as no administrator.
            using (var other = new NoahCloudAppApi.CloudApiServer())
            {
                int port = CloudFixtureNewPort();
                other.AddClient("NoahDatabaseCoreCloud", "user-secret", "assistant", 0);
                other.Start($"http://127.0.0.1:{port}/");
                var core = new NoahDatabaseCoreCloud("http://127.0.0.1", port, "user-secret", "http://127.0.0.1", port);
                await core.ConnectAsync();

                // User id 2 is expected not to be the signed-in user, so writing its setup is
                // refused with the user access-rights code.
                var e = await Assert.ThrowsAsync<NoahException>(() => core.PutUserSetupAsync(2, 5, new byte[] { 1 }));
                Assert.Equal(ENOAHErrorCode.NOAH_ERROR_NO_ACCESSRIGHTS_FOR_USER, e.ErrorCode);
                // This new server holds no patient 77, so a setup for it is refused with the same
                // code.
                e = await Assert.ThrowsAsync<NoahException>(() => core.PutPatientSetupAsync(77, 5, new byte[] { 1 }));
                Assert.Equal(ENOAHErrorCode.NOAH_ERROR_NO_ACCESSRIGHTS_FOR_USER, e.ErrorCode);
                // A delete the cloud refuses is not taken for done.
                await Assert.ThrowsAnyAsync<Exception>(() => core.DeleteUnBoundActionAsync(987654));
                // A patient this user creates can take a setup, and the setup reads back
                // unchanged.
                Patient own = await core.PutPatientAsync(new Patient { FirstName = "New", LastName = "Patient" });
                await core.PutPatientSetupAsync(own.m_intN_PatientID, 5, new byte[] { 1 });
                Assert.Equal(new byte[] { 1 }, await core.GetPatientSetupAsync(own.m_intN_PatientID, 5));
            }
        }

        [Fact]
        public async Task ACallBeforeConnectIsRefusedAsNotConnected()
        {
            // The instance is built but never connected.
            var core = new NoahDatabaseCoreCloud("http://127.0.0.1", cloud.Port, CloudFixture.Secret, "http://127.0.0.1", cloud.Port);

            // The call must fail with the not-connected code before any request is sent.
            var e = await Assert.ThrowsAsync<NoahException>(() => core.GetSessionsAsync(1));
            Assert.Equal(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED, e.ErrorCode);
        }

        /// <summary>
        /// Binds port 0 on loopback so the operating system picks a free port, reads the port
        /// number and releases it so the second server can bind it.
        /// </summary>
        private static int CloudFixtureNewPort()
        {
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
