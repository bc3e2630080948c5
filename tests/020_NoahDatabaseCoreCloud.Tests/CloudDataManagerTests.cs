/*
 * Exercises CloudDataManager end to end against the loopback cloud API server that CloudFixture
 * starts once for the whole class, so patients, sessions and users made by one test remain visible
 * to the others. Records the manager only reads are created through a separately signed-in
 * ApiClientWrapper. The LegacyId values it returns are then passed to the manager's lookups,
 * writes and deletes. Most tests create, read back, update, delete and confirm the record is gone,
 * and each uses its own patient numbers so the shared server state does not collide. The last two
 * tests cover the FastViewsEnabled cache and the AggregateExFilter helpers.
 */
using System;
using System.Linq;
using System.Runtime.Caching;
using System.Threading.Tasks;
using Noah.Cloud.App.ApiClient.Exceptions;
using Noah.Cloud.App.Public.Model;
using NoahDatabaseCoreCloud.Helpers;
using NoahDatabaseCoreCloud.Helpers.Caches;
using Xunit;

namespace NoahDatabaseCoreCloud.Tests
{
    /// <summary>
    /// IClassFixture gives every test in this class the same CloudFixture instance, and with it the
    /// same server and data.
    /// </summary>
    public class CloudDataManagerTests : IClassFixture<CloudFixture>
    {
        private readonly CloudFixture cloud;

        public CloudDataManagerTests(CloudFixture cloud) { this.cloud = cloud; }

        /// <summary>
        /// Goes straight to the API rather than through the manager, so the manager's reads are
        /// checked against a record it did not write itself.
        /// </summary>
        private async Task<Patient> NewPatientAsync(string patientNo, string first, string last)
        {
            return await cloud.NewWrapper().PatientsPostCreateAsync(new CreatePatientRequest { PatientNo = patientNo, FirstName = first, LastName = last });
        }

        [Fact]
        public async Task ConnectSignsInAndReadsTheUser()
        {
            CloudDataManager manager = cloud.NewManager();
            await manager.ConnectAsync();

            Assert.True(manager.Authenticated);
            // The fixture's client is expected to sign in as user 1, the same id that
            // UsersAreCreatedAndFoundByInitials expects to be an administrator.
            Assert.Equal(1, manager.CurrentUserId);
            Assert.NotEqual(Guid.Empty, manager.TenantId);
        }

        [Fact]
        public async Task ConnectWithAWrongTokenIsRefused()
        {
            CloudDataManager manager = cloud.NewManager("not-the-token");

            // A wrong secret surfaces as a NoahHttpException with status 400, and Authenticated
            // must stay false afterwards.
            var e = await Assert.ThrowsAsync<NoahHttpException>(() => manager.ConnectAsync());
            Assert.Equal(System.Net.HttpStatusCode.BadRequest, e.StatusCode);
            Assert.False(manager.Authenticated);
        }

        [Fact]
        public async Task PatientsAreFoundByNumberNameAndIdentificationAndDeleted()
        {
            CloudDataManager manager = cloud.NewManager();
            Patient patient = await NewPatientAsync("P-100", "Ada", "Lovelace");

            Assert.True(await manager.DoesPatientExistsAsync(patient.LegacyId));
            Assert.Equal(patient.LegacyId, await manager.GetPatientIDFromPatientNoAsync("P-100"));
            // An unknown patient number yields -1 rather than an exception.
            Assert.Equal(-1, await manager.GetPatientIDFromPatientNoAsync("P-none"));
            // Name lookup ignores case: an all-lowercase first name and an all-uppercase last name
            // both match the patient created above.
            Assert.Equal(new[] { patient.LegacyId }, await manager.GetNoah4PatientIdsByFirstLastNameAsync("ada", "LOVELACE"));

            // Identifications are keyed by value and number; 17 is the manufacturer id that
            // CloudFixture registers on the server.
            await manager.PutPatientIdentificationAsync(patient.LegacyId, 17, "HI-1");
            Assert.Equal(new[] { patient.LegacyId }, await manager.GetPatientFromIdentificationAsync("HI-1", 17));
            await manager.DeletePatientIdentificationAsync(patient.LegacyId, 17, "HI-1");
            // After the delete the lookup returns an empty result rather than null or an
            // exception.
            Assert.Empty(await manager.GetPatientFromIdentificationAsync("HI-1", 17));

            await manager.DeletePatientAsync(patient.LegacyId);
            Assert.False(await manager.DoesPatientExistsAsync(patient.LegacyId));
        }

