/*
 * Runs the REST API's attribute-routed controllers in Web API's in-memory HttpServer and sends
 * requests straight to it through HttpClient, with no network. A message handler gives each
 * request a minimal OWIN environment that holds only the remote address, taken from the
 * X-Test-Caller header, so controllers that keep state per caller see different callers. The tests
 * check three things: a per-caller call context overrides the static one, an unhandled exception
 * comes back as a 400 carrying the error model, and the exception filter names a NoahException in
 * the reason phrase.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using Newtonsoft.Json;
using Privevex.Noah.NoahServerRESTApi.Controllers;
using Privevex.Noah.NoahServerRESTModel.Exceptions;
using Privevex.Noah.NoahServerRESTModel.Infrastructure;
using Xunit;

namespace Privevex.Noah.NoahServerRESTApi.Controllers.Tests
{
    /// <summary>
    /// The controllers in Web API's own in-memory server, with the OWIN environment a host gives
    /// each request (the caller's address comes from the X-Test-Caller header).
    /// </summary>
    public class ControllersTests : IDisposable
    {
        readonly HttpServer server;

        public ControllersTests()
        {
            // Touching the controller type loads its assembly, so attribute route mapping can find
            // the controllers in it.
            typeof(BaseController).ToString();
            var config = new HttpConfiguration();
            config.MapHttpAttributeRoutes();
            // As a message handler it runs before routing, so every controller sees the
            // environment.
            config.MessageHandlers.Add(new OwinEnvironmentHandler());
            server = new HttpServer(config);
        }

        public void Dispose()
        {
            server.Dispose();
        }

        class OwinEnvironmentHandler : DelegatingHandler
        {
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                IEnumerable<string> caller;
                // MS_OwinEnvironment is the request property where Web API looks for the OWIN
                // environment. The header's values are joined with no separator, so a single value
                // passes unchanged; with no header the address is null.
                request.Properties["MS_OwinEnvironment"] = new Dictionary<string, object>
                {
                    { "server.RemoteIpAddress", request.Headers.TryGetValues("X-Test-Caller", out caller) ? string.Join("", caller) : null }
                };
                return base.SendAsync(request, cancellationToken);
            }
        }

        HttpResponseMessage Send(HttpMethod method, string path, string caller, string jsonBody = null)
        {
            var request = new HttpRequestMessage(method, "http://localhost/" + path);
            request.Headers.Add("X-Test-Caller", caller);
            if (jsonBody != null)
                request.Content = new StringContent(jsonBody, Encoding.UTF8, "application/json");
            // false stops the client from disposing the shared server when the client itself is
            // disposed.
            using (var client = new HttpClient(server, false))
                return client.SendAsync(request).Result;
        }

        T Read<T>(HttpResponseMessage response)
        {
            return JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void CallContextOfTheCallerComesBeforeTheStaticOne()
        {
            Assert.True(Read<bool>(Send(HttpMethod.Put, "api/base/put-static-call-context", "127.0.0.2", "\"static\"")));
            Assert.Equal("static", Read<string>(Send(HttpMethod.Get, "api/base/call-context", "127.0.0.2")));

            Assert.True(Read<bool>(Send(HttpMethod.Put, "api/base/call-context?callContext=mine", "127.0.0.2")));
            Assert.Equal("mine", Read<string>(Send(HttpMethod.Get, "api/base/call-context", "127.0.0.2")));
            Assert.Equal("static", Read<string>(Send(HttpMethod.Get, "api/base/call-context", "127.0.0.3")));
        }

        [Fact]
        public void ActionThatThrowsAnswersWithTheErrorModel()
        {
            // No body: the agreement is null and the action throws.
            HttpResponseMessage response = Send(HttpMethod.Put, "api/noah-mobile/agreement", "127.0.0.2");

            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            // The status is 400 rather than 500, and the reason phrase names the kind of
            // exception.
            Assert.Equal("UnhandledException", response.ReasonPhrase);
            ExceptionResponce error = Read<ExceptionResponce>(response);
            Assert.Equal(typeof(NullReferenceException).FullName, error.Type);
            Assert.False(string.IsNullOrEmpty(error.Message));
        }

        [Fact]
        public void NoahExceptionIsNamedInTheReasonPhrase()
        {
            // The filter is called directly with a bare action context, outside the server
            // pipeline.
            var context = new HttpActionExecutedContext(new HttpActionContext(), new NoahException("locked"));

            new NoahMobileExceptionFilter().OnException(context);

            Assert.Equal(HttpStatusCode.BadRequest, context.Response.StatusCode);
            Assert.Equal("NoahException", context.Response.ReasonPhrase);
            // The exception's text is carried in the body's Message.
            Assert.Equal("locked", Read<ExceptionResponce>(context.Response).Message);
        }
    }
}
