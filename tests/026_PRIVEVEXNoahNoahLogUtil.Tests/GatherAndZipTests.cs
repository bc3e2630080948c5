using System;
using System.IO;
using System.Linq;
using System.Reflection;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace PRIVEVEX.Noah.NoahLogUtil.Tests
{
    // GatherAndZip itself stops at its registry access rules under Mono (PlatformNotSupported), so
    // the test joins its two zip steps as GatherAndZip does: copy the log folder, zip the copy.
    public class GatherAndZipTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "logutil" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        private static void Step(string name, params object[] args)
        {
            typeof(gatherAndZip).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        }

        [Fact]
        public void ZipHoldsTheLogFiles()
        {
            string logs = Path.Combine(_dir, "logs");
            string gathered = Path.Combine(_dir, "NOAHLOG");
            Directory.CreateDirectory(logs);
            File.WriteAllText(Path.Combine(logs, "Server.log"), "server started");
            File.WriteAllText(Path.Combine(logs, "Client.log"), "client started");
            string zip = Path.Combine(_dir, "NOAHLOG.zip");

            Step("ZipLogFiles", logs, gathered);
            // A file of a subfolder keeps its folder once in its name.
            Directory.CreateDirectory(Path.Combine(gathered, "sub"));
            File.WriteAllText(Path.Combine(gathered, "sub", "Debug.log"), "debug");
            using (ZipOutputStream zipOutputStream = new ZipOutputStream(File.Create(zip)))
                Step("ZipFolder", gathered, gathered, zipOutputStream);

            using (ZipFile zipFile = new ZipFile(zip))
            {
                var entries = zipFile.Cast<ZipEntry>().ToDictionary(e => e.Name,
                    e => new StreamReader(zipFile.GetInputStream(e)).ReadToEnd());
                Assert.Equal(3, entries.Count);
                Assert.Equal("debug", entries["sub/Debug.log"]);
                Assert.Equal("server started", entries["Server.log"]);
                Assert.Equal("client started", entries["Client.log"]);
            }
        }
    }
}
