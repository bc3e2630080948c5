/*
 * Builds a temporary update tree and hosts it through UpdateServiceHost, and RecordingCallback
 * collects the events the downloader sends back. The assembly attribute turns off parallel test
 * runs, since the tests share fixed ports and one Download folder. The constructor only writes
 * files and clears Download; the service is started separately by Start, so tests can also run
 * with it down. RecordingCallback lets a test block until a download ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using RemotingTwoWay.App.Globals;
using WebUpdateService;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NoahDownLoader.Tests
{
    /// <summary>
    /// An update folder with three Noah builds and one module build, served by the replacement
    /// update service on the address of the test settings. The installed version is 4.4.2000.
    /// </summary>
    public sealed class UpdateFolder : IDisposable
    {
        public const string ServiceUrl = "http://127.0.0.1:18731/";
        /// <summary>
        /// A fresh Guid per instance keeps each test's tree apart.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "updates" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Shared by all tests under the test binaries' folder; it is emptied in the constructor
        /// rather than in Dispose.
        /// </summary>
        public readonly string DownloadDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Download");
        private UpdateServiceHost host;

        public UpdateFolder()
        {
            // Each line maps an update folder to a program name, code;name.
            Write("modules.txt", "NOAH;Noah\nM100;Audiogram\n");
            Write("NOAH/4.4.1000/setup.exe", "setup 1000");
            Write("NOAH/4.4.2100/setup.exe", "setup 2100");
            Write("NOAH/4.4.2200/setup.exe", "setup 2200");
            Write("NOAH/4.4.2200/notes.txt", "notes 2200");
            Write("M100/1.2.0/aud.msi", "audiogram 1.2.0");
            if (Directory.Exists(DownloadDir))
                Directory.Delete(DownloadDir, true);
        }

        private void Write(string name, string text)
        {
            string path = Path.Combine(Root, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        public void Start()
        {
            // The host is created here and not in the constructor, so tests that construct without
            // calling Start see no service.
            host = new UpdateServiceHost(Root, ServiceUrl);
            host.Open();
        }

        public void Dispose()
        {
            // Null when Start was never called.
            if (host != null)
                host.Dispose();
            Directory.Delete(Root, true);
        }
    }

    /// <summary>
    /// Records what the server reports, as a remoting client's callback would.
    /// </summary>
    public class RecordingCallback : MarshalByRefObject, ICallback
    {
        /// <summary>
        /// Filled from remoting threads, so writes take a lock on the list.
        /// </summary>
        public readonly List<string> Events = new List<string>();
        private readonly ManualResetEvent ended = new ManualResetEvent(false);

        public void HandleToClient(string eventType, string text)
        {
            lock (Events)
                Events.Add(eventType + " " + text);
            // Both the success event and the error event end the wait.
            if (eventType == "DownLoadFinsihedOk" || eventType == "ErrorInDownload")
                ended.Set();
        }

        public bool WaitForEnd()
        {
            // Returns false if neither end event arrives within 30 seconds.
            return ended.WaitOne(TimeSpan.FromSeconds(30));
        }

        /// <summary>
        /// A null lease gives this callback object an unlimited lifetime, so remoting does not
        /// disconnect it during a long download.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
