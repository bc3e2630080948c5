using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Text;
using NOAHBSIntegServerDBCore;
using Xunit;

namespace NoahWebIntegration.Tests
{
    public class NOAHBSIntegHostTests
    {
        public NOAHBSIntegHostTests()
        {
            Setup.Ensure();
        }

        private static T Client<T>(string url)
        {
            return new ChannelFactory<T>(new BasicHttpBinding(), url).CreateChannel();
        }

        [Fact]
        public void OpenServesBothWebServicesOnLoopbackUntilClosed()
        {
            WebIntegrationSettings.UpdateWebConfigSettings();
            ConfigurationSettings settings = WebIntegrationSettings.WebConfigSettings;
            NOAHBSIntegHost host = new NOAHBSIntegHost();
            PatientDataReceivedArg imported = null;
            host.PatientDataImported += (o, e) => imported = e;
            host.doBesQuery += (user, data) => user + ":" + data;
            host.doStatusJob += id => new[] { new JobStatus { JobId = id, Status = "sent" } };
            host.aPatientRecordReceived += (o, e) => e.patientData.Length;
            host.aPatientRecordTranfered += (o, e) => Encoding.UTF8.GetBytes(e.BusinessSystemPatientId + "@" + e.NoahLocation);

            host.Open(settings, settings.PatientRecordTransfer);
            INoahBusinessIntegrationWebInterface web = Client<INoahBusinessIntegrationWebInterface>("http://127.0.0.1:" + Setup.WebPort + "/NoahWebIntegration");
            INoahBusinessPatientRecordTransferInteface records = Client<INoahBusinessPatientRecordTransferInteface>("http://127.0.0.1:" + Setup.RecordPort + "/NoahPatientRecordTransfer");
            try
            {
                int inboxId = web.ImportPatientData("Clinic", "bes", "P1", Setup.Patients("lastname"));
                Assert.True(inboxId > 0);
                Assert.Equal(inboxId, imported.InboxId);
                Assert.Equal("P1", imported.BesPid);
                Assert.Equal(WebInputEnum.PatientImport, imported.WebInputEnum);
                Assert.Equal(-1, web.ImportPatientData("Clinic", "bes", "P2", Setup.Patients("lastname", "firstname")));

                Assert.Equal("bes:q", web.BesQuery("bes", "q"));
                Assert.Equal("sent", web.StatusJob("J1")[0].Status);
                Assert.False(web.CancelJob("J1"));

                Assert.Equal(3, records.PutPatientRecord("Clinic", "bes", "P1", new byte[3]));
                Assert.Equal("P1@Clinic", Encoding.UTF8.GetString(records.GetPatientRecord("Clinic", "bes", "P1")));
            }
            finally
            {
                host.Close();
            }
            Assert.ThrowsAny<CommunicationException>(() => records.GetPatientRecord("Clinic", "bes", "P1"));
        }

        [Fact]
        public void InboxEntriesWaitForResolvingUntilTheirTriggerFlagIsSet()
        {
            NOAHBSIntegHost host = new NOAHBSIntegHost();
            int id = host.InsertIntoInbox(Encoding.UTF8.GetBytes("<patient/>"));

            Assert.True(host.IsResolveNeeded());
            List<string> data;
            List<int> ids;
            List<string> importTypes;
            host.GetPatientsToResolve(out data, out ids, out importTypes);
            int index = ids.IndexOf(id);
            Assert.Equal("<patient/>", data[index]);
            Assert.Equal("IT", importTypes[index]);

            foreach (int open in ids)
                host.UpdateTriggerFlag(open, true);
            Assert.False(host.IsResolveNeeded());
            host.GetPatientsToResolve(out data, out ids, out importTypes);
            Assert.Empty(ids);
        }
    }
}
