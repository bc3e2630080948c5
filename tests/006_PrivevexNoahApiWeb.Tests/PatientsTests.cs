/*
 * Runs the patients routes against ApiHost, whose Data is seeded in the constructor with two
 * patients, one session and two actions. The tests read back what the routes passed on: Calls
 * records which data method or overload ran, Received records the arguments handed over, and
 * LastContext holds the caller's context. xUnit makes a new instance for each test, so each test
 * starts from this seed, which lets it assert exact call lists and the next Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Privevex.Noah.Public.Model;
using Xunit;
using Action = Privevex.Noah.Public.Model.Action;

namespace Privevex.Noah.Api.Web.Tests
{
    /// <summary>
    /// Disposable so each test's host is torn down after it.
    /// </summary>
    public class PatientsTests : IDisposable
    {
        readonly ApiHost host = new ApiHost();
        /// <summary>
        /// Static, so every instance in a run seeds patient 1 with the same GUID that the byguid
        /// routes use.
        /// </summary>
        static readonly Guid AnnGuid = Guid.NewGuid();

        public PatientsTests()
        {
            // Patient 1 owns session 10 and actions 1 (type 1) and 2 (type 4); patient 2 has no
            // sessions or actions.
            host.Data.Patients.Add(new Patient { Id = 1, PatientGuid = AnnGuid, FirstName = "Ann", LastName = "Berg" });
            host.Data.Patients.Add(new Patient { Id = 2, PatientGuid = Guid.NewGuid(), FirstName = "Bo", LastName = "Dahl" });
            host.Data.Sessions.Add(new Session { Id = 10, PatientId = 1 });
            host.Data.Actions.Add(new Action { Id = 1, PatientId = 1, SessionId = 10, DataTypeCode = 1, Data = "aud" });
            host.Data.Actions.Add(new Action { Id = 2, PatientId = 1, SessionId = 10, DataTypeCode = 4, Data = "imp" });
        }

        public void Dispose() => host.Dispose();

        [Fact]
        public void NewPatientGetsTheCallersContext()
        {
            var created = host.Get<Patient>(host.Send(HttpMethod.Post, "api/patients", new Patient { FirstName = "Cy", LastName = "Eng" }));
            // Id 3 follows the two seeded patients.
            Assert.Equal(3, created.Id);
            Assert.Equal(ApiHost.UserName, host.Data.LastContext.UserName);
            Assert.Equal(ApiHost.RemoteHost, host.Data.LastContext.RemoteHostID);
            // The caller's user and remote host reach the data layer along with the client address
            // IPAddress.None.
            Assert.Equal(IPAddress.None, host.Data.LastContext.ClientAddress);

            host.Get<Patient>(host.Send(HttpMethod.Put, "api/patients", new Patient { Id = 3, FirstName = "Cy", LastName = "Ek" }));
            Assert.Equal("Ek", host.Get<Patient>(host.Send(HttpMethod.Get, "api/patients/3")).LastName);
        }

        [Fact]
        public void GetPatientsPicksTheOverloadByQuery()
        {
            // The plain list has both patients; "bo" matches only the second patient.
            Assert.Equal(2, host.Get<List<Patient>>(host.Send(HttpMethod.Get, "api/patients")).Count);
            Assert.Equal("Dahl", host.Get<PatientSearch>(host.Send(HttpMethod.Get, "api/patients?searchtext=bo")).Patients.Single().LastName);
            // "a" matches both patients, so page 1 with size 1 holds the second one while
            // TotalCount stays 2.
            var page = host.Get<PatientSearch>(host.Send(HttpMethod.Get, "api/patients?searchtext=a&page=1&pageSize=1"));
            // Each query shape above picks its own overload, recorded in request order.
            Assert.Equal(new[] { "GetPatients", "GetPatients(text)", "GetPatients(text,page)" }, host.Data.Calls);
            Assert.Equal(2, page.TotalCount);
            Assert.Equal("Dahl", page.Patients.Single().LastName);
            Assert.Equal(2, host.Get<PatientSearch>(host.Send(HttpMethod.Post, "api/patients/updates", new UpdatedPatientsSearchFilter { PageSize = 5 })).Patients.Count);
        }

        [Fact]
        public void IdentificationFromBodyOnPutAndFromQueryOnDelete()
        {
            // PUT takes the identification from the body and DELETE from the query; both echo it
            // back, and Received lists them in order with the search's value last.
            Assert.Equal("ID-7", host.Get<string>(host.Send(HttpMethod.Put, "api/patients/1/identification", "ID-7")));
            Assert.Equal("ID-8", host.Get<string>(host.Send(HttpMethod.Delete, "api/patients/1/identification?identification=ID-8")));
            Assert.Equal(1, host.Get<PatientSearch>(host.Send(HttpMethod.Get, "api/patients/identification?identification=ID-7&page=0&pageSize=1")).Patients.Count);
            Assert.Equal(new object[] { "ID-7", "ID-8", "ID-7" }, host.Data.Received);
        }

        [Fact]
        public void SessionsActionsAndFastViews()
        {
            Assert.Equal(10, host.Get<List<Session>>(host.Send(HttpMethod.Get, "api/patients/1/sessions")).Single().Id);
            Assert.Equal(1, host.Get<Session>(host.Send(HttpMethod.Get, "api/patients/1/sessions/10")).PatientId);
            Assert.Equal(2, host.Get<List<Action>>(host.Send(HttpMethod.Get, "api/patients/1/sessions/10/actions")).Count);
            // The requested format is passed on, so 500 is the last value received.
            Assert.Equal("imp", host.Get<Action>(host.Send(HttpMethod.Get, "api/patients/1/sessions/10/actions/2?format=500")).Data);
            Assert.Equal(500, host.Data.Received.Last());
            Assert.Equal(2, host.Get<List<Action>>(host.Send(HttpMethod.Get, "api/patients/1/actions")).Count);
            // Filtering on DataTypeCodes {4} leaves only seeded action 2.
            Assert.Equal(4, host.Get<List<Action>>(host.Send(HttpMethod.Post, "api/patients/1/actions/filter", new ActionFilter { DataTypeCodes = new List<int> { 4 } })).Single().DataTypeCode);
            Assert.Equal("new", host.Get<Action>(host.Send(HttpMethod.Put, "api/patients/1/sessions/10/actions/2", new Action { PatientId = 1, SessionId = 10, Data = "new" })).Data);
            // With an empty filter both seeded actions count as updated.
            Assert.Equal(2, host.Get<ActionSearch>(host.Send(HttpMethod.Post, "api/patients/actions/updates", new UpdatedActionsSearchFilter())).TotalCount);

            // A fast view written with PUT is returned by the GET on the same route.
            host.Get<FastView>(host.Send(HttpMethod.Put, "api/patients/1/sessions/10/actions/2/fastview", new FastView { Data = "fv" }));
            Assert.Equal("fv", host.Get<FastView>(host.Send(HttpMethod.Get, "api/patients/1/sessions/10/actions/2/fastview")).Data);
        }

        [Fact]
        public void NewActionByIdWithOrWithoutDateAndByGuid()
        {
            // Without createDate the data layer receives "no date"; the route's patient id wins
            // over the body, which names none.
            Assert.Equal(1, host.Get<Action>(host.Send(HttpMethod.Post, "api/patients/1/actions", new Action { Data = "a" })).PatientId);
            host.Get<Action>(host.Send(HttpMethod.Post, "api/patients/2/actions?createDate=2024-05-01", new Action { Data = "b" }));
            Assert.Equal(1, host.Get<Action>(host.Send(HttpMethod.Post, "api/patients/byguid/" + AnnGuid + "/actions", new Action { Data = "c" })).PatientId);
            // The byguid post records NewAction(guid) followed by NewAction(id) with no date,
            // which is why three posts give four calls.
            Assert.Equal(new[] { "NewAction(id)", "NewAction(id)", "NewAction(guid)", "NewAction(id)" }, host.Data.Calls);
            Assert.Equal(new object[] { "no date", "2024-05-01", AnnGuid, "no date" }, host.Data.Received);
            // A malformed GUID is rejected with 400 before any data call, so the count stays 4.
            Assert.Equal(HttpStatusCode.BadRequest, host.Send(HttpMethod.Post, "api/patients/byguid/not-a-guid/actions", new Action()).StatusCode);
            Assert.Equal(4, host.Data.Calls.Count);
        }

        [Fact]
        public void Notifications()
        {
            Assert.True(host.Get<NotificationResponse>(host.Send(HttpMethod.Post, "api/patients/byguid/" + AnnGuid + "/notifications", new Notification { Category = "Reminder", Message = "Hi" })).Sent);
            // The categories come back in the data layer's order.
            Assert.Equal(new[] { "Appointment", "Reminder" }, host.Get<string[]>(host.Send(HttpMethod.Get, "api/patients/notifications/categories")));
        }

        [Fact]
        public void VersionAndRemoteHostHeadersAreRequired()
        {
            // Each case must be refused before the data layer runs: missing version, version 0.9,
            // and Guid.Empty as remote host, which yields the missing-remotehost-id message.
            foreach (var (version, remoteHost, text) in new[] {
                ((string)null, ApiHost.RemoteHost, "GetPatients: No 'api-version' header provided."),
                ("0.9", ApiHost.RemoteHost, "GetPatients: Mobile version '0.9'."),
                ("1.7", Guid.Empty, "GetPatients: No 'remotehost-id' header provided.") })
            {
                var response = host.Send(HttpMethod.Get, "api/patients", apiVersion: version, remoteHost: remoteHost);
                Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
                // These refusals use "UnhandledException" as reason phrase, while product errors
                // below use "NoahException"; both answer 400.
                Assert.Equal("UnhandledException", response.ReasonPhrase);
                var error = JObject.Parse(response.Content.ReadAsStringAsync().Result);
                Assert.StartsWith(text, (string)error["Message"]);
                Assert.Equal("System.Exception", (string)error["Type"]);
            }
            // No refused request reached the data layer.
            Assert.Empty(host.Data.Calls);
        }

        [Fact]
        public void ProductErrorsAreMarkedNoahException()
        {
            // Makes the next data call throw this product exception.
            host.Data.ThrowOnNextCall = new Common.NoahException("Patient is locked");
            var response = host.Send(HttpMethod.Get, "api/patients/1");
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Equal("NoahException", response.ReasonPhrase);
            // The message is read as MobileApiErrorModel by passing Get a new message that holds
            // the same content.
            Assert.Equal("Patient is locked", host.Get<MobileApiErrorModel>(new HttpResponseMessage { Content = response.Content }).Message);
        }
    }
}