        [Fact]
        public async Task SessionsAndActionsRoundTrip()
        {
            CloudDataManager manager = cloud.NewManager();
            ApiClientWrapper wrapper = cloud.NewWrapper();
            Patient patient = await NewPatientAsync("P-200", "Alan", "Turing");

            // Session id 0 asks for a new session; passing the returned id back updates that
            // session and must return the same id.
            int sessionId = await manager.PutSessionAsync(0, patient.LegacyId, new DateTime(2024, 5, 1));
            Assert.Equal(sessionId, await manager.PutSessionAsync(sessionId, patient.LegacyId, DateTime.Now));
            var sessions = await manager.GetNoah4SessionsForPatientAsync(patient.LegacyId);
            // Assert.Single also proves the second PutSessionAsync did not add a second session.
            Assert.Equal(sessionId, Assert.Single(sessions).ID);
            Assert.Equal(patient.LegacyId, (await manager.GetSessionAsync(sessionId)).m_intN_PatientID);

            // The action is made through the wrapper against the session's legacy id; the manager
            // then reads its public and private blobs back through out parameters.
            var action = await wrapper.ActionsPostCreateLegacyAsync(new CreateActionLegacyRequest { SessionLegacyId = sessionId, ModuleId = 5, DataTypeCode = 1, PublicData = new byte[] { 1, 2 }, PrivateData = new byte[] { 9 } });
            manager.GetActionData(action.LegacyId, out byte[] publicData, out byte[] privateData);
            Assert.Equal(new byte[] { 1, 2 }, publicData);
            Assert.Equal(new byte[] { 9 }, privateData);

            await manager.PutActionReferencesAsync(action.LegacyId, new[] { 7, 8 });
            Assert.Equal(new[] { 7, 8 }, await manager.GetActionReferencesAsync(action.LegacyId, true));

            // Attaches a preview to the action by its Guid; GetFastView then reads it by LegacyId,
            // and its Format is expected to come back as Pdf.
            await wrapper.ActionPreviewPostCreateAsync(action.Guid, new CreatePreviewRequest { Format = 1, Version = 2, Data = new byte[] { 37 } });
            manager.GetFastView(action.LegacyId, out NoahDataObjects.FastView fastView);
            Assert.Equal(NoahDataObjects.FastView.DataFormat.Pdf, fastView.Format);
            // Id 1 is passed alongside the action to show that ids without a preview are filtered
            // out of the result.
            Assert.Equal(new[] { action.LegacyId }, await manager.GetActionIDsWithFastViewAsync(new[] { action.LegacyId, 1 }));
            await manager.DeleteFastViewAsync(action.LegacyId);
            // Once deleted, GetFastView sets its out parameter to null instead of throwing.
            manager.GetFastView(action.LegacyId, out fastView);
            Assert.Null(fastView);

            // The action is deleted before its session, the reverse of the order they were created
            // in.
            await manager.DeleteActionAsync(action.LegacyId);
            Assert.False(await manager.DoesActionExistsAsync(action.LegacyId));
            await manager.DeleteSessionAsync(sessionId);
            Assert.False(await manager.DoesSessionExistsAsync(sessionId));
        }

