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
        readonly HostedApp app;

        public HostedAppTests(HostedApp app)
        {
            this.app = app;
        }

        [Fact]
        public void RegisteredUsersSignInOthersAreRefused()
        {
            Assert.Equal(HttpStatusCode.OK, app.SignIn(HostedApp.UserName, HostedApp.Password).StatusCode);
            Assert.Equal("invalid_grant", (string)JObject.Parse(app.SignIn(HostedApp.UserName, "wrong").Content.ReadAsStringAsync().Result)["error"]);
            Assert.Equal(HttpStatusCode.BadRequest, app.SignIn("nobody", HostedApp.Password).StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, app.Register(HostedApp.UserName, "other").StatusCode);
        }

        [Fact]
        public void ProvisioningHandsOutGetsAndDeletesARemoteHost()
        {
            JToken config = HostedApp.Read(app.Send(HttpMethod.Post, "api/Provisioning", new JObject { ["Name"] = "clinic" }));
            Assert.Equal("clinic", (string)config["Name"]);
            Assert.Null(config["QueueKey"]);

            JToken keys = HostedApp.Read(app.Send(HttpMethod.Get, "api/Provisioning/" + config["RemoteHostID"]));
            Assert.Equal("remotehost-" + ((Guid)config["RemoteHostID"]).ToString("N"), (string)keys["QueueName"]);
            Assert.False(string.IsNullOrEmpty((string)keys["QueueKey"]));

            Assert.Equal(HttpStatusCode.NoContent, app.Send(HttpMethod.Delete, "api/Provisioning?idG=" + config["RemoteHostID"]).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, app.Send(HttpMethod.Get, "api/Provisioning/" + config["RemoteHostID"]).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, app.Client.GetAsync(app.Url + "api/Provisioning/" + app.RemoteHost).Result.StatusCode);
        }

        [Fact]
        public void TheCurrentUserIsTheServersUserOfThatName()
        {
            JToken user = HostedApp.Read(app.Send(HttpMethod.Get, "api/users/current"));
            Assert.Equal(HostedApp.UserName, (string)user["UserName"]);
            Assert.True((int)user["Id"] > 0);
        }

        /// <summary>
        /// The cloud API stand-in numbers what it stores from 1001: the patient comes first.
        /// </summary>
        [Fact]
        public void PatientsSessionsAndActionsComeFromTheServersData()
        {
            HostedApp.Read(app.Send(HttpMethod.Post, "api/patients", new JObject { ["FirstName"] = "Ada", ["LastName"] = "Lovelace" }));
            Assert.NotNull(HostedApp.Read(app.Send(HttpMethod.Get, "api/patients/1001")));
            Assert.Equal(JTokenType.Null, HostedApp.Read(app.Send(HttpMethod.Get, "api/patients/999")).Type);
            Assert.Empty(HostedApp.Read(app.Send(HttpMethod.Get, "api/patients/1001/sessions")));

            JToken action = HostedApp.Read(app.Send(HttpMethod.Post, "api/patients/1001/actions", new JObject { ["DataTypeCode"] = 1, ["DataFormat"] = 1, ["Description"] = "audiogram", ["Data"] = "AQID" }));
            Assert.Equal(1001, (int)action["PatientId"]);
            JToken session = Assert.Single(HostedApp.Read(app.Send(HttpMethod.Get, "api/patients/1001/sessions")));
            Assert.Equal(1001, (int)session["PatientId"]);
            Assert.Single(HostedApp.Read(app.Send(HttpMethod.Get, "api/patients/1001/sessions/" + session["Id"] + "/actions")));
        }

        [Fact]
        public void WithoutVersionOrWithAnUnknownRemoteHostThePatientRoutesRefuse()
        {
            HttpResponseMessage noVersion = app.Send(HttpMethod.Get, "api/patients/1", apiVersion: null);
            Assert.Equal(HttpStatusCode.BadRequest, noVersion.StatusCode);
            Assert.StartsWith("GetPatient: No 'api-version' header provided.", (string)JObject.Parse(noVersion.Content.ReadAsStringAsync().Result)["Message"]);

            Guid unknown = Guid.NewGuid();
            HttpResponseMessage notThere = app.Send(HttpMethod.Get, "api/patients/1", remoteHost: unknown);
            Assert.Equal(HttpStatusCode.BadRequest, notThere.StatusCode);
            Assert.Equal("The remote host " + unknown + " is not known.", (string)JObject.Parse(notThere.Content.ReadAsStringAsync().Result)["Message"]);
        }

        [Fact]
        public void DataChunksConnectionStatesAndRemoteHostInfosStayInTheApp()
        {
            Guid chunk = Guid.NewGuid();
            HostedApp.Read(app.Send(HttpMethod.Post, "api/DataChunk", new JObject { ["Id"] = chunk, ["Data"] = "part one" }));
            Assert.Equal("part one", (string)HostedApp.Read(app.Send(HttpMethod.Get, "api/DataChunk/" + chunk)));
            Assert.Equal(HttpStatusCode.InternalServerError, app.Send(HttpMethod.Get, "api/DataChunk/" + Guid.NewGuid()).StatusCode);

            HostedApp.Read(app.Send(HttpMethod.Post, "api/ConnectionStatus", new JObject { ["RemoteHostID"] = app.RemoteHost, ["Status"] = 1 }));
            HostedApp.Read(app.Send(HttpMethod.Post, "api/RemoteHostInfo", new JObject { ["RemoteHostID"] = app.RemoteHost, ["HostName"] = "old" }));
            HostedApp.Read(app.Send(HttpMethod.Put, "api/RemoteHostInfo", new JObject { ["RemoteHostID"] = app.RemoteHost, ["HostName"] = "clinic", ["Port"] = 18086 }));
            Assert.Equal("clinic", (string)HostedApp.Read(app.Send(HttpMethod.Get, "api/RemoteHostInfo/" + app.RemoteHost))["HostName"]);
        }
    }
}
