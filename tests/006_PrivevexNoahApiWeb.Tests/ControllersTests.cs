/*
 * Calls the API's controllers through ApiHost and checks their answers and what reached the test
 * business manager in Data. xUnit builds a new instance, and so a new ApiHost, for every test, and
 * Dispose releases it; the tests that read Received as a single entry rely on that. Most calls are
 * signed in as the test user; discovery and manufacturers are called without sign-in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using Privevex.Noah.Cloud.Model;
using Privevex.Noah.Public.Model;
using Xunit;

namespace Privevex.Noah.Api.Web.Tests
{
    public class ControllersTests : IDisposable
    {
        readonly ApiHost host = new ApiHost();

        public void Dispose() => host.Dispose();

        [Fact]
        public void AppsRegisterAndUnregister()
        {
            // The POST answers Created and the DELETE OK; the manager received the registration
            // first and the ID 5 second.
            Assert.Equal(HttpStatusCode.Created, host.Send(HttpMethod.Post, "api/apps", new AppRegInfo { Id = 5, Name = "Fit", AppType = AppType.FittingApp }).StatusCode);
            Assert.Equal(HttpStatusCode.OK, host.Send(HttpMethod.Delete, "api/apps/5").StatusCode);
            Assert.Equal("Fit", ((AppRegInfo)host.Data.Received[0]).Name);
            Assert.Equal(5, host.Data.Received[1]);
        }

        [Fact]
        public void PermissionsAndRequiredFieldsOfAModule()
        {
            // Module 3 has one permission, with ID 3, and one required field entry marked as
            // required.
            Assert.Equal(3, host.Get<List<AppPermission>>(host.Send(HttpMethod.Get, "api/apppermissions/3")).Single().PermissionID);
            Assert.True(host.Get<List<AppPermission>>(host.Send(HttpMethod.Get, "api/requiredfields/3")).Single().Required);
        }

        [Fact]
        public void DiscoveryAnswersTheCustomerNameWithoutSignIn()
        {
            // The customer name in the route comes back unchanged; a route that does not exist
            // gives 404.
            Assert.Equal("acme", host.Get<string>(host.Send(HttpMethod.Get, "api/discovery/acme/preference/CloudOnly", signedIn: false)));
            Assert.Equal(HttpStatusCode.NotFound, host.Send(HttpMethod.Get, "api/nope", signedIn: false).StatusCode);
        }

        [Fact]
        public void DataChunkIsSavedAndRead()
        {
            var id = Guid.NewGuid();
            Assert.Equal(HttpStatusCode.OK, host.Send(HttpMethod.Post, "api/datachunk", new DataChunk { Id = id, Data = "chunk" }).StatusCode);
            Assert.Equal("chunk", host.Get<string>(host.Send(HttpMethod.Get, "api/datachunk/" + id)));
            // No HttpContext in this host, so the chunk is saved under an empty identity.
            Assert.Equal("", host.Data.Received.Single());
        }

        [Fact]
        public void DataChunkOverOneMegabyteIsGzipped()
        {
            var id = Guid.NewGuid();
            // 1024 * 1024 + 1 is 1,048,577 characters, one over a megabyte, seeded straight into
            // the manager.
            host.Data.Chunks[id] = new string('x', 1024 * 1024 + 1);
            var data = host.Get<string>(host.Send(HttpMethod.Get, "api/datachunk/" + id));
            // One character repeated compresses well, so an answer under 10000 characters shows it
            // was compressed; it is Base64 of gzip data, decoded below back to the original.
            Assert.True(data.Length < 10000);
            using (var reader = new StreamReader(new GZipStream(new MemoryStream(Convert.FromBase64String(data)), CompressionMode.Decompress)))
                Assert.Equal(host.Data.Chunks[id], reader.ReadToEnd());
        }

        [Fact]
        public void ConnectionStatusIsSavedAsThePublicModel()
        {
            var remoteHost = Guid.NewGuid();
            host.Send(HttpMethod.Post, "api/connectionstatus", new Cloud.Model.ConnectionStatus { RemoteHostID = remoteHost, Status = ConnectionStatusType.Connected });
            // The posted Cloud model is saved as the Public model, with the status Connected
            // turned into IsConnected true.
            var saved = (Public.Model.ConnectionStatus)host.Data.Received.Single();
            Assert.Equal(remoteHost, saved.RemoteHostID);
            Assert.True(saved.IsConnected);
        }

        [Fact]
        public void RemoteHostInfoPostedAndPutIsRead()
        {
            var remoteHost = Guid.NewGuid();
            Assert.Equal(HttpStatusCode.OK, host.Send(HttpMethod.Post, "api/remotehostinfo", new LocalRemoteHostInfo { RemoteHostID = remoteHost, Port = 8086 }).StatusCode);
            // The PUT replaces the port 8086 posted just before, so the GET reads 8087.
            Assert.Equal(HttpStatusCode.OK, host.Send(HttpMethod.Put, "api/remotehostinfo", new LocalRemoteHostInfo { RemoteHostID = remoteHost, Port = 8087 }).StatusCode);
            Assert.Equal(8087, host.Get<LocalRemoteHostInfo>(host.Send(HttpMethod.Get, "api/remotehostinfo/" + remoteHost)).Port);
        }

        [Fact]
        public void ManufacturersWithoutSignIn()
        {
            Assert.Equal("Maker", host.Get<List<Manufacturer>>(host.Send(HttpMethod.Get, "api/manufacturers", signedIn: false)).Single().Name);
        }

        [Fact]
        public void AuditTrailEntryIsAdded()
        {
            // The posted JSON string reaches the manager as it is, and the call answers with the
            // text added.
            Assert.Equal("added", host.Get<string>(host.Send(HttpMethod.Post, "api/audittrails", "patient 1 opened")));
            Assert.Equal("patient 1 opened", host.Data.Received.Single());
        }

        [Fact]
        public void ServerSettingsAndActionConverters()
        {
            Assert.Equal(8086, host.Get<NoahServerSettings>(host.Send(HttpMethod.Get, "api/noahserversettings")).ServerPort);
            // Exactly one action converter is listed, and it converts to format 502.
            Assert.Equal(502, host.Get<List<ActionConverter>>(host.Send(HttpMethod.Get, "api/actionconverters")).Single().ToFormat);
        }

        [Fact]
        public void NameAvailability()
        {
            host.Data.Patients.Add(new Patient { Id = 1, LastName = "Berg" });
            // Patient 1 already has the last name Berg, so for record 2 the name is taken, while
            // for record 1 itself it is available.
            Assert.False(host.Get<CheckNameResponse>(host.Send(HttpMethod.Post, "api/isnameavailable", new CheckNameRequest { Name = "Berg", Id = 2, TypeId = 1 })).NameAvailable);
            Assert.True(host.Get<CheckNameResponse>(host.Send(HttpMethod.Post, "api/isnameavailable", new CheckNameRequest { Name = "Berg", Id = 1, TypeId = 1 })).NameAvailable);
        }
    }
}