        [Fact]
        public async Task UnboundActionsAreStoredReferencedAndFoundByDate()
        {
            CloudDataManager manager = cloud.NewManager();
            var action = new NoahDataObjects.UnBoundAction();

            // ActionID starts unset, so the first call creates the action and writes the new id
            // back through ref; the second call reuses that id and updates it.
            manager.PutUnBoundAction(ref action, new byte[] { 4 }, new byte[] { 5 });
            Assert.True(action.ActionID > 0);
            manager.PutUnBoundAction(ref action, new byte[] { 6 }, null);
            // Only the public blob is checked; the second put passed null for the private one.
            manager.GetUnBoundActionData(action.ActionID, out byte[] publicData, out _);
            Assert.Equal(new byte[] { 6 }, publicData);

            await manager.PutUnBoundActionReferencesAsync(action.ActionID, new[] { 3 });
            Assert.Equal(new[] { 3 }, await manager.GetUnBoundActionReferencesAsync(action.ActionID));
            // The one-hour window around now has to contain the action just stored, and a window
            // two days back must not.
            Assert.Contains(action.ActionID, await manager.GetUnboundActionIDsAsync(DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1)));
            Assert.DoesNotContain(action.ActionID, await manager.GetUnboundActionIDsAsync(DateTime.Now.AddDays(-2), DateTime.Now.AddDays(-1)));

            await manager.DeleteUnBoundActionAsync(action.ActionID);
            Assert.False(await manager.DoesUnBoundActionExistsAsync(action.ActionID));
        }

        [Fact]
        public async Task PatientSetupIsCreatedThenUpdatedAndDeleted()
        {
            CloudDataManager manager = cloud.NewManager();
            Patient patient = await NewPatientAsync("P-300", "Grace", "Hopper");

            // Both puts use the same patient and key 12, so the second overwrites the first and
            // the read returns the later blob.
            await manager.PutPatientSetupAsync(patient.LegacyId, 12, new byte[] { 1 });
            await manager.PutPatientSetupAsync(patient.LegacyId, 12, new byte[] { 2 });
            Assert.Equal(new byte[] { 2 }, await manager.GetPatientSetupAsync(patient.LegacyId, 12));

            await manager.DeletePatientSetupAsync(patient.LegacyId, 12);
            // After deletion the read returns null rather than an empty array.
            Assert.Null(await manager.GetPatientSetupAsync(patient.LegacyId, 12));
        }

        [Fact]
        public async Task UsersAreCreatedAndFoundByInitials()
        {
            CloudDataManager manager = cloud.NewManager();

            int userId = await manager.PutUserAsync(new NoahSystemCS_SharedLib.Noah4User { UserName = "jdoe", Initials = "JD", Name = "John" });
            Assert.Equal(userId, await manager.GetUserIDFromInitialsAsync("JD"));
            // Unknown initials give 0, unlike patient numbers, which give -1.
            Assert.Equal(0, await manager.GetUserIDFromInitialsAsync("??"));
            Assert.Contains(await manager.GetUsersAsync(), u => u.ID == userId && u.UserName == "jdoe");
            Assert.Equal(1, (await manager.GetUserAsync(1)).IsAdmin);
            Assert.Equal("Administrator", (await manager.GetNoah4UserRoleFromUserIDAsync(1)).Name);
        }

        [Fact]
        public async Task UserRolesAreTheCloudsNoahRoles()
        {
            CloudDataManager manager = cloud.NewManager();

            // Roles come back in a fixed order, and an unknown role id returns null.
            Assert.Equal(new[] { "User", "Administrator", "SuperUser" }, (await manager.GetNoah4UserRolesAsync()).Select(r => r.Name));
            Assert.Equal(1, (await manager.GetNoah4UserRoleAsync(1)).Rights);
            Assert.Null(await manager.GetNoah4UserRoleAsync(9));
        }

