/*
 * Runs the server host in this process next to a micro services server on a free loopback port,
 * and drives the dashboard and mobile REST routes over HTTP. The server's settings point both its
 * micro services address and its file service address at that one port, so the host's outgoing
 * calls reach Services. xUnit builds one MicroServicesFixture per test class that asks for it, so
 * alerts, host names and settings written in one test stay visible to the other tests of that
 * class. The mobile tests also read results back in process through the server core's data
 * manager. The remoting test instead starts a console server in a process of its own and reaches
 * it over remoting and HTTP.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using NoahDataObjects;
using NoahMicroServices;
using NoahServerLib;
using Privevex.Noah.NoahServerRESTApi.Options;
using Xunit;

namespace NoahServerService.Tests
{
    /// <summary>
    /// The server with its micro services and file service (the stand-in) on a free loopback port
    /// named in the server's settings.
    /// </summary>
    public class MicroServicesFixture : ServerFixture, IDisposable
    {
        /// <summary>
        /// Static, so the port is chosen once per process and every fixture instance shares it. It
        /// is set before any instance exists, so Start can already listen on it.
        /// </summary>
        static readonly string address = "http://127.0.0.1:" + FreePort() + "/";
        /// <summary>
        /// Instance field initializers run before the base constructor, so the micro services are
        /// listening before ServerFixture's constructor runs with the settings below.
        /// </summary>
        public readonly MicroServicesServer Services = Start();

        /// <summary>
        /// Setting keys and values given to the base in pairs; both service addresses name the same
        /// listener.
        /// </summary>
        public MicroServicesFixture() : base( AppSettings.MICROSERVICESADDRESS, address, AppSettings.FILESERVICEADDRESS, address )
        {
        }

        /// <summary>
        /// Static because a field initializer can't call instance members.
        /// </summary>
        static MicroServicesServer Start()
        {
            var services = new MicroServicesServer();
            services.Start( address );
            return services;
        }

        /// <summary>
        /// The class lists IDisposable again, so the interface's Dispose maps to this method and
        /// not to the hidden base one. The host is stopped before the services it calls.
        /// </summary>
        public new void Dispose()
        {
            base.Dispose();
            Services.Dispose();
        }

        public HttpResponseMessage Send( HttpMethod method, string route, string json = null )
        {
            // Non-GET requests always carry a JSON body, an empty string when json is null.
            var request = new HttpRequestMessage( method, route ) { Content = new StringContent( json ?? "", Encoding.UTF8, "application/json" ) };
            // A GET carries no body at all.
            if( method == HttpMethod.Get )
                request.Content = null;
            return Client.SendAsync( request ).Result;
        }

        /// <summary>
        /// The reply's status, and its JSON body (null when it has none).
        /// </summary>
        public JToken Call( HttpStatusCode expected, HttpMethod method, string route, string json = null )
        {
            using( HttpResponseMessage response = Send( method, route, json ) )
            {
                string text = response.Content.ReadAsStringAsync().Result;
                // The reply's text goes into the failure message, so a wrong status shows what the
                // server answered.
                Assert.True( expected == response.StatusCode, response.StatusCode + " " + text );
                // An empty body or a JSON empty string both give null. For example, a NoContent
                // reply to a search comes back as null, which lets the tests check it with
                // Assert.Null.
                return text.Length == 0 || text == "\"\"" ? null : JToken.Parse( text );
            }
        }
    }

    public class DashboardRoutesTests : IClassFixture<MicroServicesFixture>
    {
        static readonly HttpMethod Delete = HttpMethod.Delete, Get = HttpMethod.Get, Post = HttpMethod.Post, Put = HttpMethod.Put;
        readonly MicroServicesFixture server;

        public DashboardRoutesTests( MicroServicesFixture server )
        {
            this.server = server;
        }

        /// <summary>
        /// One alert as JSON, with its single subscriber URL wrapped in the SubscriberUrls array.
        /// </summary>
        static string Alert( Guid id, string name, string category, string subscriber )
        {
            return new JObject { ["AlertId"] = id, ["Name"] = name, ["Category"] = category, ["SubscriberUrls"] = new JArray( subscriber ) }.ToString();
        }

        /// <summary>
        /// Each JObject becomes one entry of RuleSearches, so several searches go out in a single
        /// request.
        /// </summary>
        JToken Search( HttpStatusCode expected, params JObject[] searches )
        {
            return server.Call( expected, Post, "api/dashboard/alerts/search", new JObject { ["RuleSearches"] = new JArray( searches ) }.ToString() );
        }

        /// <summary>
        /// Alerts go to the micro services, one row per subscriber; the search folds them and
        /// joins their history; deleting keeps an alert with history as outdated and removes one
        /// without.
        /// </summary>
        [Fact]
        public void AlertsAreStoredSearchedAndArchived()
        {
            Guid battery = Guid.NewGuid(), patient = Guid.NewGuid();
            // The same alert is posted twice with different subscribers; the search below expects
            // one alert holding both URLs.
            server.Call( HttpStatusCode.OK, Post, "api/dashboard/alerts", Alert( battery, "Low battery", "Device", "http://127.0.0.1:9001/a" ) );
            server.Call( HttpStatusCode.OK, Post, "api/dashboard/alerts", Alert( battery, "Low battery", "Device", "http://127.0.0.1:9001/b" ) );
            server.Call( HttpStatusCode.OK, Post, "api/dashboard/alerts", Alert( patient, "New patient", "Patient", "http://127.0.0.1:9001/a" ) );
            server.Call( HttpStatusCode.OK, Put, "api/dashboard/alerts", Alert( patient, "Patient created", "Patient", "http://127.0.0.1:9001/a" ) );
            // A PUT for an id that was never posted is refused.
            server.Call( HttpStatusCode.BadRequest, Put, "api/dashboard/alerts", Alert( Guid.NewGuid(), "Unknown", "Patient", "http://127.0.0.1:9001/a" ) );
            // History goes straight to the micro services, past the host, so the search must join
            // it in from there.
            using( var services = new HttpClient() )
                services.PostAsync( AppSettings.MicroServicesAddress + "history", new StringContent( new JObject { ["AlertId"] = battery, ["RaisedUtc"] = DateTime.UtcNow, ["Message"] = "5 %" }.ToString() ) ).Result.Dispose();

            // The second search uses "patient" in lower case, while the alert's category is
            // "Patient". The expected count of 2 needs that alert to match.
            JToken alerts = Search( HttpStatusCode.OK, new JObject { ["AlertIds"] = new JArray( battery ) }, new JObject { ["Category"] = "patient" } );
            Assert.Equal( 2, alerts.Count() );
            JToken batteryAlert = alerts.Single( a => (Guid)a["AlertId"] == battery );
            Assert.Equal( new[] { "http://127.0.0.1:9001/a", "http://127.0.0.1:9001/b" }, batteryAlert["SubscriberUrls"].ToObject<string[]>() );
            Assert.Equal( "5 %", (string)batteryAlert["History"].Single()["Message"] );
            Assert.Equal( "Patient created", (string)alerts.Single( a => (Guid)a["AlertId"] == patient )["Name"] );

            // One empty search among valid ones makes the whole request invalid, and so does an
            // empty id.
            Assert.Equal( "Invalid search options", (string)Search( HttpStatusCode.BadRequest, new JObject { ["AlertIds"] = new JArray( battery ) }, new JObject() )["Message"] );
            Assert.Equal( "Invalid search options", (string)Search( HttpStatusCode.BadRequest, new JObject { ["AlertIds"] = new JArray( Guid.Empty ) } )["Message"] );
            Assert.Null( Search( HttpStatusCode.NoContent, new JObject { ["Category"] = "Billing" } ) );

            // Only the battery alert has history. After deletion it should be kept as outdated,
            // while the patient alert should be removed.
            server.Call( HttpStatusCode.OK, Delete, "api/dashboard/alerts/" + battery );
            server.Call( HttpStatusCode.OK, Delete, "api/dashboard/alerts/" + patient );
            // Outdated alerts are left out unless IncludeOutdated is set.
            Assert.Null( Search( HttpStatusCode.NoContent, new JObject { ["AlertIds"] = new JArray( battery, patient ) } ) );
            JToken archived = Search( HttpStatusCode.OK, new JObject { ["AlertIds"] = new JArray( battery, patient ), ["IncludeOutdated"] = true } );
            Assert.True( (bool)archived.Single()["Outdated"] );
            Assert.Equal( battery, (Guid)archived.Single()["AlertId"] );
            // The patient alert is gone, so deleting it again is a bad request.
            server.Call( HttpStatusCode.BadRequest, Delete, "api/dashboard/alerts/" + patient );
        }

        [Fact]
        public void GroupActionsComeFromTheFileService()
        {
            Guid group = Guid.NewGuid();
            using( var services = new HttpClient() )
                services.PutAsync( AppSettings.FileServiceAddress + "groups/" + group + "/actions", new StringContent( "[12,15,31]" ) ).Result.Dispose();
            Assert.Equal( new[] { 12, 15, 31 }, server.Call( HttpStatusCode.OK, Get, "api/dashboard/group/" + group + "/actions" ).ToObject<int[]>() );
            // A group with no actions gives an empty array, not an error or NoContent.
            Assert.Empty( server.Call( HttpStatusCode.OK, Get, "api/dashboard/group/" + Guid.NewGuid() + "/actions" ) );
        }
    }

    public class NoahMobileRoutesTests : IClassFixture<MicroServicesFixture>
    {
        static readonly HttpMethod Delete = HttpMethod.Delete, Get = HttpMethod.Get, Post = HttpMethod.Post, Put = HttpMethod.Put;
        readonly MicroServicesFixture server;

        public NoahMobileRoutesTests( MicroServicesFixture server )
        {
            this.server = server;
        }

        JToken Call( HttpMethod method, string route, string json = null )
        {
            // Every mobile route sits under api/noah-mobile/ and must answer OK.
            return server.Call( HttpStatusCode.OK, method, "api/noah-mobile/" + route, json );
        }

        static IServerDataManager ServerDataManager
        {
            // Reads the server core in this process, which works because the fixture hosts the
            // server here.
            get { return NoahServerCore.ServerCore.Current.ServerManager.ServerDataManager; }
        }

        [Fact]
        public void AgreementIsAcceptedAndRevoked()
        {
            Guid agreement = Guid.NewGuid(), author = Guid.NewGuid();
            Assert.True( (bool)Call( Put, "agreement", new JObject { ["AgreementId"] = agreement, ["AuthorId"] = author }.ToString() ) );
            Assert.Equal( author, ServerDataManager.GetAgreement( new DataProcessingAgreement { AgreementId = agreement } ).AuthorId );
            Assert.Null( ServerDataManager.GetAgreement( new DataProcessingAgreement { AgreementId = Guid.NewGuid() } ) );

            // Without an AuthorId the agreement is refused with false.
            Assert.False( (bool)Call( Put, "agreement", new JObject { ["AgreementId"] = Guid.NewGuid() }.ToString() ) );
            Assert.True( (bool)Call( Delete, "agreement" ) );
            // After the DELETE no agreement is returned.
            Assert.Null( ServerDataManager.GetAgreement( null ) );
        }

        /// <summary>
        /// Names the remote host holds are taken (in any case); a key claims only names that no
        /// other key claimed.
        /// </summary>
        [Fact]
        public void RemoteHostNamesAreAddedClaimedAndDeleted()
        {
            Assert.True( (bool)Call( Put, "remote-hostnames", "{\"Hostname\":\"clinic-north\"}" ) );
            Assert.True( (bool)Call( Put, "remote-hostnames", "{\"Hostname\":\"clinic-south\"}" ) );
            Assert.Equal( new[] { "clinic-north", "clinic-south" }, Call( Get, "remote-hostnames" ).ToObject<string[]>() );
            // The name is stored in lower case, so an upper-case query that is refused shows the
            // check ignores case.
            Assert.False( (bool)Call( Post, "is-hostname-available?hostname=CLINIC-NORTH" ) );
            Assert.True( (bool)Call( Post, "is-hostname-available?hostname=clinic-east" ) );
            // A name with an underscore and a space is not available, though no host holds it.
            Assert.False( (bool)Call( Post, "is-hostname-available?hostname=no_such%20name" ) );

            // key1 claims both names, so key2 finds none left.
            Assert.Equal( 2, Call( Get, "claim-remote-hostnames/key1" ).Count() );
            Assert.Empty( Call( Get, "claim-remote-hostnames/key2" ) );
            // Deleting and re-adding clinic-south frees its claim, and key2 can then take it.
            Call( Delete, "remote-hostnames", "{\"Hostname\":\"clinic-south\"}" );
            Call( Put, "remote-hostnames", "{\"Hostname\":\"clinic-south\"}" );
            Assert.Equal( new[] { "clinic-south" }, Call( Get, "claim-remote-hostnames/key2" ).ToObject<string[]>() );
            Assert.True( (bool)Call( Post, "is-hostname-available?hostname=clinic-east" ) );
        }

        [Fact]
        public void ServiceStatesAndDataRequirementsAreKept()
        {
            Call( Put, "services-states?runInternetService=true&runLocalService=false" );
            // A PUT that leaves out runInternetService keeps its earlier value of true.
            Call( Put, "services-states?runLocalService=true" );
            JToken states = Call( Get, "services-states" );
            Assert.True( (bool)states["RunInternetService"] );
            Assert.True( (bool)states["RunLocalService"] );
            Assert.True( (bool)Call( Post, "restart-services?internetService=true&localService=true" ) );

            Call( Put, "apps/7/data-requirements", "{\"Name\":\"DateOfBirth\",\"Required\":true}" );
            // The second PUT for the same name replaces the first. Single checks that module 7
            // holds one entry, now with Required false.
            Call( Put, "apps/7/data-requirements", "{\"Name\":\"DateOfBirth\",\"Required\":false}" );
            MobileAppDataRequirement requirement = ServerDataManager.GetMobileCnf().AppDataRequirements.Single( r => r.ModuleId == 7 );
            Assert.False( requirement.Required );
            // A requirement without a Name is refused.
            server.Call( HttpStatusCode.BadRequest, Put, "api/noah-mobile/apps/7/data-requirements", "{\"Required\":true}" );
        }
    }

    public class ServerDataManagerRemotingTests
    {
        /// <summary>
        /// A client in another process puts the mobile configuration, a remote host name and the
        /// agreement over remoting and reads them back; a host name the remote host holds is refused.
        /// </summary>
        [Fact]
        public void ServerDataManagerAnswersWhatWasPut()
        {
            ServerFixture.RunConsoleServer( ( server, port ) =>
            {
                // Each call below crosses into the console server's process.
                IServerDataManager sdm = RemotingClient.ServerManager.ServerDataManager;
                sdm.AddNameToRemoteHost( "clinic-remote" );
                MobileCnf cnf = sdm.GetMobileCnf();
                cnf.HostName = "clinic-remote";
                // A host name that the remote host already holds is refused with an
                // ArgumentException, which reaches this client.
                Assert.Throws<ArgumentException>( () => sdm.PutMobileCnf( cnf ) );
                cnf.HostName = "clinic-own";
                sdm.PutMobileCnf( cnf );
                sdm.ChangeEmail( "office@127.0.0.1" );
                Guid agreement = Guid.NewGuid();
                Assert.True( sdm.AcceptAgreement( new AcceptDataProcessingAgreement { AgreementId = agreement, AuthorId = Guid.NewGuid() } ) );

                cnf = sdm.GetMobileCnf();
                Assert.Equal( "clinic-own", cnf.HostName );
                Assert.Equal( "office@127.0.0.1", cnf.Email );
                // The name the configuration now holds is no longer available.
                Assert.False( sdm.IsHostNameAvailable( "clinic-own" ) );
                Assert.Equal( agreement, sdm.GetAgreement( null ).AgreementId );
                Assert.Equal( new[] { "clinic-remote" }, sdm.GetNamesForRemoteHost() );
                using( var http = new HttpClient() )
                    Assert.Equal( "[\"clinic-remote\"]", http.GetStringAsync( "http://localhost:" + port + "/api/noah-mobile/remote-hostnames" ).Result );

                // Enter on the console stops the server; it must exit within 20 seconds.
                server.StandardInput.WriteLine();
                Assert.True( server.WaitForExit( 20000 ) );
            } );
        }
    }
}
