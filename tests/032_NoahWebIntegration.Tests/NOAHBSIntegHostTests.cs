using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using NOAHBSIntegServerDBCore;
using Xunit;

namespace NoahWebIntegration.Tests
{
    public class NOAHBSIntegHostTests
    {
        public NOAHBSIntegHostTests()
        {
            // xUnit creates a new instance for each test, so Setup.Ensure runs before every test.
            Setup.Ensure();
        }

        private static T Client<T>(int port, string path)
        {
            // Each call builds a new ChannelFactory and channel for contract T at the given port
            // and service path.
            return new ChannelFactory<T>(new BasicHttpBinding(), "http://127.0.0.1:" + port + "/" + path).CreateChannel();
        }

        private static INoahBusinessIntegrationWebInterface Web(int port)
        {
            return Client<INoahBusinessIntegrationWebInterface>(port, "NoahWebIntegration");
        }

        private static INoahBusinessPatientRecordTransferInteface Records()
        {
            // The record-transfer client always uses Setup.RecordPort, whereas Web takes its port
            // from the caller.
            return Client<INoahBusinessPatientRecordTransferInteface>(Setup.RecordPort, "NoahPatientRecordTransfer");
        }

        /// <summary>
        /// Starts the host as the service manager (and mono-service) does, runs test, stops it.
        /// </summary>
        private static void AsService(Action test)
        {
            NOAHBSIntegHost host = new NOAHBSIntegHost();
            // OnStart is non-public, so reflection calls it with an empty argument array, the way
            // a service start without arguments would.
            typeof(NOAHBSIntegHost).GetMethod("OnStart", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(host, new object[] { new string[0] });
            try
            {
                test();
            }
            finally
            {
                // Close runs even when test throws, which frees the ports for the next test.
                host.Close();
            }
        }

        /// <summary>
        /// Console.ReadLine of Main's console mode waits until Return is pressed.
        /// </summary>
        private class ReturnKey : TextReader
        {
            /// <summary>
            /// The event starts unset, so ReadLine blocks until Pressed.Set and then returns an
            /// empty line, as if Return had been pressed.
            /// </summary>
            internal readonly ManualResetEventSlim Pressed = new ManualResetEventSlim();

            public override string ReadLine()
            {
                Pressed.Wait();
                return "";
            }
        }

        [Fact]
        public void ConsoleModeServesTheWebServicesUntilReturn()
        {
            ReturnKey key = new ReturnKey();
            TextReader stdin = Console.In;
            // Main's console mode reads from Console.In, so it now blocks on key. The original
            // reader is restored in the finally block.
            Console.SetIn(key);
            // Main blocks until Return, so it runs on its own thread while this thread acts as the
            // client.
            Thread main = new Thread(() => typeof(NOAHBSIntegHost).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "console" } }));
            main.Start();
            try
            {
                string wsdl = null;
                // Polls the WSDL up to 100 times, 100 ms apart (about 10 s). If it never answers,
                // wsdl stays null and the assertions below fail.
                for (int i = 0; wsdl == null && i < 100; i++)
                {
                    try { wsdl = new WebClient().DownloadString("http://127.0.0.1:" + Setup.WebPort + "/NoahWebIntegration?wsdl"); }
                    catch (WebException) { Thread.Sleep(100); }
                }
                foreach (string operation in new[] { "ImportPatientData", "BesQuery", "HaltTransmitter", "CancelJob", "ResendJob", "StatusJob" })
                    Assert.Contains("name=\"" + operation + "\"", wsdl);

                INoahBusinessIntegrationWebInterface web = Web(Setup.WebPort);
                Assert.True(web.ImportPatientData("Clinic", "bes", "P1", Setup.Patients("lastname")) > 0);
                // Two name columns get -1, where one column got a positive ID.
                Assert.Equal(-1, web.ImportPatientData("Clinic", "bes", "P2", Setup.Patients("lastname", "firstname")));
                // Nothing of the program answers queries or the transmitter: the host's defaults.
                Assert.Null(web.BesQuery("bes", "q"));
                // No value is checked here; the call only has to complete without a fault.
                web.HaltTransmitter(true);
                // The record transfer host is open; no part of the program takes records.
                Assert.Equal(-1, Records().PutPatientRecord("Clinic", "bes", "P1", new byte[3]));
            }
            finally
            {
                // Releasing ReadLine lets Main return. Join waits for that before stdin is put
                // back.
                key.Pressed.Set();
                main.Join();
                Console.SetIn(stdin);
            }
            // Main has returned by now, so the record host should be closed and any call should
            // fail with a CommunicationException.
            Assert.ThrowsAny<CommunicationException>(() => Records().GetPatientRecord("Clinic", "bes", "P1"));
        }

        [Fact]
        public void TheServiceReadsItsSettingsAndAnswersJobsFromTheInbox()
        {
            AsService(() =>
            {
                INoahBusinessIntegrationWebInterface web = Web(Setup.WebPort);
                // Job IDs come back as ints; they are kept as strings because the job operations
                // take strings.
                string first = web.ImportPatientData("Clinic", "bes", "P3", Setup.Patients("lastname")).ToString();
                string second = web.ImportPatientData("Clinic", "bes", "P4", Setup.Patients("lastname")).ToString();
                Assert.Equal(new[] { "Open" }, web.StatusJob(first).Select(s => s.Status));
                // An empty job ID asks for all jobs, so the second import must be among them.
                Assert.Contains(second, web.StatusJob("").Select(s => s.JobId));

                // Cancelling works once. Afterwards the job has no status entries, resend brings
                // back one, and an unknown number or a non-numeric ID gets false.
                Assert.True(web.CancelJob(first));
                Assert.False(web.CancelJob(first));
                Assert.Empty(web.StatusJob(first));
                Assert.True(web.ResendJob(first));
                Assert.Single(web.StatusJob(first));
                Assert.False(web.ResendJob("999999"));
                Assert.False(web.CancelJob("J1"));
            });
        }

        [Fact]
        public void WithoutAnEndpointListNeitherHostOpensWhenTheProgramsConfigurationNamesNone()
        {
            // Writes a copy of the settings without ServiceEndpoints to NoEndpoints.config beside
            // the original file. The original file itself is never changed.
            string settingsFile = ConfigurationSettings.SettingsFile;
            ConfigurationSettings.SettingsFile = Path.Combine(Path.GetDirectoryName(settingsFile), "NoEndpoints.config");
            XDocument settings = XDocument.Load(settingsFile);
            settings.Root.Element("ServiceEndpoints").Remove();
            settings.Save(ConfigurationSettings.SettingsFile);
            try
            {
                // The test runner's configuration names no endpoint: the host fails to open, and
                // the record transfer host, opened after it, stays closed as well.
                AsService(() =>
                {
                    // Nothing listens on the web port, so the download throws a WebException.
                    Assert.Throws<WebException>(() => new WebClient().DownloadString("http://127.0.0.1:" + Setup.WebPort + "/NoahWebIntegration?wsdl"));
                    Assert.ThrowsAny<CommunicationException>(() => Records().PutPatientRecord("Clinic", "bes", "P5", new byte[1]));
                });
            }
            finally
            {
                // The original path is restored and UpdateWebConfigSettings is called, so later
                // tests don't run with the stripped copy.
                ConfigurationSettings.SettingsFile = settingsFile;
                WebIntegrationSettings.UpdateWebConfigSettings();
            }
        }

        [Fact]
        public void InboxEntriesWaitForResolvingUntilTheirTriggerFlagIsSet()
        {
            // The host is constructed but never started; the inbox methods are called on it
            // directly.
            NOAHBSIntegHost host = new NOAHBSIntegHost();
            int id = host.InsertIntoInbox(Encoding.UTF8.GetBytes("<patient/>"));

            Assert.True(host.IsResolveNeeded());
            List<string> data;
            List<int> ids;
            List<string> importTypes;
            host.GetPatientsToResolve(out data, out ids, out importTypes);
            // Entries from earlier tests may still be in the inbox, so the new entry is looked up
            // by its ID rather than by position.
            int index = ids.IndexOf(id);
            Assert.Equal("<patient/>", data[index]);
            Assert.Equal("IT", importTypes[index]);

            // Setting the flag on every open entry is what makes IsResolveNeeded false and leaves
            // nothing to resolve.
            foreach (int open in ids)
                host.UpdateTriggerFlag(open, true);
            Assert.False(host.IsResolveNeeded());
            host.GetPatientsToResolve(out data, out ids, out importTypes);
            Assert.Empty(ids);
        }
    }
}
