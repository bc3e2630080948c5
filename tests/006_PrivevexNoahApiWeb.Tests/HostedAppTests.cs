/*
 * End-to-end tests that share one HostedApp per class, so every test runs against the same
 * processes, accounts, remote host and server data, and each creates its own patients and ids
 * instead of counting on a clean state. Most requests go through Send, which adds the test user's
 * token, api-version 1.7 and the provisioned remote host id. HostedApp.Read turns any non-success
 * status into an exception, so a bare Read is also a success check, while tests that expect a
 * refusal compare StatusCode directly.
 */
using System;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Privevex.Noah.Api.Web.Tests
{
    /// <summary>
    /// The route groups through the hosted app, its data from the Noah server behind the relay.
    /// </summary>
    public class HostedAppTests : IClassFixture<HostedApp>
    {
        /// <summary>
        /// Created once by xUnit for the whole class and disposed after its last test.
        /// </summary>
        readonly HostedApp app;

        public HostedAppTests(HostedApp app)
        {
            this.app = app;
        }

        [Fact]
        public void RegisteredUsersSignInOthersAreRefused()
        {
            // The right password gives 200; a wrong password for a known user gives an
            // invalid_grant error body; an unknown user gives 400.
            Assert.Equal(HttpStatusCode.OK, app.SignIn(HostedApp.UserName, HostedApp.Password).StatusCode);
            Assert.Equal("invalid_grant", (string)JObject.Parse(app.SignIn(HostedApp.UserName, "wrong").Content.ReadAsStringAsync().Result)["error"]);
            Assert.Equal(HttpStatusCode.BadRequest, app.SignIn("nobody", HostedApp.Password).StatusCode);
            // Registering an existing name again is refused with 400, whatever the new password.
            Assert.Equal(HttpStatusCode.BadRequest, app.Register(HostedApp.UserName, "other").StatusCode);
        }

        [Fact]
        public void ProvisioningHandsOutGetsAndDeletesARemoteHost()
        {
            // Provisions a second remote host next to the fixture's; the create response carries
            // the name but no QueueKey.
            JToken config = HostedApp.Read(app.Send(HttpMethod.Post, "api/Provisioning", new JObject { ["Name"] = "clinic" }));
            Assert.Equal("clinic", (string)config["Name"]);
            Assert.Null(config["QueueKey"]);

            JToken keys = HostedApp.Read(app.Send(HttpMethod.Get, "api/Provisioning/" + config["RemoteHostID"]));
            // The queue name is "remotehost-" plus the id in "N" format, 32 hex digits without
            // hyphens; the key appears only in this GET by id.
            Assert.Equal("remotehost-" + ((Guid)config["RemoteHostID"]).ToString("N"), (string)keys["QueueName"]);
            Assert.False(string.IsNullOrEmpty((string)keys["QueueKey"]));

            // Delete takes the id from the idG query parameter and answers 204; a later GET of the
            // same id gives 404.
            Assert.Equal(HttpStatusCode.NoContent, app.Send(HttpMethod.Delete, "api/Provisioning?idG=" + config["RemoteHostID"]).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, app.Send(HttpMethod.Get, "api/Provisioning/" + config["RemoteHostID"]).StatusCode);
            // Uses the bare client without a bearer token, so the route answers 401 even for the
            // fixture's existing host.
            Assert.Equal(HttpStatusCode.Unauthorized, app.Client.GetAsync(app.Url + "api/Provisioning/" + app.RemoteHost).Result.StatusCode);
        }

        [Fact]
        public void TheCurrentUserIsTheServersUserOfThatName()
        {
            // The app's current user is the server's user with the name the fixture signed in
            // with, and it has a positive Id.
            JToken user = HostedApp.Read(app.Send(HttpMethod.Get, "api/users/current"));
            Assert.Equal(HostedApp.UserName, (string)user["UserName"]);
            Assert.True((int)user["Id"] > 0);
        }

        [Fact]
        public void PatientsSessionsAndActionsComeFromTheServersData()
        {
            // The Id from the create response builds every later route in this test.
            int id = (int)HostedApp.Read(app.Send(HttpMethod.Post, "api/patients", new JObject { ["FirstName"] = "Ada", ["LastName"] = "Lovelace" }))["Id"];
            string patient = "api/patients/" + id;
            Assert.Equal("Lovelace", (string)HostedApp.Read(app.Send(HttpMethod.Get, patient))["LastName"]);
            // An unknown patient id is answered with a success status and a JSON null body, so
            // Read returns a Null-typed token instead of throwing.
            Assert.Equal(JTokenType.Null, HostedApp.Read(app.Send(HttpMethod.Get, "api/patients/999")).Type);
            // A new patient has no sessions until its first action.
            Assert.Empty(HostedApp.Read(app.Send(HttpMethod.Get, patient + "/sessions")));

            // Posting an action creates a session for it, which is why exactly one session is
            // listed afterwards.
            JToken action = HostedApp.Read(app.Send(HttpMethod.Post, patient + "/actions", new JObject { ["DataTypeCode"] = 1, ["DataFormat"] = 1, ["Description"] = "audiogram", ["Data"] = "AQID" }));
            Assert.Equal(id, (int)action["PatientId"]);
            JToken session = Assert.Single(HostedApp.Read(app.Send(HttpMethod.Get, patient + "/sessions")));
            Assert.Equal(id, (int)session["PatientId"]);
            // The action is listed under that session with the same Id the create response gave.
            JToken listed = Assert.Single(HostedApp.Read(app.Send(HttpMethod.Get, patient + "/sessions/" + session["Id"] + "/actions")));
            Assert.Equal("audiogram", (string)listed["Description"]);
            Assert.Equal(action["Id"], listed["Id"]);
        }

        [Fact]
        public void WithoutVersionOrWithAnUnknownRemoteHostThePatientRoutesRefuse()
        {
            // Without api-version the patient routes answer 400 with a message that starts with
            // the route's action name.
            HttpResponseMessage noVersion = app.Send(HttpMethod.Get, "api/patients/1", apiVersion: null);
            Assert.Equal(HttpStatusCode.BadRequest, noVersion.StatusCode);
            Assert.StartsWith("GetPatient: No 'api-version' header provided.", (string)JObject.Parse(noVersion.Content.ReadAsStringAsync().Result)["Message"]);

            Guid unknown = Guid.NewGuid();
            // A random GUID was never provisioned, so the app refuses the request itself with 400
            // and names that GUID.
            HttpResponseMessage notThere = app.Send(HttpMethod.Get, "api/patients/1", remoteHost: unknown);
            Assert.Equal(HttpStatusCode.BadRequest, notThere.StatusCode);
            Assert.Equal("The remote host " + unknown + " is not known.", (string)JObject.Parse(notThere.Content.ReadAsStringAsync().Result)["Message"]);
        }

        [Fact]
        public void DataChunksConnectionStatesAndRemoteHostInfosStayInTheApp()
        {
            // Chunks round-trip through the app by id; the response body is the stored data as a
            // JSON string.
            Guid chunk = Guid.NewGuid();
            HostedApp.Read(app.Send(HttpMethod.Post, "api/DataChunk", new JObject { ["Id"] = chunk, ["Data"] = "part one" }));
            Assert.Equal("part one", (string)HostedApp.Read(app.Send(HttpMethod.Get, "api/DataChunk/" + chunk)));
            // An unknown chunk id gives 500, not 404.
            Assert.Equal(HttpStatusCode.InternalServerError, app.Send(HttpMethod.Get, "api/DataChunk/" + Guid.NewGuid()).StatusCode);

            // Status and host info are stored under the fixture's remote host id; the PUT replaces
            // the HostName written by the POST.
            HostedApp.Read(app.Send(HttpMethod.Post, "api/ConnectionStatus", new JObject { ["RemoteHostID"] = app.RemoteHost, ["Status"] = 1 }));
            HostedApp.Read(app.Send(HttpMethod.Post, "api/RemoteHostInfo", new JObject { ["RemoteHostID"] = app.RemoteHost, ["HostName"] = "old" }));
            HostedApp.Read(app.Send(HttpMethod.Put, "api/RemoteHostInfo", new JObject { ["RemoteHostID"] = app.RemoteHost, ["HostName"] = "clinic", ["Port"] = 18086 }));
            Assert.Equal("clinic", (string)HostedApp.Read(app.Send(HttpMethod.Get, "api/RemoteHostInfo/" + app.RemoteHost))["HostName"]);
        }

        [Fact]
        public void PatientsComeWithTheirFieldsListedSearchedAndPaged()
        {
            // The birth date is sent as a midnight timestamp and must come back as the same date.
            JToken ada = HostedApp.Read(app.Send(HttpMethod.Post, "api/patients", new JObject { ["FirstName"] = "Grace", ["LastName"] = "Hopper", ["BirthDate"] = "1906-12-09T00:00:00" }));
            HostedApp.Read(app.Send(HttpMethod.Post, "api/patients", new JObject { ["FirstName"] = "Alan", ["LastName"] = "Turing" }));
            JToken got = HostedApp.Read(app.Send(HttpMethod.Get, "api/patients/" + ada["Id"]));
            Assert.Equal("Hopper", (string)got["LastName"]);
            Assert.Equal(new DateTime(1906, 12, 9), (DateTime)got["BirthDate"]);
            // The server assigns a non-empty PatientGuid that the create request did not contain.
            Assert.NotEqual(Guid.Empty, (Guid)got["PatientGuid"]);

            // PUT with an Id updates that patient; the GET after it shows the new first name.
            HostedApp.Read(app.Send(HttpMethod.Put, "api/patients", new JObject { ["Id"] = ada["Id"], ["FirstName"] = "Grace B.", ["LastName"] = "Hopper" }));
            Assert.Equal("Grace B.", (string)HostedApp.Read(app.Send(HttpMethod.Get, "api/patients/" + ada["Id"]))["FirstName"]);
            // Without query parameters the route returns a plain array; with searchtext it returns
            // an object holding Patients.
            Assert.Contains(HostedApp.Read(app.Send(HttpMethod.Get, "api/patients")), p => (string)p["LastName"] == "Turing");
            // "hopp" finds "Hopper", so the match is partial and ignores case; Single expects no
            // other patient in the shared data to match.
            Assert.Equal("Hopper", (string)Assert.Single(HostedApp.Read(app.Send(HttpMethod.Get, "api/patients?searchtext=hopp"))["Patients"])["LastName"]);
            // An empty search text with page 0 and pageSize 1 returns one patient, while
            // TotalCount counts every match, at least the two created here.
            JToken page = HostedApp.Read(app.Send(HttpMethod.Get, "api/patients?searchtext=&page=0&pageSize=1"));
            Assert.Single(page["Patients"]);
            Assert.True((int)page["TotalCount"] >= 2);
        }

        [Fact]
        public void AnActionsDataComesInItsFormatItsUpdatesAreFoundAndItsFastViewIsUpdated()
        {
            int patient = (int)HostedApp.Read(app.Send(HttpMethod.Post, "api/patients", new JObject { ["FirstName"] = "Fast", ["LastName"] = "View" }))["Id"];
            // Format 500 is stored as sent; asking for format 500 later returns the data
            // unchanged.
            JToken action = HostedApp.Read(app.Send(HttpMethod.Post, "api/patients/" + patient + "/actions", new JObject { ["DataTypeCode"] = 1, ["DataFormat"] = 500, ["Description"] = "tone", ["Data"] = "AQID" }));
            string route = "api/patients/" + patient + "/sessions/" + action["SessionId"] + "/actions/" + action["Id"];
            JToken stored = HostedApp.Read(app.Send(HttpMethod.Get, route + "?format=500"));
            Assert.Equal("tone", (string)stored["Description"]);
            Assert.Equal("AQID", (string)stored["Data"]);
            // Asking for format 501 of the same action is refused with 400.
            Assert.Equal(HttpStatusCode.BadRequest, app.Send(HttpMethod.Get, route + "?format=501").StatusCode);
            // An action created just now is among the updates since one minute ago and absent from
            // those since one minute ahead.
            Assert.Contains(HostedApp.Read(app.Send(HttpMethod.Post, "api/patients/actions/updates", new JObject { ["UpdatedSince"] = DateTime.Now.AddMinutes(-1) }))["Actions"], a => (int)a["Id"] == (int)action["Id"]);
            Assert.Empty(HostedApp.Read(app.Send(HttpMethod.Post, "api/patients/actions/updates", new JObject { ["UpdatedSince"] = DateTime.Now.AddMinutes(1) }))["Actions"]);

            // The fastview PUT echoes the fast view data, and the GET after it shows the action's
            // own Data unchanged.
            Assert.Equal("BAUG", (string)HostedApp.Read(app.Send(HttpMethod.Put, route + "/fastview", new JObject { ["ActionId"] = action["Id"], ["Data"] = "BAUG" }))["Data"]);
            Assert.Equal("AQID", (string)HostedApp.Read(app.Send(HttpMethod.Get, route + "?format=500"))["Data"]);
        }

        [Fact]
        public void ServerSettingsNamesAndConvertersComeFromTheServer()
        {
            // Writes port 18086 into the host info first so the settings route reports that value
            // as ServerPort.
            HostedApp.Read(app.Send(HttpMethod.Put, "api/RemoteHostInfo", new JObject { ["RemoteHostID"] = app.RemoteHost, ["HostName"] = "clinic", ["Port"] = 18086 }));
            Assert.Equal(18086, (int)HostedApp.Read(app.Send(HttpMethod.Get, "api/noahserversettings"))["ServerPort"]);
            Assert.True((bool)HostedApp.Read(app.Send(HttpMethod.Post, "api/IsNameAvailable", new JObject { ["Name"] = "clinic-two" }))["NameAvailable"]);
            // A name containing spaces is reported as unavailable, while "clinic-two" is
            // available.
            Assert.False((bool)HostedApp.Read(app.Send(HttpMethod.Post, "api/IsNameAvailable", new JObject { ["Name"] = "not a host name" }))["NameAvailable"]);
            // The converter from format 500 to 502 for data type 1 listed here is the one the next
            // test uses.
            Assert.Contains(HostedApp.Read(app.Send(HttpMethod.Get, "api/actionconverters")), c => (int)c["DataTypeCode"] == 1 && (int)c["FromFormat"] == 500 && (int)c["ToFormat"] == 502);
        }

        [Fact]
        public void AnActionComesConvertedByTheServersConverters()
        {
            int patient = (int)HostedApp.Read(app.Send(HttpMethod.Post, "api/patients", new JObject { ["FirstName"] = "Con", ["LastName"] = "Verted" }))["Id"];
            // A minimal format-500 XML document, UTF-8 encoded and then base64-encoded into the
            // action's Data.
            string xml = "<Audiogram xmlns=\"http://www.rkb.com/NOAH/Data/5.0.0\" PublicSchemaVersion=\"5.20.1\" />";
            JToken action = HostedApp.Read(app.Send(HttpMethod.Post, "api/patients/" + patient + "/actions", new JObject { ["DataTypeCode"] = 1, ["DataFormat"] = 500, ["Description"] = "audiogram", ["Data"] = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(xml)) }));
            // Asking for format 502 returns converted data with DataFormat 502; the check looks
            // for the target schema's namespace in the decoded XML.
            JToken converted = HostedApp.Read(app.Send(HttpMethod.Get, "api/patients/" + patient + "/sessions/" + action["SessionId"] + "/actions/" + action["Id"] + "?format=502"));
            Assert.Equal(502, (int)converted["DataFormat"]);
            Assert.Contains("http://www.rkb.com/API/Fitting/Noah/Data/1.1.0", System.Text.Encoding.UTF8.GetString(Convert.FromBase64String((string)converted["Data"])));

            // Stores the converted data as a new format-502 action; asking for it as format 500 is
            // refused with 400.
            JToken later = HostedApp.Read(app.Send(HttpMethod.Post, "api/patients/" + patient + "/actions", new JObject { ["DataTypeCode"] = 1, ["DataFormat"] = 502, ["Description"] = "audiogram", ["Data"] = converted["Data"] }));
            Assert.Equal(HttpStatusCode.BadRequest, app.Send(HttpMethod.Get, "api/patients/" + patient + "/sessions/" + later["SessionId"] + "/actions/" + later["Id"] + "?format=500").StatusCode);
        }

        [Fact]
        public void UpdatedPatientsAreThoseChangedSinceTheDate()
        {
            int id = (int)HostedApp.Read(app.Send(HttpMethod.Post, "api/patients", new JObject { ["FirstName"] = "Up", ["LastName"] = "Dated" }))["Id"];
            // since lies one second after creation and the sleep of 1.5 s passes it: created at t,
            // since = t+1, update at t+1.5 or later. So the patient is absent from the first
            // updates query and present, with its new name, after the PUT.
            DateTime since = DateTime.Now.AddSeconds(1);
            System.Threading.Thread.Sleep(1500);
            Assert.DoesNotContain(HostedApp.Read(app.Send(HttpMethod.Post, "api/patients/updates", new JObject { ["UpdatedSince"] = since }))["Patients"], p => (int)p["Id"] == id);
            HostedApp.Read(app.Send(HttpMethod.Put, "api/patients", new JObject { ["Id"] = id, ["FirstName"] = "Up", ["LastName"] = "Dated again" }));
            Assert.Equal("Dated again", (string)Assert.Single(HostedApp.Read(app.Send(HttpMethod.Post, "api/patients/updates", new JObject { ["UpdatedSince"] = since }))["Patients"], p => (int)p["Id"] == id)["LastName"]);
        }

        [Fact]
        public void NotificationsOfTheServersCategoriesGoToItsClients()
        {
            // The categories are the NotificationCategories value from the server settings the
            // fixture writes, in that order.
            Assert.Equal(new[] { "Reminder", "Appointment" }, HostedApp.Read(app.Send(HttpMethod.Get, "api/patients/notifications/categories")).Values<string>());
            Guid guid = (Guid)HostedApp.Read(app.Send(HttpMethod.Post, "api/patients", new JObject { ["FirstName"] = "No", ["LastName"] = "Tified" }))["PatientGuid"];
            string route = "api/patients/byguid/" + guid + "/notifications";
            // A category from that list is sent; an unknown one such as "Spam" still answers
            // success, with Sent false.
            Assert.True((bool)HostedApp.Read(app.Send(HttpMethod.Post, route, new JObject { ["Category"] = "Reminder", ["Message"] = "see you" }))["Sent"]);
            Assert.False((bool)HostedApp.Read(app.Send(HttpMethod.Post, route, new JObject { ["Category"] = "Spam", ["Message"] = "buy" }))["Sent"]);
        }

        [Fact]
        public void AppsAreRegisteredAtTheServerAndUnregistered()
        {
            // Registering app id 4711 answers 201 and the first delete 200; a second delete of the
            // same id gives 400.
            Assert.Equal(HttpStatusCode.Created, app.Send(HttpMethod.Post, "api/apps", new JObject { ["Id"] = 4711, ["Name"] = "Fitter", ["AppType"] = 1, ["Version"] = "1.0" }).StatusCode);
            Assert.Equal(HttpStatusCode.OK, app.Send(HttpMethod.Delete, "api/apps/4711").StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, app.Send(HttpMethod.Delete, "api/apps/4711").StatusCode);
        }

        [Fact]
        public void IdentificationsAreAddedFoundAndDeleted()
        {
            int patient = (int)HostedApp.Read(app.Send(HttpMethod.Post, "api/patients", new JObject { ["FirstName"] = "Id", ["LastName"] = "Entified" }))["Id"];
            // The body is the JSON string "card-1", which the route echoes back.
            Assert.Equal("card-1", (string)HostedApp.Read(app.Send(HttpMethod.Put, "api/patients/" + patient + "/identification", "card-1")));
            // Searching by that identification finds exactly this patient; the DELETE takes the
            // identification from the query, and the same search is empty afterwards.
            Assert.Equal(patient, (int)Assert.Single(HostedApp.Read(app.Send(HttpMethod.Get, "api/patients/identification?identification=card-1&page=0&pageSize=5"))["Patients"])["Id"]);
            HostedApp.Read(app.Send(HttpMethod.Delete, "api/patients/" + patient + "/identification?identification=card-1"));
            Assert.Empty(HostedApp.Read(app.Send(HttpMethod.Get, "api/patients/identification?identification=card-1&page=0&pageSize=5"))["Patients"]);
        }

        [Fact]
        public void ManufacturersAndAppPermissionsComeFromTheServersData()
        {
            // Code 7 with its name comes from the manufacturer list given to the cloud API when
            // the fixture starts.
            Assert.Contains(HostedApp.Read(app.Send(HttpMethod.Get, "api/manufacturers")), m => (int)m["Code"] == 7 && (string)m["Name"] == "Acme");
            // For data type 1 these only check that the routes answer with a non-null body.
            Assert.NotNull(HostedApp.Read(app.Send(HttpMethod.Get, "api/apppermissions/1")));
            Assert.NotNull(HostedApp.Read(app.Send(HttpMethod.Get, "api/requiredfields/1")));
        }
    }
}
