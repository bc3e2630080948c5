/*
 * Runs the Web API in memory for the tests. It builds the Windsor container from the installers of
 * the application assembly and of this test assembly, applies the application's Web API setup
 * through WebApiConfig, and wraps the configuration in an HttpServer that requests reach through
 * an HttpMessageInvoker without a socket. Send signs in first by default, fetching a token from
 * /Token, and adds the api-version, remotehost-id and Accept headers; Get turns a failed response
 * into an exception that carries its body. Data is resolved from the container, so tests can seed
 * it and read what it received.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Web.Http;
using Castle.Windsor;
using Castle.Windsor.Installer;
using Newtonsoft.Json.Linq;
using Privevex.Noah.Api.Web.IoC;

namespace Privevex.Noah.Api.Web.Tests
{
    /// <summary>
    /// The application as Global.asax starts it (the installers, WebApiConfig), in Web API's in-memory
    /// HttpServer; TestDataInstaller gives the data and the user.
    /// </summary>
    public class ApiHost : IDisposable
    {
        public const string UserName = TestDataInstaller.UserName, Password = TestDataInstaller.Password;
        public static readonly Guid RemoteHost = new Guid("0b7c35a4-8d2e-4f5d-9a51-3f8e2c1d6a70");

        public readonly TestBusinessManager Data;
        readonly IWindsorContainer container;
        readonly HttpServer server;

        public ApiHost()
        {
            container = new WindsorContainer().Install(FromAssembly.Containing<ControllersInstaller>(), FromAssembly.This());
            Data = container.Resolve<TestBusinessManager>();

            // With error details always included, a failing request carries the server-side
            // exception in its body, which Get puts into its message.
            var config = new HttpConfiguration { IncludeErrorDetailPolicy = IncludeErrorDetailPolicy.Always };
            WebApiConfig.Register(config, container);
            // EnsureInitialized completes the configuration before HttpServer starts taking
            // requests.
            config.EnsureInitialized();
            server = new HttpServer(config);
        }

        public HttpResponseMessage SignIn(string userName, string password)
        {
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "grant_type", "password" }, { "username", userName }, { "password", password } });
            // Passing false keeps the shared server from being disposed along with this invoker;
            // Result blocks until the response arrives.
            return new HttpMessageInvoker(server, false).SendAsync(new HttpRequestMessage(HttpMethod.Post, "http://localhost/Token") { Content = form }, default).Result;
        }

        public string Token()
        {
            return (string)JObject.Parse(SignIn(UserName, Password).Content.ReadAsStringAsync().Result)["access_token"];
        }

        /// <summary>
        /// Sends as the signed-in user from the test remote host, unless told otherwise.
        /// </summary>
        public HttpResponseMessage Send(HttpMethod method, string url, object body = null, bool signedIn = true, string apiVersion = "1.7", Guid? remoteHost = null, string token = null)
        {
            var request = new HttpRequestMessage(method, "http://localhost/" + url);
            if (body != null)
                request.Content = new ObjectContent(body.GetType(), body, new JsonMediaTypeFormatter());
            // With no token given, Token() signs in again, which is one extra /Token request per
            // call.
            if (signedIn)
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token ?? Token());
            // A null apiVersion leaves the header out.
            if (apiVersion != null)
                request.Headers.Add("api-version", apiVersion);
            request.Headers.Add("remotehost-id", (remoteHost ?? RemoteHost).ToString());
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            return new HttpMessageInvoker(server, false).SendAsync(request, default).Result;
        }

        public T Get<T>(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
                throw new Exception(response.StatusCode + " " + response.ReasonPhrase + ": " + response.Content.ReadAsStringAsync().Result);
            return response.Content.ReadAsAsync<T>().Result;
        }

        public void Dispose()
        {
            server.Dispose();
            container.Dispose();
        }
    }
}
