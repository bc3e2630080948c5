/*
 * Checks the library's tenant-wide operations: global lists and their version counter,
 * manufacturers and their setups, app permissions, configuration data and the table of contents,
 * unbound actions, preferences, client settings, the activity log, global files and limits, how
 * wrapper objects become notifications, login checks, sign-out and the caches. All tests share the
 * fixture's server. Most tests seed data straight into it through its Add and Set methods and read
 * it back through the library. Where the library only writes, the tests read through the fixture's
 * wrapper or through the server's recorded Requests and ActivityLogs. The cache tests use those
 * request counts to tell a cached read from a fresh one.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using interop.NoahErrorDef;
using NoahDataInterfaces;
using NoahDataInterfacesExt;
using NoahDataObjects;
using NoahServerProxy;
using NoahSystemCS_SharedLib;
using Xunit;

namespace NoahDatabaseCoreCloud.Tests
{
    /// <summary>
    /// The tenant-wide jobs of the library's public class (configuration, global lists,
    /// manufacturers, permissions, settings, log, sign-in and caches) against the cloud API stand-in.
    /// </summary>
    public class TenantDataTests : IClassFixture<CloudFixture>
    {
        /// <summary>
        /// The same fixture instance for every test in the class, so server data and request counts
        /// build up across tests.
        /// </summary>
        private readonly CloudFixture cloud;

        public TenantDataTests(CloudFixture cloud) { this.cloud = cloud; }

        [Fact]
        public async Task ManufacturersAndTheGlobalListsAreReadWithTheirVersion()
        {
            NoahDatabaseCoreCloud core = await cloud.ConnectedAsync();
            // The version is read before the four lists are seeded; the later read must be
            // strictly greater, so adding list items has to raise it.
            int version = await core.GetGlobobVersionAsync();
            cloud.Server.AddGlobalListItem("actionCategories", 1, "Audiometry");
            // The data-type item is added with two extra numbers, 1 and 2, and the test expects
            // them back as that type's Formats array.
            cloud.Server.AddGlobalListItem("dataTypes", 3, "Audiogram", 1, 2);
            cloud.Server.AddGlobalListItem("moduleCategories", 2, "Fitting");
            cloud.Server.AddGlobalListItem("protocols", 5, "HIMSA");

            Assert.True(await core.GetGlobobVersionAsync() > version);
            Assert.Equal("Acme Hearing", (await core.GetManufacturersAsync()).Single(m => m.Id == 17).Name);
            // GetManufacturerAsync takes a guid, so the guid of manufacturer 17 is read straight
            // from the API through the fixture's wrapper.
            Guid acme = (await cloud.NewWrapper().ManufacturersGetByCodeAsync(17)).Guid;
            Assert.Equal(17, (await core.GetManufacturerAsync(acme)).Id);
            // A guid that belongs to no manufacturer returns null instead of throwing.
            Assert.Null(await core.GetManufacturerAsync(Guid.NewGuid()));
            Assert.Equal("Audiometry", (await core.GetActionCategoriesAsync()).Single().Name);
            Assert.Equal(new short[] { 1, 2 }, (await core.GetDataTypesAsync()).Single().Formats);
            Assert.Equal(2, (await core.GetModuleCategoriesAsync()).Single().Code);
            Assert.Equal("HIMSA", (await core.GetProtocolsAsync()).Single().Name);
        }

        [Fact]
        public async Task ManufacturerSetupsArePutReplacedAndFoundByKey()
        {
            NoahDatabaseCoreCloud core = await cloud.ConnectedAsync();
            await core.PutManufacturerSetupAsync(new[]
            {
                new ManufacturerSetup { ManufacturerID = 17, Key = "fit", SetupData = new byte[] { 1 } },
                new ManufacturerSetup { ManufacturerID = 17, Key = "log", SetupData = new byte[] { 2 } }
            });
            // The second put sends only key "fit" for manufacturer 17.
            await core.PutManufacturerSetupAsync(new[] { new ManufacturerSetup { ManufacturerID = 17, Key = "fit", SetupData = new byte[] { 3 } } });

            // Both keys remain and "fit" holds the newer data {3}, so a put replaces only the keys
            // it sends and keeps the others.
            Assert.Equal(new[] { "fit", "log" }, (await core.GetManufacturerSetupKeysAsync(17)).OrderBy(k => k));
            Assert.Equal(new byte[] { 3 }, (await core.GetManufacturerSetupAsync(17, new[] { "fit" })).Single().SetupData);
            // Manufacturer 18 has no setups, and the result is an empty array rather than null.
            Assert.Empty(await core.GetManufacturerSetupKeysAsync(18));
        }

        [Fact]
        public async Task AppPermissionsArePutReadAndDeleted()
        {
            NoahDatabaseCoreCloud core = await cloud.ConnectedAsync();
            AppPermission share = AppPermission.MakeAppPermission(4, "Share", NoahDataObjects.DataType.Boolean, true, true, false, 0, 0);
            AppPermission note = AppPermission.MakeAppPermission(5, "Note", NoahDataObjects.DataType.String, false, false, false, 1, 40);
            await core.PutAppPermissionsAsync(new[] { share, note });

            // Permission 5 comes back with MaxLength 40, the value passed as the last argument to
            // MakeAppPermission.
            Assert.Equal(40, (await core.GetAppPermissionsAsync()).Single(p => p.PermissionID == 5).MaxLength);
            // The delete takes the permission objects themselves; afterwards only 5 is listed,
            // which also means the server holds no other permissions.
            await core.DelAppPermissionsAsync(new[] { share });
            Assert.Equal(new[] { 5 }, (await core.GetAppPermissionsAsync()).Select(p => p.PermissionID));
        }

        [Fact]
        public async Task ConfigurationDataIsPutOnceReadAndDeleted()
        {
            NoahDatabaseCoreCloud core = await cloud.ConnectedAsync();
            NoahCloudCfgDatabaseInterface cfg = core.CfgDatabaseInterface;
            // The first write for this name and pair of numbers stores b='1'.
            await cfg.PutConfigurationDataAsync("ModuleCfg", 1, 2, Encoding.UTF8.GetBytes("<a b='1'/>"));
            // A second write to the same key is expected to leave the first value in place, as the
            // read below shows.
            await cfg.PutConfigurationDataAsync("ModuleCfg", 1, 2, Encoding.UTF8.GetBytes("<a b='2'/>"));

            // The read returns through an out parameter; for a key with no data, such as third
            // value 3, that parameter is null.
            cfg.GetConfigurationData("ModuleCfg", 1, 2, out byte[] data);
            Assert.Equal("<a b='1'/>", Encoding.UTF8.GetString(data));
            cfg.GetConfigurationData("ModuleCfg", 1, 3, out byte[] none);
            Assert.Null(none);
            // After the delete, the same key reads back null.
            await cfg.DeleteConfigurationDataAsync("ModuleCfg", 1, 2);
            cfg.GetConfigurationData("ModuleCfg", 1, 2, out data);
            Assert.Null(data);

            // The values of a scope record are updated by its id.
            int notes = cloud.Server.AddConfiguration("Notes", "{\"scope\":\"Notes\"}");
            // The scope write goes to "Notes", a scope record that the server numbered notes on
            // the line above.
            await cfg.PutConfigurationdataByScopeAsync("Notes", Encoding.UTF8.GetBytes("{\"a\":\"1\"}"));
            // The update is addressed by the scope record's id, not by its name.
            await cfg.UpdateConfigurrationDataByIdAsync(notes, Encoding.UTF8.GetBytes("{\"a\":\"2\"}"));
            // The stored values are read through the wrapper under the record name
            // "values:Configuration Data:" followed by that id, and they must now hold a = 2.
            var values = (await cloud.NewWrapper().ApiClient.ConfigurationsGetPagedAsync("values:Configuration Data:" + notes, 0, 1)).Items.Single();
            Assert.Contains("\"a\":\"2\"", values.ObjectValue["Notes"].ToString());
        }

        [Fact]
        public async Task TheTableOfContentsIsReadWhenItsVersionIsThisOne()
        {
            NoahDatabaseCoreCloud core = await cloud.ConnectedAsync();
            int toc = cloud.Server.AddConfiguration("TOC", "{\"scope\":\"TOC\"}");
            // Each TOC scope record has a "Configuration Data:" record holding its TOCVersion;
            // this one has 416 and FrontBundle "fb".
            cloud.Server.AddConfiguration("Configuration Data:" + toc, "{\"TOCVersion\":416,\"FrontBundle\":\"fb\",\"Version\":\"v1\"}");
            int old = cloud.Server.AddConfiguration("TOC-old", "{\"scope\":\"TOC\"}");
            // An older TOC record with TOCVersion 415, which the test expects the library to skip.
            cloud.Server.AddConfiguration("Configuration Data:" + old, "{\"TOCVersion\":415,\"FrontBundle\":\"x\",\"Version\":\"v0\"}");

            CfgProperty[] properties = await core.CfgDatabaseInterface.GetConfigurationDataAsync("TOC");
            // Only the 416 record's FrontBundle and Version are returned, in that order;
            // TOCVersion itself is not one of the properties.
            Assert.Equal("FrontBundle=fb;Version=v1", string.Join(";", properties.Select(p => p.Name + "=" + p.Value)));
            core.CfgDatabaseInterface.GetAllConfigurationDataByScope("TOC", out CfgScopeValues all);
            // The scope listing holds only the 416 record, identified by its own id.
            Assert.Equal(toc, all.Children.Single().Id);

            // A record after the skipped one keeps its own id.
            int newer = cloud.Server.AddConfiguration("TOC-new", "{\"scope\":\"TOC\"}");
            // A second 416 record added after the skipped 415 one.
            cloud.Server.AddConfiguration("Configuration Data:" + newer, "{\"TOCVersion\":416,\"FrontBundle\":\"fb\",\"Version\":\"v2\"}");
            core.CfgDatabaseInterface.GetAllConfigurationDataByScope("TOC", out all);
            // Both 416 records are listed, each with its own id, in the order they were added; the
            // skipped record does not move any id.
            Assert.Equal(new[] { toc, newer }, all.Children.Select(c => c.Id));
        }

        [Fact]
        public async Task UnboundActionsKeepTheirDataAndReferences()
        {
            NoahDatabaseCoreCloud core = await cloud.ConnectedAsync();
            var action = new UnBoundAction();
            // PutUnBoundAction writes the new ActionID back through ref; the second action below
            // is stored with null private data.
            core.PutUnBoundAction(ref action, new byte[] { 1 }, new byte[] { 2 });
            var other = new UnBoundAction();
            core.PutUnBoundAction(ref other, new byte[] { 3 }, null);

            // A window from an hour before now to an hour after contains the new action, while a
            // window one to two days back is empty.
            Assert.Contains(action.ActionID, await core.GetUnBoundActionIDsAsync(DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1)));
            Assert.Empty(await core.GetUnBoundActionIDsAsync(DateTime.Now.AddDays(-2), DateTime.Now.AddDays(-1)));
            // The read by a list of ids is expected to return the actions in the order the ids
            // were asked for.
            Assert.Equal(new[] { action.ActionID, other.ActionID }, (await core.GetUnBoundActionsAsync(new[] { action.ActionID, other.ActionID })).Select(a => a.ActionID));
            core.GetUnBoundActionData(action.ActionID, out byte[] publicData, out byte[] privateData);
            Assert.Equal(new byte[] { 2 }, privateData);
            await core.PutUnBoundActionReferencesAsync(action.ActionID, new[] { other.ActionID });
            Assert.Equal(new[] { other.ActionID }, await core.GetUnBoundActionReferencesAsync(action.ActionID));
            // Deleting the references leaves the action's data alone, as the public data read
            // afterwards is still {1}.
            await core.DeleteUnBoundActionReferencesAsync(action.ActionID);
            Assert.Empty(await core.GetUnBoundActionReferencesAsync(action.ActionID));
            core.GetUnBoundActionData(action.ActionID, out publicData, out _);
            Assert.Equal(new byte[] { 1 }, publicData);

            await core.DeleteUnBoundActionAsync(action.ActionID);
            // After the delete, the read returns null.
            Assert.Null(await core.GetUnBoundActionAsync(action.ActionID));
        }

        [Fact]
        public async Task APreferenceIsSetOnceUnlessTheUpdateIsAllowed()
        {
            NoahDatabaseCoreCloud core = await cloud.ConnectedAsync();
            await core.SetPreferenceAsync(7, new byte[] { 1 }, false);

            // Without the update flag, a second write to key 7 fails with
            // NoahDatabaseWriteErrorException and the database-write code, and the first value
            // stays.
            var e = await Assert.ThrowsAsync<NoahDatabaseWriteErrorException>(() => core.SetPreferenceAsync(7, new byte[] { 2 }, false));
            Assert.Equal(ENOAHErrorCode.NOAH_ERROR_DATABASE_WRITE, e.ErrorCode);
            Assert.Equal(new byte[] { 1 }, await core.GetPreferenceAsync(7));
            // With the flag true, the same write replaces the value; a key never set, such as 8,
            // reads back null.
            await core.SetPreferenceAsync(7, new byte[] { 3 }, true);
            Assert.Equal(new byte[] { 3 }, await core.GetPreferenceAsync(7));
            Assert.Null(await core.GetPreferenceAsync(8));
        }

        [Fact]
        public async Task GlobalClientSettingsAreSetReplacedAndRemoved()
        {
            NoahDatabaseCoreCloud core = await cloud.ConnectedAsync();
            await core.SetGlobalClientSettingsAsync("colours", new[] { 1, 2 });
            // The second set under the same name replaces the first, so the read returns {3}.
            await core.SetGlobalClientSettingsAsync("colours", new[] { 3 });

            // The read returns an object, which the test casts back to the int array it stored.
            Assert.Equal(new[] { 3 }, (int[])await core.GetGlobalClientSettingsAsync("colours"));
            // The setting is stored as tenant metadata under context "ClientSettings" and its
            // name, so its id is read through the wrapper and GetTenantMetadataAsync finds it by
            // that id.
            Guid id = (await cloud.NewWrapper().MetadataGetByContextAndNameAsync("ClientSettings", "colours")).Id;
            Assert.Equal("colours", (await core.GetTenantMetadataAsync(id)).Name);
            await core.RemoveGlobalClientSettingsAsync("colours");
            // After removal the read returns null.
            Assert.Null(await core.GetGlobalClientSettingsAsync("colours"));
        }

        [Fact]
        public async Task TheHipaaLogRecordsWhileTheCloudRecords()
        {
            NoahDatabaseCoreCloud core = await cloud.ConnectedAsync();
            // The library reports that recording is on.
            Assert.Equal(HIPAALogCapabilities.HIPAALOG_NOAH_RECORDING_IS_ON, await core.HIPAALogGetCapabiltiesAsync());

            await core.HIPAALogAddRecAsync(new HIPAALogRec { Time = DateTime.Now, UserId = 1, PatientId = 4, Event = "opened" });

            // An added record appears as the server's latest activity log entry, carrying its
            // Event text.
            Assert.Equal("opened", (string)cloud.Server.ActivityLogs.Last()["Event"]);
        }

        [Fact]
        public async Task TheCloudTellsItsFilesVersionLimitsAndPortals()
        {
            NoahDatabaseCoreCloud core = await cloud.ConnectedAsync();
            // Before the server has any global files or limits, the latest file is null and the
            // maximum size is 0.
            Assert.Null(await core.GetLatestNoahGlobalFileAsync(NoahGlobalFilesType.NoahDTA));
            Assert.Equal(0, (await core.GetMaxBlobSizesAsync()).MaxSize);
            cloud.Server.AddGlobalFile(1, 2, new byte[] { 2 });
            cloud.Server.AddGlobalFile(1, 3, new byte[] { 3 });
            // Only the second limit, 50, is checked below, as MaxCountPerMonth; the first is 1 <<
            // 20, which is 1048576.
            cloud.Server.SetBlobSizeLimits(1 << 20, 50);
            cloud.Server.AddPortal("Clinic", "http://127.0.0.1/portal");

            NoahGlobalFiles latest = await core.GetLatestNoahGlobalFileAsync(NoahGlobalFilesType.NoahDTA);
            // Of the two files added with second arguments 2 and 3, the latest returned is version
            // 3, with its data {3}.
            Assert.Equal(3, latest.Version);
            Assert.Equal(new byte[] { 3 }, latest.Data);
            Assert.Equal("NoahCloudAppApi", (await core.GetCloudVersionInfoAsync()).Name);
            Assert.Equal(50, (await core.GetMaxBlobSizesAsync()).MaxCountPerMonth);
            Assert.Equal("http://127.0.0.1/portal", (await core.GetPortalInfosAsync()).Single().Url);
        }

        [Fact]
        public void EachNamedWrapperKindGivesItsNotificationAndAnythingElseNone()
        {
            // No ConnectAsync here: the test expects wrapper handling to map objects to
            // notifications without a sign-in.
            var core = new NoahDatabaseCoreCloud("http://127.0.0.1", cloud.Port, CloudFixture.Secret, "http://127.0.0.1", cloud.Port);
            // Each case holds a wrapper kind, an optional m_Type, and the data object type and
            // reason the notification must carry.
            var cases = new (NoahDataObjectWrapper.NoahDataObjectWrapperTypes, Type, Guid, DatabaseNotification.Reasons)[]
            {
                (NoahDataObjectWrapper.NoahDataObjectWrapperTypes.NoahDataObjectWrapperTypeDatabaseNotification, typeof(Preference[]), DatabaseNotification.DataObjectTypes.Preferences, DatabaseNotification.Reasons.ResultsReceived),
                (NoahDataObjectWrapper.NoahDataObjectWrapperTypes.NoahDataObjectWrapperTypeDatabaseNotification0, typeof(Session), DatabaseNotification.DataObjectTypes.Sessions, DatabaseNotification.Reasons.RequestCompleted),
                (NoahDataObjectWrapper.NoahDataObjectWrapperTypes.NoahDataObjectWrapperTypePatientSetupData0, null, DatabaseNotification.DataObjectTypes.PatientSetup, DatabaseNotification.Reasons.RequestCompleted),
                (NoahDataObjectWrapper.NoahDataObjectWrapperTypes.NoahDataObjectWrapperTypeActions1, null, DatabaseNotification.DataObjectTypes.ActionsFiltered, DatabaseNotification.Reasons.ResultsReceived),
                (NoahDataObjectWrapper.NoahDataObjectWrapperTypes.NoahDataObjectWrapperTypeMDIReleaseError, null, DatabaseNotification.DataObjectTypes.InternalError, DatabaseNotification.Reasons.MDIReleaseError),
                (NoahDataObjectWrapper.NoahDataObjectWrapperTypes.NoahDataObjectWrapperTypeManufacturerSetupString0, null, DatabaseNotification.DataObjectTypes.ManufacturerSetupStringAll, DatabaseNotification.Reasons.RequestCompleted),
            };
            foreach (var (kind, type, expected, reason) in cases)
            {
                Guid request = Guid.NewGuid();
                // The request guid travels on the wrapper as m_objGuid.
                object wrapper = new NoahDataObjectWrapper { m_NoahDataObjectWrapperType = kind, m_Type = type, m_objGuid = request };
                DatabaseNotification notification = core.HandleNoahDataObjectWrapper(ref wrapper);
                // The four fields are compared together as one tuple: the expected type and
                // reason, the wrapper's guid as RequestGuid, and CloudDB as the origin.
                Assert.Equal((expected, reason, request, DatabaseNotification.Origins.CloudDB), (notification.DataObjectType, notification.Reason, notification.RequestGuid, notification.Origin));
            }

            // For the error kind, the data object type is set through m_guidDataObjectType; only
            // the SqlCmdError reason is checked.
            object error = new NoahDataObjectWrapper { m_NoahDataObjectWrapperType = NoahDataObjectWrapper.NoahDataObjectWrapperTypes.NoahDataObjectWrapperTypeDatabaseNotificationError, m_guidDataObjectType = DatabaseNotification.DataObjectTypes.Users };
            Assert.Equal(DatabaseNotification.Reasons.SqlCmdError, core.HandleNoahDataObjectWrapper(ref error).Reason);
            object notAWrapper = "patients";
            // An object that is not a NoahDataObjectWrapper, such as a string, returns null.
            Assert.Null(core.HandleNoahDataObjectWrapper(ref notAWrapper));
        }

        [Fact]
        public async Task ALoginIsValidOnlyWithTheRightPasswordAndUsersAreReadWithoutOne()
        {
            // The password is set on the server before the sign-in; the tenant id is read from the
            // signed-in account through the wrapper.
            cloud.Server.SetPassword("audiologist", "right");
            NoahDatabaseCoreCloud core = await cloud.ConnectedAsync();
            Guid tenant = (await cloud.NewWrapper().UserAccountsGetSelfAsync()).TenantId;

            // The right password gives true and user id 1, whether it is passed as a string or as
            // a UserPasswordToken.
            Assert.True(core.ValidateLogin(tenant, "audiologist", "right", out int userId));
            Assert.Equal(1, userId);
            Assert.True(core.ValidateLogin(tenant, "audiologist", new UserPasswordToken("right"), out _));
            // A wrong password gives false and sets userId back to 0, even though the previous
            // call set it to 1.
            Assert.False(core.ValidateLogin(tenant, "audiologist", "wrong", out userId));
            Assert.Equal(0, userId);
            // The right name and password under a different tenant guid also fail.
            Assert.False(core.ValidateLogin(Guid.NewGuid(), "audiologist", "right", out _));
            // DataAccessNoLoginAsync chooses by the type of its request: an empty Noah4User array
            // yields the users, and a string yields null.
            Assert.Contains(((Noah4User[])await core.DataAccessNoLoginAsync(new Noah4User[0])), u => u.UserName == "audiologist");
            Assert.Null(await core.DataAccessNoLoginAsync("no request"));
        }

        [Fact]
        public async Task LogOffAndInvalidationNeedANewConnectAndTheSubscriptionIsSetUpOnce()
        {
            NoahDatabaseCoreCloud core = await cloud.ConnectedAsync();
            Guid subscription = await core.EnsureEventSubscrSetUpAsync();
            // A second call returns the same subscription guid instead of setting up another
            // subscription.
            Assert.Equal(subscription, await core.EnsureEventSubscrSetUpAsync());

            // Invalidation drops the sign-in, so later calls fail with the not-connected code
            // until ConnectAsync runs again.
            await core.InvalidateAuthenticationAsync();
            var e = await Assert.ThrowsAsync<NoahException>(() => core.GetSessionsAsync(1));
            Assert.Equal(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED, e.ErrorCode);
            await core.ConnectAsync();
            await core.LogOffOnThisDeviceAsync();
            // The test expects two logoff requests on the server by this point, one from the
            // invalidation and one from LogOffOnThisDeviceAsync.
            Assert.Equal(2, cloud.Server.Requests.Count(r => r == "POST connect/logoff"));
            await Assert.ThrowsAsync<NoahException>(() => core.GetSessionsAsync(1));
            await core.ConnectAsync();
            // After a fresh ConnectAsync, calls work again; patient 1 has no sessions, so the list
            // is empty rather than an error.
            Assert.Empty(await core.GetSessionsAsync(1));
        }

        [Fact]
        public async Task CachedIdsUsersAndFastViewsAreReadAgainOnlyOnceRemoved()
        {
            NoahDatabaseCoreCloud core = await cloud.ConnectedAsync();
            // A patient id looked up before the patient exists stays unknown until it is removed.
            await Assert.ThrowsAnyAsync<Exception>(() => core.PutPatientIdentificationAsync(7101, 17, "A"));
            // A second connection creates patient 7101, so that the first connection's cache is
            // left untouched.
            await (await cloud.ConnectedAsync()).PutPatientAsync(new Patient { m_intN_PatientID = 7101, FirstName = "Late", LastName = "Comer" });
            // The first connection still fails because its lookup of 7101 was cached before the
            // patient existed; only PatientLegacyIdsCacheRemove clears that.
            await Assert.ThrowsAnyAsync<Exception>(() => core.PutPatientIdentificationAsync(7101, 17, "A"));
            core.PatientLegacyIdsCacheRemove(7101);
            await core.PutPatientIdentificationAsync(7101, 17, "A");
            Assert.Equal(new[] { 7101 }, await core.GetPatientFromIdentificationAsync("A", 17));

            User self = await core.GetUserAsync(1);
            // Counts "GET users" requests so far, to see whether the reads below reach the server.
            int reads = cloud.Server.Requests.Count(r => r == "GET users");
            core.UsersCacheAddExpired(self.UserGuid);
            Assert.Equal(self.UserName, (await core.GetUserAsync(1)).UserName);
            // After an expired entry is added for this user, the read returns the name with no new
            // "GET users" request.
            Assert.Equal(reads, cloud.Server.Requests.Count(r => r == "GET users"));
            core.UsersCacheRemove(self.UserGuid);
            Assert.Equal(self.UserName, (await core.GetUserAsync(1)).UserName);
            // Removing the entry makes the next read send a new "GET users" request.
            Assert.True(cloud.Server.Requests.Count(r => r == "GET users") > reads);

            // A separate manager, because FastViewsEnabledCache belongs to CloudDataManager.
            CloudDataManager manager = cloud.NewManager();
            await manager.ConnectAsync();
            Assert.False(await manager.FastViewsEnabledCache.GetAsync(manager));
            cloud.Server.SetFastView(34, true);
            // Turning on FastView for module 34 on the server does not change the cached false;
            // only Clear makes the next read return true.
            Assert.False(await manager.FastViewsEnabledCache.GetAsync(manager));
            manager.FastViewsEnabledCache.Clear();
            Assert.True(await manager.FastViewsEnabledCache.GetAsync(manager));
        }
    }
}
