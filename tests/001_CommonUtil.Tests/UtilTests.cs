/*
 * Checks two Util helpers: CleanLogDir, which must leave only the entry matching the prefix it is
 * given, and the NoahVersion type, which must come back intact through XmlSerializer.
 */
using System.IO;
using System.Xml.Serialization;
using PRIVEVEX.Noah.CommonUtil;
using Xunit;

namespace CommonUtil.Tests
{
    public class UtilTests
    {
        [Fact]
        public void CleanLogDirKeepsOnlyTheOmittedFiles()
        {
            // The test works in the real log folder, so the finally block deletes the whole folder
            // whether or not the asserts pass.
            string logDir = Util.GetNoahDataPathLogs();
            Directory.CreateDirectory(Path.Combine(logDir, "NoahServer"));
            File.WriteAllText(Path.Combine(logDir, "NoahServer", "server.log"), "x");
            File.WriteAllText(Path.Combine(logDir, "old.log"), "x");
            File.WriteAllText(Path.Combine(logDir, "wspp-1.log"), "x");
            try
            {
                Assert.True(Util.CleanLogDir("wspp-"));

                // GetFileSystemEntries lists folders as well as files, so a NoahServer subfolder
                // left behind would also fail this comparison.
                Assert.Equal(new[] { Path.Combine(logDir, "wspp-1.log") }, Directory.GetFileSystemEntries(logDir));
            }
            finally
            {
                Directory.Delete(logDir, true);
            }
        }

        [Fact]
        public void NoahVersionIsWrittenToXmlAndReadBack()
        {
            var serializer = new XmlSerializer(typeof(Util.NoahVersion));
            var xml = new StringWriter();
            serializer.Serialize(xml, new Util.NoahVersion(4, 14, 2, 7, "p1"));

            var version = (Util.NoahVersion)serializer.Deserialize(new StringReader(xml.ToString()));
            Assert.Equal("4.14.2.7", version.ToString());
            Assert.Equal("p1", version.PatchVersion);
        }
    }
}
