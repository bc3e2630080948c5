/*
 * Drives NoahDownloadServer against the update service that UpdateFolder hosts. Each test gets a
 * fresh folder, service and server because xUnit builds a new class instance per test, and Dispose
 * tears them down afterwards. Most tests call StartServer, which brings the service up before the
 * server exists. The tests then check update counts, downloads, the callback events reported along
 * the way, and the local HTTP server on port 18732.
 */
using System;
using System.IO;
using System.Net;
using Xunit;

namespace NoahDownLoader.Tests
{
    public class NoahDownloadServerTests : IDisposable
    {
        private readonly UpdateFolder updates = new UpdateFolder();
        private readonly RecordingCallback callback = new RecordingCallback();
        /// <summary>
        /// Set either by StartServer or directly by a test, and left null when a test never creates
        /// one.
        /// </summary>
        private NoahDownloadServer server;

        private NoahDownloadServer StartServer()
        {
            // Starting the update service before constructing the server lets the server reach it
            // from the start; IsWebServiceRunning_RecoversOnceTheServiceIsUp relies on the
            // opposite order.
            updates.Start();
            server = new NoahDownloadServer();
            return server;
        }

        public void Dispose()
        {
            if (server != null)
            {
                // Stopping the HTTP server and the timer frees the fixed port and stops background
                // checks before the next test starts.
                server.StopLocalHttpServer();
                server.KillTimer();
            }
            updates.Dispose();
        }

        /// <summary>
        /// Downloads land in DownloadDir/product/build/file.
        /// </summary>
        private string Downloaded(string product, string build, string file)
        {
            return File.ReadAllText(Path.Combine(updates.DownloadDir, product, build, file));
        }

        [Fact]
        public void CheckForNewUpdates_CountsTheBuildsAfterTheInstalledOne()
        {
            // The installed version is 4.4.2000, so 4.4.2100 and 4.4.2200 count while 4.4.1000
            // does not: 2.
            Assert.Equal(2, StartServer().CheckForNewUpdates());
        }

        [Fact]
        public void DownloadRequest_FetchesTheLatestBuildAndReportsEachStep()
        {
            // Registers the callback that receives progress events, then checks for updates so
            // DownloadRequest knows which build is latest.
            StartServer().CallServerMethod(callback);
            server.CheckForNewUpdates();

            Assert.True(server.DownloadRequest());

            Assert.Equal("notes 2200", Downloaded("Noah", "4.4.2200", "notes.txt"));
            Assert.Equal("setup 2200", Downloaded("Noah", "4.4.2200", "setup.exe"));
            // Event names are compared exactly as the server spells them.
            Assert.Equal(new[] { "Connecting 4.4.2200", "FileTransFerredOk notes.txt", "FileTransFerredOk setup.exe", "DownLoadFinsihedOk 4.4.2200" }, callback.Events);
        }

        [Fact]
        public void DownloadSpecifBuild_OfAProgram_DownloadsThatModulesBuild()
        {
            // Audiogram is resolved to folder M100 through modules.txt.
            Assert.True(StartServer().DownloadSpecifBuild("1.2.0", "Audiogram", callback));

            Assert.True(callback.WaitForEnd());
            Assert.Equal("audiogram 1.2.0", Downloaded("Audiogram", "1.2.0", "aud.msi"));
        }

        [Fact]
        public void DownloadSpecifBuild_RefusesBuildsAndProgramsTheServiceDoesNotKnow()
        {
            StartServer().CheckForNewUpdates();

            // Neither an unknown build nor an unknown program starts a download, and neither
            // raises any event.
            Assert.False(server.DownloadSpecifBuild("4.4.9999", callback));
            Assert.False(server.DownloadSpecifBuild("1.2.0", "NoSuchProgram", callback));
            Assert.Empty(callback.Events);
            // The update found before is still the one to download.
            Assert.True(server.DownloadRequest());
        }

        [Fact]
        public void DownloadSpecifBuild_FromARemoteUrl_TakesTheFilesFromThere()
        {
            // Another downloader's local HTTP server, here serving the update folder itself.
            StartServer().StartLocalHttpServer(updates.Root);

            // Port 18732 is this server's own local HTTP server, which is serving Root, so the URL
            // points at the NOAH/4.4.2100 folder of the update tree.
            Assert.True(server.DownloadSpecifBuild("4.4.2100", "http://127.0.0.1:18732/NOAH/4.4.2100", "Noah", callback));

            Assert.True(callback.WaitForEnd());
            Assert.Equal("setup 2100", Downloaded("Noah", "4.4.2100", "setup.exe"));
        }

        [Fact]
        public void DownloadSpecifBuild_FromARemoteUrlWithoutTheFiles_ReportsTheFailure()
        {
            StartServer().StartLocalHttpServer(updates.Root);

            // The call is accepted even though the path is missing; the failure only arrives later
            // as the last callback event.
            Assert.True(server.DownloadSpecifBuild("4.4.2100", "http://127.0.0.1:18732/NOAH/missing", "Noah", callback));

            Assert.True(callback.WaitForEnd());
            Assert.StartsWith("ErrorInDownload", callback.Events[callback.Events.Count - 1]);
        }

        [Fact]
        public void LocalHttpServer_ServesTheDownloadedFiles()
        {
            StartServer().CheckForNewUpdates();
            server.DownloadRequest();

            // Serves the download folder, so URLs use the product name Noah rather than the update
            // tree's NOAH.
            Assert.True(server.StartLocalHttpServer(updates.DownloadDir));

            using (WebClient client = new WebClient())
            {
                Assert.Equal("notes 2200", client.DownloadString("http://127.0.0.1:18732/Noah/4.4.2200/notes.txt"));
                // A missing file must yield an HTTP 404 response, which WebClient raises as a
                // WebException.
                WebException missing = Assert.Throws<WebException>(() => client.DownloadString("http://127.0.0.1:18732/Noah/4.4.2200/none.txt"));
                Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)missing.Response).StatusCode);
            }
        }

        [Fact]
        public void IsWebServiceRunning_RecoversOnceTheServiceIsUp()
        {
            server = new NoahDownloadServer();

            // The service has not been started yet, so the check fails and no updates are found.
            Assert.False(server.IsWebServiceRunning());
            Assert.Equal(0, server.CheckForNewUpdates());

            // The same server instance detects the service once it is up, without being recreated.
            updates.Start();
            Assert.True(server.IsWebServiceRunning());
        }

        [Fact]
        public void ToggleOperationMode_SwitchesBetweenTheDailyLoopAndTheRetryTimer()
        {
            server = new NoahDownloadServer();
            server.PauseTime = TimeSpan.FromHours(1);

            // Each call flips the mode; true after the first call and false after the second.
            Assert.True(server.ToggleOperationMode());
            Assert.False(server.ToggleOperationMode());
        }
    }
}