        [Fact]
        public async Task PatientsAreSearchedInTheNamedColumnsAndCounted()
        {
            CloudDataManager manager = cloud.NewManager();
            // One patient matches the search on both names, the other only on its last name.
            await NewPatientAsync("Q-1", "Quist", "Quist");
            await NewPatientAsync("Q-2", "Eva", "Quist");

            // The count of all matches comes back through the ref argument, separate from the
            // returned page.
            int? total = null;
            var all = manager.GetNoah4Patients(new NoahSystemCS_SharedLib.Noah4GetPatients { SearchText = "quist" }, ref total);
            Assert.Equal(2, total);
            Assert.Equal(2, all.Length);
            // Restricting SearchColumns to the first-name column leaves only Q-1.
            var byFirstName = manager.GetNoah4Patients(new NoahSystemCS_SharedLib.Noah4GetPatients { SearchText = "quist", SearchColumns = new[] { NoahDataObjects.Patient.colFIRST_NAME } }, ref total);
            Assert.Equal("Q-1", byFirstName.Single().PatientNo);
            // Counting ignores case as well; with no search text the count covers every patient on
            // the shared server, so only a lower bound can be asserted.
            Assert.Equal(2, await manager.GetNoah4PatientsCountAsync(new NoahSystemCS_SharedLib.Noah4GetPatients { SearchText = "Quist" }));
            Assert.True(await manager.GetNoah4PatientsCountAsync(new NoahSystemCS_SharedLib.Noah4GetPatients()) >= 2);
        }

        [Fact]
        public async Task TheBusinessSystemsPatientIdIsSetOnlyForAPatientThatExists()
        {
            CloudDataManager manager = cloud.NewManager();
            Patient patient = await NewPatientAsync("B-1", "Bo", "Bes");

            // The first call creates the value and the second overwrites it; both return the
            // patient id.
            Assert.Equal(patient.LegacyId, await manager.UpdatePatientIdBackEndSystemPatientIdAsync(patient.LegacyId, "BES-1"));
            Assert.Equal(patient.LegacyId, await manager.UpdatePatientIdBackEndSystemPatientIdAsync(patient.LegacyId, "BES-2"));
            // The value is read back directly from patient metadata, context WSI and name
            // BackEndSystemPatientId.
            Assert.Equal("BES-2", (await cloud.NewWrapper().ApiClient.PatientMetadatasLegacyGetByContextAndNameAsync(patient.LegacyId, "WSI", "BackEndSystemPatientId")).Value);
            // For a patient that does not exist the call returns 0 and stores nothing.
            Assert.Equal(0, await manager.UpdatePatientIdBackEndSystemPatientIdAsync(99999, "BES-3"));
        }

        [Fact]
        public async Task FastViewsEnabledIsAskedOnceUntilCleared()
        {
            CloudDataManager manager = cloud.NewManager();
            // A private MemoryCache keeps this check apart from any other cache in the process.
            var fastViewsEnabled = new FastViewsEnabled(new MemoryCache("test"));
            cloud.Server.SetFastView(34, true);

            Assert.True(await fastViewsEnabled.GetAsync(manager));
            cloud.Server.SetFastView(34, false);
            // The server now says false, but the cached answer from the first call is still
            // returned.
            Assert.True(await fastViewsEnabled.GetAsync(manager));
            fastViewsEnabled.Clear();
            // Clear drops the cached answer, so the next call asks the server again and sees
            // false.
            Assert.False(await fastViewsEnabled.GetAsync(manager));
        }

        [Fact]
        public void HttpErrorsAreFoundInsideTaskExceptions()
        {
            var http = new NoahHttpException(System.Net.HttpStatusCode.PreconditionFailed, "");
            // The HTTP error sits two levels deep: inside an InvalidOperationException that is
            // itself inside the AggregateException.
            var wrapped = new AggregateException(new InvalidOperationException("outer", http));

            Assert.Same(http, AggregateExFilter.NoahHttpExFilter(wrapped));
            // With no KeyNotFoundException anywhere in the chain, that filter returns null.
            Assert.Null(AggregateExFilter.KeyNotFoundExFilter(wrapped));
        }
    }
}
