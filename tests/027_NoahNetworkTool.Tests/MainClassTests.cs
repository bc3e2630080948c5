/*
 * Calls the tool's Main in-process with Console.Out captured, against a TcpListener on a loopback
 * port, and checks the printed text and the exit code. The tests expect 0 on success, 1 when the
 * ping fails, 2 when the server is not reached, 3 for bad options, and 4 when another copy holds
 * the tool's mutex. The registration tests write and remove the tool's utility key under HKLM.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Win32;
using NoahNetworkTool;
using Privevex.Noah.ClientIF;
using Privevex.Noah.ClientIF.NoahCommunications;
using Xunit;

namespace NoahNetworkTool.Tests
{
    // The tool runs as root here: the ping opens a raw ICMP socket. Each test is a run of the
    // program's entry against a server on 127.0.0.1.
    public class MainClassTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port, which Port reads back after Start.
        /// </summary>
        private readonly TcpListener _server = new TcpListener(IPAddress.Loopback, 0);

        public MainClassTests()
        {
            _server.Start();
        }

        public void Dispose()
        {
            _server.Stop();
        }

        private string Port
        {
            get { return ((IPEndPoint)_server.LocalEndpoint).Port.ToString(); }
        }

        /// <summary>
        /// Console.Out is restored in finally so that a throw from Main cannot leave later tests
        /// writing into this writer. Output is set on every path.
        /// </summary>
        private static int Run(out string output, params string[] args)
        {
            TextWriter console = Console.Out;
            StringWriter writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                return MainClass.Main(args);
            }
            finally
            {
                Console.SetOut(console);
                output = writer.ToString();
            }
        }

        [Fact]
        public void FullTest_PingsAndReachesServer()
        {
            string output;
            int rc = Run(out output, "--server", "127.0.0.1", "--port", Port, "--npr3");

            Assert.Equal(0, rc);
            Assert.Contains("(SlowNetwork)", output);
            Assert.Contains("Ping 127.0.0.1:", output);
            Assert.Contains("Noah server 127.0.0.1:" + Port + " reached", output);
        }

        [Fact]
        public void ConnectionTest_SkipsPing()
        {
            string output;
            // -q skips the ping but still prints the result; only --quiet, further down,
            // suppresses all output.
            int rc = Run(out output, "-q", "--server", "127.0.0.1", "--port", Port);

            Assert.Equal(0, rc);
            Assert.DoesNotContain("Ping", output);
            Assert.Contains("reached", output);
        }

        [Fact]
        public void Quiet_PrintsNothing()
        {
            string output;
            Assert.Equal(0, Run(out output, "--quiet", "--server", "127.0.0.1", "--port", Port));
            Assert.Equal("", output);
        }

        [Fact]
        public void Help_PrintsUsage()
        {
            string output;
            Assert.Equal(0, Run(out output, "--help"));
            Assert.Contains("--register --install", output);
        }

        [Theory]
        [InlineData("--install")]
        [InlineData("-i")]
        public void RegisterAndUnregister_WriteAndRemoveTheUtility(string install)
        {
            string key = NoahClientConnect.UtilitiesRegistryKey + "\\NoahNetworkTool";
            string output;

            // Both --install and -i register the tool with --npr1 as its command-line arguments.
            Assert.Equal(0, Run(out output, "--register", install));
            using (RegistryKey utility = Registry.LocalMachine.OpenSubKey(key))
            {
                Assert.Equal("--npr1", utility.GetValue("CmdLineArgs"));
                Assert.EndsWith("NoahNetworkTool.exe", (string)utility.GetValue("Path"));
            }

            Assert.Equal(0, Run(out output, "--register", "--uninstall"));
            Assert.Null(Registry.LocalMachine.OpenSubKey(key));
        }

        [Fact]
        public void ServerNotListening_IsNoahError()
        {
            // The port is read before Stop, so the run targets a port where nothing listens.
            string port = Port;
            _server.Stop();

            string output;
            Assert.Equal(2, Run(out output, "-q", "--server", "127.0.0.1", "--port", port));
            Assert.Contains("not reached", output);
        }

        [Fact]
        public void NoIPv4Address_IsPingError()
        {
            string output;
            // ::1 has no IPv4 address, so the run fails at the ping with 1 and never tries the
            // server.
            Assert.Equal(1, Run(out output, "--server", "::1", "--port", Port));
            Assert.DoesNotContain("Noah server", output);
        }

        [Fact]
        public void BadOptions_AreOptionErrors()
        {
            string output;
            // A --port without a value and an unknown option both give 3.
            Assert.Equal(3, Run(out output, "--port"));
            Assert.Equal(3, Run(out output, "--nosuchoption"));
        }

        [Fact]
        public void SecondCopy_EndsWithoutTesting()
        {
            bool createdNew = false;
            // Holding the tool's session-independent mutex makes Main see a running copy, so it
            // returns 4 without testing or printing.
            using (Mutex mutex = Common.MutexSessionIndepend(false, "NoahNetworkTool", ref createdNew))
            {
                string output;
                Assert.Equal(4, Run(out output, "-q", "--server", "127.0.0.1", "--port", Port));
                Assert.Equal("", output);
            }
        }
    }
}
