/*
 * Runs ServerHost as the Windows service would and talks to it through .NET Remoting proxies over
 * TCP and IPC. The static constructor registers this process's client channels once. The test
 * first waits for the host's own timer to download the newest build, then requests an older build
 * through a remote callback, and finally checks the IPC endpoint. After StopService, calls through
 * the proxy are expected to fail.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using Xunit;

namespace NoahDownLoader.Tests
{
    public class ServerHostTests : IDisposable
    {
        private readonly UpdateFolder updates = new UpdateFolder();

        /// <summary>
        /// Static so the channels are registered once per AppDomain; RegisterChannel throws when a
        /// channel with the same name is registered again.
        /// </summary>
        static ServerHostTests()
        {
            // The client's own channels; callbacks come back over the TCP one.
            BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
            // Full lets incoming messages carry object references, which the server's calls back
            // into RecordingCallback need.
            provider.TypeFilterLevel = TypeFilterLevel.Full;
            IDictionary properties = new Hashtable();
            // Port 0 lets the system pick a free port for the callback listener.
            properties["port"] = 0;
            properties["machineName"] = "127.0.0.1";
            ChannelServices.RegisterChannel(new TcpChannel(properties, new BinaryClientFormatterSinkProvider(), provider), false);
            ChannelServices.RegisterChannel(new IpcClientChannel(), false);
        }

        public void Dispose()
        {
            updates.Dispose();
        }

        /// <summary>
        /// Polls up to 300 times at 100 ms, about 30 seconds, for the file to hold exactly the
        /// expected text.
        /// </summary>
        private static void WaitForFile(string path, string text)
        {
            for (int i = 0; i < 300; i++)
            {
                try
                {
                    // Reading can fail with IOException while the downloader still has the file
                    // open; that attempt is skipped and retried.
                    if (File.Exists(path) && File.ReadAllText(path) == text)
                        return;
                }
                catch (IOException)
                {
                }
                Thread.Sleep(100);
            }
            // After the timeout this assertion reports the actual content, or throws if the file
            // never appeared.
            Assert.Equal(text, File.ReadAllText(path));
        }

        [Fact]
        public void ServerHost_ServesRemoteClientsAndChecksOnItsOwnUntilStopped()
        {
            // What the service's OnStart and OnStop do; the service class itself needs an entry
            // assembly, which the test host has not.
            updates.Start();
            ServerHost host = new ServerHost();
            // GetObject only builds a proxy; nothing connects until the first call.
            NoahDownloadServer remote = (NoahDownloadServer)Activator.GetObject(typeof(NoahDownloadServer), "tcp://127.0.0.1:18733/NoahDownloadServer");
            try
            {
                // The retry timer (PauseTime 1 s in the test settings) finds 4.4.2200 and downloads it.
                WaitForFile(Path.Combine(updates.DownloadDir, "Noah", "4.4.2200", "setup.exe"), "setup 2200");

                RecordingCallback callback = new RecordingCallback();
                // The callback must be registered before DownloadSpecifBuild so progress events
                // reach it.
                Assert.Equal(0, remote.CallServerMethod(callback));
                Assert.True(remote.DownloadSpecifBuild("4.4.2100", callback));
                Assert.True(callback.WaitForEnd());
                Assert.Contains("DownLoadFinsihedOk 4.4.2100", callback.Events);

                NoahDownloadServer local = (NoahDownloadServer)Activator.GetObject(typeof(NoahDownloadServer), "ipc://NoahDownLoader/NoahDownloadServer");
                Assert.True(local.IsWebServiceRunning());
            }
            finally
            {
                // In finally, so the host releases its ports even when an assertion fails.
                host.StopService();
            }
            // After StopService the TCP endpoint is gone, so any call through the old proxy must
            // fail.
            Assert.ThrowsAny<Exception>(() => remote.IsWebServiceRunning());
        }
    }
}
