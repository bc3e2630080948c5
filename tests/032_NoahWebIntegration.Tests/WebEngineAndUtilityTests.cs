/*
 * Checks that WebEngine.ValidateImportData validates every patient against Setup's schema, both
 * for plain data and for data with a DOCTYPE. Also checks that Utility.ConvertData rewrites an
 * audiogram's PublicSchemaVersion, and returns null for another set of arguments.
 */
using System.Text;
using System.Xml.Linq;
using Xunit;

namespace NoahWebIntegration.Tests
{
    public class WebEngineAndUtilityTests
    {
        public WebEngineAndUtilityTests()
        {
            // Makes sure the settings file exists before WebEngine or Config reads it.
            Setup.Ensure();
        }

        [Fact]
        public void EveryPatientIsValidatedAgainstTheSchema()
        {
            string result = null;
            // On valid data the call returns true and hands back the same text in result.
            Assert.True(WebEngine.Instance.ValidateImportData(Setup.Patients("lastname", "lastname"), ref result));
            Assert.Equal(Setup.Patients("lastname", "lastname"), result);
            // Only the last of three patients is wrong.
            Assert.False(WebEngine.Instance.ValidateImportData(Setup.Patients("lastname", "lastname", "firstname"), ref result));

            // Data declared with a DTD is validated against the schemas of its namespace.
            var settings = Noah.web.Config.Instance.ExportSettings;
            // These settings are shared by every test, so the finally block puts NoahDxDTDVersion
            // back to "xsd", the value in the settings file.
            settings.NoahDxDTDVersion = "http://schemas.noah.ch";
            settings.XMLExportNamespace = "ExportV3.dtd";
            settings.ExportNamespaceName = Setup.Ns;
            try
            {
                const string doctype = "<!DOCTYPE noah:patients SYSTEM \"http://schemas.noah.ch/ExportV3.dtd\">";
                Assert.True(WebEngine.Instance.ValidateImportData(doctype + Setup.Patients("lastname"), ref result));
                Assert.False(WebEngine.Instance.ValidateImportData(doctype + Setup.Patients("firstname"), ref result));
            }
            finally
            {
                settings.NoahDxDTDVersion = "xsd";
            }
        }

        [Fact]
        public void ConvertDataRunsTheInstalledConverterOfTheDataType()
        {
            XNamespace ns500 = "http://www.rkb.com/NOAH/Data/5.0.0";
            // A bare Audiogram in the 5.0.0 data namespace, carrying only PublicSchemaVersion
            // 5.20.1.
            byte[] audiogram = Encoding.UTF8.GetBytes(new XElement(ns500 + "Audiogram", new XAttribute("PublicSchemaVersion", "5.20.1")).ToString());

            XDocument converted = XDocument.Parse(Encoding.UTF8.GetString(Utility.ConvertData(1, 500, 502, audiogram)));

            Assert.Equal("2.0.1", (string)converted.Root.Attribute("PublicSchemaVersion"));
            // Only notes and laboratory data are converted here.
            Assert.Null(Utility.ConvertData(15, 100, 500, audiogram));
        }
    }
}
