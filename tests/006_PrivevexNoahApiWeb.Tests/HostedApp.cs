/*
 * Starts a chain of Mono processes on free loopback ports for an xUnit class fixture: a bus
 * service, a cloud API, the web app served by xsp4 from a temporary copy, and a console server
 * that a generated settings file points back at the app for provisioning. The constructor has to
 * run these steps in this order, because each later process is configured with the ports of
 * earlier ones and each Start blocks until its URL answers. Url, RemoteHost and a bearer token
 * fetched on first use are shared state that Send puts on every request the tests make. Dispose
 * kills the processes in reverse start order and deletes the temporary directory, and the
 * constructor calls it itself when setup fails.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Privevex.Noah.Api.Web.Tests
{
    /// <summary>
    /// The app as README runs it (a copy of 006 under stubs/xsp4) with a Noah server behind it: the
    /// Service Bus and cloud API stand-ins, and the console server, signed in at the app with an
    /// account of its own, whose mobile services provision a remote host and serve its queue. The
    /// server binds remoting on 8085: run these tests in a network namespace of their own.
    /// </summary>
    public class HostedApp : IDisposable
    {
        /// <summary>
        /// The account the tests act as: it is registered in the app and is also handed to the
        /// cloud API as the user of its configured client.
        /// </summary>
        public const string UserName = "audiologist", Password = "pw-audiologist";
        /// <summary>
        /// A new GUID per fixture keeps runs from sharing files; this directory is also the default
        /// working directory of every started process and is removed in Dispose.
        /// </summary>
        public readonly string AppDir = Path.Combine(Path.GetTempPath(), "ApiWebTests", Guid.NewGuid().ToString());
        /// <summary>
        /// Ends with a slash, so routes are appended directly, e.g. Url + "api/patients".
        /// </summary>
        public readonly string Url;
        /// <summary>
        /// Read from the first entry the app writes to RemoteHosts.json once the server has
        /// provisioned itself; Send uses it as the remotehost-id header unless a test passes
        /// another.
        /// </summary>
        public readonly Guid RemoteHost;
        /// <summary>
        /// One client serves both readiness polling and test requests; each request gives up after
        /// 60 s.
        /// </summary>
        public readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        /// <summary>
        /// Kept in start order; Dispose reverses it so dependents stop before what they depend on.
        /// </summary>
        readonly List<Process> processes = new List<Process>();
        /// <summary>
        /// Found once per instance; every program path passed to Start is relative to this
        /// directory.
        /// </summary>
        readonly string root = FindRoot();

        public HostedApp()
        {
            // Any failure below falls into the catch, which stops what was already started.
            try
            {
                // All four ports are chosen up front because later command lines and settings
                // refer to ports of processes not yet started.
                ushort sb = FreePort(), cloud = FreePort(), app = FreePort(), server = FreePort();
                Url = "http://127.0.0.1:" + app + "/";
                Start("stubs/WindowsAzure.ServiceBus/bin/Debug/net48/Microsoft.ServiceBus.exe", "--prefix http://127.0.0.1:" + sb + "/", null, "http://127.0.0.1:" + sb + "/");
                // The client key given here is the same value the server settings carry as
                // LocalAuthorizeServerKey; manufacturer code 7 is what
                // ManufacturersAndAppPermissionsComeFromTheServersData looks for.
                Start("stubs/NoahCloudAppApi/bin/Debug/net48/NoahCloudAppApi.exe", "--prefix http://127.0.0.1:" + cloud + "/ --client NoahDatabaseCoreCloud:bpi-secret:" + UserName + " --manufacturer 7:Acme --manufacturer 0:Mobile", null, "http://127.0.0.1:" + cloud + "/");

                Directory.CreateDirectory(AppDir);
                foreach (string file in new[] { "Global.asax", "Web.config" })
                    File.Copy(Path.Combine(root, "006_PrivevexNoahApiWeb", file), Path.Combine(AppDir, file));
                // Points the copied Web.config at the bus port chosen above; Replace changes
                // nothing if that exact attribute text is absent.
                File.WriteAllText(Path.Combine(AppDir, "Web.config"), File.ReadAllText(Path.Combine(AppDir, "Web.config")).Replace("value=\"127.0.0.1:18091\"", "value=\"127.0.0.1:" + sb + "\""));
                Directory.CreateDirectory(Path.Combine(AppDir, "bin"));
                // Only the top-level files of bin are copied into the app copy.
                foreach (string file in Directory.GetFiles(Path.Combine(root, "006_PrivevexNoahApiWeb", "bin")))
                    File.Copy(file, Path.Combine(AppDir, "bin", Path.GetFileName(file)));
                // Started in AppDir with --root ., so the app serves the copied Global.asax,
                // Web.config and bin.
                Start("stubs/xsp4/bin/Debug/net48/xsp4.exe", "--root . --port " + app + " --address 127.0.0.1", AppDir, Url);
                // The server needs its own account to sign in for provisioning (the same name and
                // password as its ProvisioningService settings); Assert200 throws with status and
                // body if registering fails.
                Assert200(Register("noahserver", "pw-server"));
                Assert200(Register(UserName, Password));

                // Inside AppDir so Dispose removes the server's files as well.
                string serverDir = Path.Combine(AppDir, "server");
                Directory.CreateDirectory(serverDir);
                File.Copy(Path.Combine(root, "030_NoahServerService/bin/Debug/net48/GlobalObjects.stg"), Path.Combine(serverDir, "GlobalObjects.stg"));
                // Each triple becomes one Setting element of key, type name and value; values go
                // in unescaped, so they must not contain <, & or quotes.
                var settings = new StringBuilder("<Settings>");
                foreach (string[] s in new[]
                {
                    new[] { "HostProtocol", "System.String", "http" }, new[] { "ServerPortNumber", "System.UInt16", server.ToString() },
                    new[] { "ProvisioningServiceAddress", "System.String", Url }, new[] { "ProvisioningServiceUserName", "System.String", "noahserver" },
                    new[] { "ProvisioningServicePassword", "System.String", "pw-server" }, new[] { "RestartMobileServiceRetryTime", "System.Int32", "2000" },
                    new[] { "ResourceServerBaseAddress", "System.String", "http://127.0.0.1:" + cloud }, new[] { "AuthorizeServerBaseAddress", "System.String", "http://127.0.0.1:" + cloud },
                    new[] { "LocalAuthorizeServerKey", "System.String", "bpi-secret" }, new[] { "NotificationCategories", "System.String", "Reminder,Appointment" }
                })
                    settings.AppendFormat("<Setting Key=\"{0}\" Type=\"{1}\">{2}</Setting>", s[0], s[1], s[2]);
                // Written before the server starts, since it is started in this directory.
                File.WriteAllText(Path.Combine(serverDir, "Server_9_100_Settings.config"), settings.Append("</Settings>").ToString());
                Start("030_NoahServerService/bin/Debug/net48/NoahServerService.exe", "console", serverDir, "http://localhost:" + server + "/");
                // the internet service on: the server provisions its remote host and serves its queue
                Assert200(Client.PutAsync("http://localhost:" + server + "/api/noah-mobile/services-states?runInternetService=true", new StringContent("")).Result);
                Assert200(Client.PostAsync("http://localhost:" + server + "/api/noah-mobile/restart-services?internetService=true&localService=false", new StringContent("")).Result);
                // The app keeps provisioned remote hosts in this file under its own copy, so the
                // test polls it instead of asking the server.
                string remoteHosts = Path.Combine(AppDir, "App_Data", "RemoteHosts.json");
                // Waits for the file to exist and hold at least one entry; the server provisions
                // asynchronously after the restart above.
                Wait(() => File.Exists(remoteHosts) && JArray.Parse(File.ReadAllText(remoteHosts)).Count > 0);
                RemoteHost = (Guid)JArray.Parse(File.ReadAllText(remoteHosts))[0]["RemoteHostID"];
                // Last readiness check: the current-user route only returns 200 once requests
                // reach the server through its queue; this first Send also fetches and caches the
                // token.
                Wait(() => Send(HttpMethod.Get, "api/users/current").StatusCode == HttpStatusCode.OK);
            }
            catch
            {
                // Stops every process started so far and deletes AppDir, then rethrows so the test
                // run sees the original failure.
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Returns the response unchecked so tests can assert a refusal; the user name goes in the
        /// Email field.
        /// </summary>
        public HttpResponseMessage Register(string name, string password)
        {
            return Client.PostAsync(Url + "api/Account/Register", Json(new JObject { ["Email"] = name, ["Password"] = password, ["ConfirmPassword"] = password })).Result;
        }

        /// <summary>
        /// OAuth password grant posted as a form to the Token endpoint; the response is returned
        /// unchecked.
        /// </summary>
        public HttpResponseMessage SignIn(string name, string password)
        {
            return Client.PostAsync(Url + "Token", new FormUrlEncodedContent(new Dictionary<string, string> { { "grant_type", "password" }, { "username", name }, { "password", password } })).Result;
        }

        /// <summary>
        /// Cached for the fixture's lifetime, so all tests in a class share one sign-in.
        /// </summary>
        string token;

        /// <summary>
        /// As the signed-in user from the server's remote host, unless told otherwise.
        /// </summary>
        public HttpResponseMessage Send(HttpMethod method, string route, JToken body = null, string apiVersion = "1.7", Guid? remoteHost = null)
        {
            // Signs in once on first use; a response without access_token leaves token null, so
            // the next call signs in again.
            if (token == null)
                token = (string)JObject.Parse(SignIn(UserName, Password).Content.ReadAsStringAsync().Result)["access_token"];
            // A null body sends no content; otherwise compact JSON.
            var request = new HttpRequestMessage(method, Url + route) { Content = body == null ? null : Json(body) };
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            // Null omits the header entirely, which the missing-version tests rely on.
            if (apiVersion != null)
                request.Headers.Add("api-version", apiVersion);
            // The remotehost-id header is always sent; tests pass a random GUID to reach the
            // unknown-host path.
            request.Headers.Add("remotehost-id", (remoteHost ?? RemoteHost).ToString());
            // Blocks on the request; connection failures surface as AggregateException.
            return Client.SendAsync(request).Result;
        }

        /// <summary>
        /// Lets a bare Read double as a success assertion: any non-success status throws with
        /// status and body. An empty body (e.g. 204) gives null, while a body of "null" parses to a
        /// token of type Null.
        /// </summary>
        public static JToken Read(HttpResponseMessage response)
        {
            string text = response.Content.ReadAsStringAsync().Result;
            if (!response.IsSuccessStatusCode)
                throw new Exception(response.StatusCode + ": " + text);
            return text.Length == 0 ? null : JToken.Parse(text);
        }

        static StringContent Json(JToken body)
        {
            return new StringContent(body.ToString(Newtonsoft.Json.Formatting.None), Encoding.UTF8, "application/json");
        }

        /// <summary>
        /// The body is discarded; only the exception from Read matters.
        /// </summary>
        static void Assert200(HttpResponseMessage response)
        {
            Read(response);
        }

        /// <summary>
        /// Runs program under mono with its quoted absolute path, then blocks until waitFor answers
        /// any HTTP response.
        /// </summary>
        void Start(string program, string arguments, string workingDirectory, string waitFor)
        {
            // Output is redirected and then drained asynchronously by BeginOutputReadLine, so a
            // full pipe cannot stall the child.
            var startInfo = new ProcessStartInfo("mono", "\"" + Path.Combine(root, program) + "\" " + arguments)
            {
                WorkingDirectory = workingDirectory ?? AppDir,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            // Asks Mono to map path case and separators, so Windows-style paths inside the
            // programs resolve on Linux.
            startInfo.EnvironmentVariables["MONO_IOMAP"] = "all";
            // Created first, since a process cannot start in a missing working directory.
            Directory.CreateDirectory(startInfo.WorkingDirectory);
            Process process = Process.Start(startInfo);
            processes.Add(process);
            process.BeginOutputReadLine();
            Wait(() =>
            {
                try
                {
                    // Any response, even an error status, means the process is listening; only a
                    // failed connection, thrown as AggregateException from Result, means keep
                    // waiting.
                    Client.GetAsync(waitFor).Result.Dispose();
                    return true;
                }
                catch (AggregateException)
                {
                    return false;
                }
            });
        }

        /// <summary>
        /// Polls up to 300 times with 100 ms pauses, roughly 30 s plus the time of the checks, then
        /// throws TimeoutException; an exception thrown by done ends the wait at once.
        /// </summary>
        static void Wait(Func<bool> done)
        {
            for (int i = 0; i < 300; i++)
            {
                if (done())
                    return;
                Thread.Sleep(100);
            }
            throw new TimeoutException();
        }

        /// <summary>
        /// Binding port 0 makes the OS pick an unused loopback port, which is read back and
        /// released for a process to bind.
        /// </summary>
        static ushort FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            ushort port = (ushort)((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Walks up from the test binaries until a directory holds the solution file; trimming the
        /// trailing separator makes GetDirectoryName return the parent, e.g. ".../bin/Debug/"
        /// becomes ".../bin". If the file is never found, the walk reaches the filesystem root and
        /// ends in an exception.
        /// </summary>
        static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Noah.slnx")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }

        public void Dispose()
        {
            // Reverses the list in place, so the server stops first and the bus last.
            processes.Reverse();
            foreach (Process process in processes)
            {
                // Processes that already exited are only disposed.
                if (!process.HasExited)
                    process.Kill();
                process.Dispose();
            }
            Client.Dispose();
            // Deletes recursively, including the app copy and the server directory.
            if (Directory.Exists(AppDir))
                Directory.Delete(AppDir, true);
        }
    }
}
