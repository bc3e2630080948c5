/*
 * Exercises the manufacturer and mobile-app routes over HTTP through the shared
 * CloudServerFixture, checking each reply's JSON. Manufacturers are registered on the fixture's
 * cloud side first, and then their setups are put and read back by key. App permissions are seeded
 * directly in the in-process server core's data manager. The routes then store permission
 * packages, accept states and per-user permission states against those ids. xUnit gives every test
 * of the class the same fixture, so its data is shared, and the tests keep to separate ids:
 * manufacturer 7, modules 5 and 6, and module 4.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using NoahDataObjects;
using Xunit;

namespace NoahServerService.Tests
{
    /// <summary>
    /// api/manufacturers and the apps' permission routes of api/noah-mobile, with the data manager
    /// at the cloud API stand-in.
    /// </summary>
    public class ManufacturerAndAppRoutesTests : IClassFixture<CloudServerFixture>
    {
        /// <summary>
        /// Short aliases so each call reads as a verb followed by a route.
        /// </summary>
        static readonly HttpMethod Delete = HttpMethod.Delete, Get = HttpMethod.Get, Put = HttpMethod.Put;
        /// <summary>
        /// xUnit creates this fixture once for the class and passes the same instance to every test
        /// instance.
        /// </summary>
        readonly CloudServerFixture server;

        public ManufacturerAndAppRoutesTests( CloudServerFixture server )
        {
            this.server = server;
        }

        /// <summary>
        /// Every call made through this helper expects 200 OK, which it passes to the fixture's
        /// Call; the reply comes back as a JToken.
        /// </summary>
        JToken Call( HttpMethod method, string route, object body = null )
        {
            return server.Call( HttpStatusCode.OK, method, route, body );
        }

        [Fact]
        public void ManufacturersAndTheirSetupsArePutAndRead()
        {
            // Manufacturer 7 is registered on the fixture's cloud side before the server is asked
            // for its list.
            server.Cloud.AddManufacturer( 7, "Acme" );
            Assert.Contains( Call( Get, "api/manufacturers/manufacturers" ), m => (int)m["Id"] == 7 && (string)m["Name"] == "Acme" );

            // A fresh connection GUID and two setups for manufacturer 7 go in one put, and the
            // route answers true.
            Assert.True( (bool)Call( Put, "api/manufacturers/manufacturers/setup?connectionGuid=" + Guid.NewGuid(), new[]
            {
                new { ManufacturerID = 7, Key = "gain", SetupData = new byte[] { 1, 2 } },
                new { ManufacturerID = 7, Key = "mode", SetupData = new byte[] { 3 } }
            } ) );
            // The keys are sorted before comparing, so the test does not depend on the order the
            // route returns them in.
            Assert.Equal( new[] { "gain", "mode" }, Call( Get, "api/manufacturers/manufacturers/7/setup-keys" ).ToObject<string[]>().OrderBy( k => k ) );
            JToken setup = Call( Get, "api/manufacturers/manufacturers/7/setup?keys=mode" ).Single();
            Assert.Equal( new byte[] { 3 }, setup["SetupData"].ToObject<byte[]>() );
            // An empty keys value returns both setups rather than none.
            Assert.Equal( 2, Call( Get, "api/manufacturers/manufacturers/7/setup?keys=" ).Count() );
            // A manufacturer with no setups gives an empty array, not an error status.
            Assert.Empty( Call( Get, "api/manufacturers/manufacturers/8/setup-keys" ) );
        }

        /// <summary>
        /// A package's permissions must be ones the data manager holds; an accept state only goes
        /// to an app the server holds.
        /// </summary>
        [Fact]
        public void AppsAreStoredWithTheirPermissionsAndAccepted()
        {
            // Permission ids 1 and 2 are stored straight in the data manager, without HTTP, and
            // Wait blocks until they are in. The package puts below are checked against these ids.
            NoahServerCore.ServerCore.Current.ServerManager.NoahDataManager.PutAppPermissionsAsync( new[]
            {
                AppPermission.MakeAppPermission( 1, "Email", DataType.String, true, false, false, 0, 50 ),
                AppPermission.MakeAppPermission( 2, "BirthDate", DataType.DateTime, false, false, true, 0, 0 )
            } ).Wait();

            Assert.True( (bool)Call( Put, "api/noah-mobile/apps/5/permissions", new[] { 1, 2 } ) );
            // Id 3 was never seeded, so module 6's package is refused. The get below shows that
            // none of its ids was kept, not even id 1.
            Assert.False( (bool)Call( Put, "api/noah-mobile/apps/6/permissions", new[] { 1, 3 } ) );
            Assert.Equal( new[] { 1, 2 }, Call( Get, "api/noah-mobile/apps/5/permissions" )["PermissionIds"].ToObject<int[]>() );
            Assert.Empty( Call( Get, "api/noah-mobile/apps/6/permissions" )["PermissionIds"] );

            // Module 5 already has its permissions stored, so its accept state is taken.
            Assert.True( (bool)Call( Put, "api/noah-mobile/apps/accept-states", new[] { new { ModuleId = 5, AcceptState = 1 } } ) );
            // Module 6 has no stored app, so the whole batch gets 400. The get below still expects
            // module 5 to be Accepted, so the refused batch did not apply its state 2.
            server.Call( HttpStatusCode.BadRequest, Put, "api/noah-mobile/apps/accept-states", new[] { new { ModuleId = 5, AcceptState = 2 }, new { ModuleId = 6, AcceptState = 1 } } );
            // Only module 5 is listed, because module 6's package was refused.
            JToken app = Call( Get, "api/noah-mobile/apps" ).Single();
            Assert.Equal( 5, (int)app["ModuleID"] );
            Assert.Equal( (int)AcceptState.Accepted, (int)app["AcceptState"] );
        }

        /// <summary>
        /// One state a user, app and permission; the user hash is kept in lower case.
        /// </summary>
        [Fact]
        public void UsersPermissionStatesArePutReadAndDeleted()
        {
            // The first two puts differ only in the hash's case, so they hit the same row, and the
            // second replaces state 1 with 2. The four puts therefore leave three rows.
            Call( Put, "api/noah-mobile/app-permissions", new { ModuleId = 4, UserHash = "AB12", PermissionId = 1, StateId = 1 } );
            Call( Put, "api/noah-mobile/app-permissions", new { ModuleId = 4, UserHash = "ab12", PermissionId = 1, StateId = 2 } );
            Call( Put, "api/noah-mobile/app-permissions", new { ModuleId = 4, UserHash = "ab12", PermissionId = 2, StateId = 1 } );
            Call( Put, "api/noah-mobile/app-permissions", new { ModuleId = 4, UserHash = "cd34", PermissionId = 1, StateId = 1 } );
            JToken states = Call( Get, "api/noah-mobile/app-permissions" );
            Assert.Equal( 3, states.Count() );
            // The case-folded row reads back as "ab12" and holds the later state, 2.
            Assert.Equal( 2, (int)states.Single( s => (string)s["UserHash"] == "ab12" && (int)s["PermissionId"] == 1 )["StateId"] );

            // Deleting by module and the upper-case hash removes both "ab12" rows, for permissions
            // 1 and 2.
            Assert.True( (bool)Call( Delete, "api/noah-mobile/app-permissions", new { ModuleId = 4, UserHash = "AB12" } ) );
            Assert.Equal( new[] { "cd34" }, Call( Get, "api/noah-mobile/app-permissions" ).Select( s => (string)s["UserHash"] ) );
            // The app-scoped delete takes the hash as AppUserSid, again in a different case, and
            // removes the last row.
            Assert.True( (bool)Call( Delete, "api/noah-mobile/apps/4/permissions", new { AppUserSid = "CD34" } ) );
            Assert.Empty( Call( Get, "api/noah-mobile/app-permissions" ) );
        }
    }
}
