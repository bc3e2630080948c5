using System.IO;
using PRIVEVEX.Noah.CommonUtil;
using Xunit;

namespace CommonUtil.Tests
{
    public class UtilTests
    {
        [Fact]
        public void CleanLogDirKeepsOnlyTheOmittedFiles()
        {
            string logDir = Util.GetNoahDataPathLogs();
            Directory.CreateDirectory(Path.Combine(logDir, "NoahServer"));
            File.WriteAllText(Path.Combine(logDir, "NoahServer", "server.log"), "x");
            File.WriteAllText(Path.Combine(logDir, "old.log"), "x");
            File.WriteAllText(Path.Combine(logDir, "wspp-1.log"), "x");
            try
            {
                Assert.True(Util.CleanLogDir("wspp-"));

                Assert.Equal(new[] { Path.Combine(logDir, "wspp-1.log") }, Directory.GetFileSystemEntries(logDir));
            }
            finally
            {
                Directory.Delete(logDir, true);
            }
        }
    }
}
