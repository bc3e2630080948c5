using System.Data.SqlServerCe;
using System.IO;
using System.Net;
using System.Net.Sockets;
using NOAHBSIntegServerDBCore;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NoahWebIntegration.Tests
{
    /// <summary>
    /// One settings file for all tests (services on 127.0.0.1, free ports), an inbox database
    /// and a notes schema in a temporary folder.
    /// </summary>
    internal static class Setup
    {
        /// <summary>
        /// Target namespace of the schema and the prefix namespace used by Patients; the tests also
        /// put it into the export settings.
        /// </summary>
        internal const string Ns = "http://schemas.noah.ch/ExportV3.dtd";
        /// <summary>
        /// Static field initializers run before the static constructor body, so both ports are
        /// known when the settings file is written.
        /// </summary>
        internal static readonly int WebPort = FreePort();
        internal static readonly int RecordPort = FreePort();

        /// <summary>
        /// Patients("lastname") gives one noah:patient that holds
        /// &lt;noah:lastname&gt;Doe&lt;/noah:lastname&gt;, inside noah:patients declared with Ns.
        /// </summary>
        internal static string Patients(params string[] children)
        {
            string xml = "<noah:patients xmlns:noah=\"" + Ns + "\">";
            foreach (string child in children)
                xml += "<noah:patient><noah:" + child + ">Doe</noah:" + child + "></noah:patient>";
            return xml + "</noah:patients>";
        }

        static Setup()
        {
            string folder = Path.Combine(Path.GetTempPath(), "wi-" + Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            // The schema allows one or more patient elements, each with exactly one lastname, so a
            // patient with a firstname child fails validation.
            File.WriteAllText(Path.Combine(folder, "NoahNotes_Level1.xsd"),
                "<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" xmlns:noah=\"" + Ns + "\" targetNamespace=\"" + Ns + "\" elementFormDefault=\"qualified\">" +
                "<xs:element name=\"patients\"><xs:complexType><xs:sequence><xs:element ref=\"noah:patient\" maxOccurs=\"unbounded\"/>" +
                "</xs:sequence></xs:complexType></xs:element>" +
                "<xs:element name=\"patient\"><xs:complexType><xs:sequence><xs:element name=\"lastname\" type=\"xs:string\"/>" +
                "</xs:sequence></xs:complexType></xs:element></xs:schema>");

            string database = Path.Combine(folder, "NoahBSInteg.sdf");
            File.WriteAllBytes(database, new byte[0]);
            using (SqlCeConnection connection = new SqlCeConnection("Data Source=" + database))
            {
                connection.Open();
                new SqlCeCommand("CREATE TABLE INBOX (ID INTEGER PRIMARY KEY, USERID NVARCHAR(100), STATUS INT, RECEIVED DATETIME, " +
                    "TRIGGERFLAG BIT, IMPORTTYPE NVARCHAR(20), DATA IMAGE)", connection).ExecuteNonQuery();
            }

            // {0} is filled with the port, giving each service its own endpoint block.
            string endpoint = "<ServiceEndpoints><ConfigurationSettingsEndPoint><Address>{0}</Address><Binding>BasicHttpBinding</Binding>" +
                "<BindingConfiguration><ConfigurationSettingsBinding><HostNameComparisonMode>Exact</HostNameComparisonMode>" +
                "</ConfigurationSettingsBinding></BindingConfiguration></ConfigurationSettingsEndPoint></ServiceEndpoints>";
            // Set before the file is written, so the settings are read from this path.
            ConfigurationSettings.SettingsFile = Path.Combine(folder, "NoahWebIntegration.config");
            File.WriteAllText(ConfigurationSettings.SettingsFile,
                "<ConfigurationSettings><NoahWebServiceId>127.0.0.1</NoahWebServiceId><NoahWebServicePort>" + WebPort + "</NoahWebServicePort>" +
                string.Format(endpoint, WebPort) +
                "<PatientRecordTransfer><EnablePatientRecordTransfer>true</EnablePatientRecordTransfer>" +
                "<NoahPatientRecordTransferWebServicePort>" + RecordPort + "</NoahPatientRecordTransferWebServicePort>" +
                string.Format(endpoint, RecordPort) + "</PatientRecordTransfer>" +
                "<DatabaseConnectionString>Data Source=" + database + "</DatabaseConnectionString>" +
                "<ExportSettings><NoahDxDTDVersion>xsd</NoahDxDTDVersion><XMLSchemaDirectory>" + folder + "</XMLSchemaDirectory></ExportSettings>" +
                "</ConfigurationSettings>");
        }

        /// <summary>
        /// Empty on purpose: calling any static member runs the static constructor once, before the
        /// call.
        /// </summary>
        internal static void Ensure()
        {
        }

        /// <summary>
        /// Port 0 makes the OS choose a free loopback port; the listener is stopped at once and
        /// only the number is kept.
        /// </summary>
        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
