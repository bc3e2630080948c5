using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using NoahServerCore;
using Privevex.Noah.NoahServerRESTModel.Responses;

namespace Privevex.Noah.NoahServerRESTApi.Infrastructure
{
    /// <summary>
    /// Validates action data in XML against the server's schema files: the schema of a data type
    /// in a format standard is the file "&lt;dataTypeCode&gt;_&lt;dataFmtStd&gt;.xsd" in the schema folder
    /// (update-schema-validation-files puts them there; the settings' XSDSchemaFilesVersion counts
    /// the updates).
    /// </summary>
    public class XmlFormatValidator
    {
        /// <summary>
        /// The data type code of audiograms (the code 013's audiogram converters install on).
        /// </summary>
        public const short AudiogramDataTypeCode = 1;

        /// <summary>
        /// Valid when the document is valid against the schema of the data type in the format.
        /// </summary>
        public ValidateXMLFormatResponse Validate(short dataTypeCode, short dataFmtStd, string data)
        {
            string schemaFile = Path.Combine(NoahServerSideManager.SchemaFolder, dataTypeCode + "_" + dataFmtStd + ".xsd");
            if (!File.Exists(schemaFile))
                return new ValidateXMLFormatResponse { IsValid = false, Errors = new[] { "No schema file for data type " + dataTypeCode + " in format " + dataFmtStd + "." } };
            return Validate(schemaFile, data);
        }

        /// <summary>
        /// Valid when the document is valid against the schema of one of the audiogram formats;
        /// else the errors against the newest format.
        /// </summary>
        public ValidateXMLFormatResponse ValidateAudiogram(string data)
        {
            string[] schemaFiles = Directory.Exists(NoahServerSideManager.SchemaFolder)
                ? Directory.GetFiles(NoahServerSideManager.SchemaFolder, AudiogramDataTypeCode + "_*.xsd").OrderByDescending(f => FormatOf(f)).ToArray()
                : new string[0];
            if (schemaFiles.Length == 0)
                return new ValidateXMLFormatResponse { IsValid = false, Errors = new[] { "No schema file for audiograms." } };
            ValidateXMLFormatResponse newest = null;
            foreach (string schemaFile in schemaFiles)
            {
                ValidateXMLFormatResponse response = Validate(schemaFile, data);
                if (response.IsValid)
                    return response;
                newest = newest ?? response;
            }
            return newest;
        }

        /// <summary>
        /// The format standard a schema file is named with.
        /// </summary>
        private static short FormatOf(string schemaFile)
        {
            string name = Path.GetFileNameWithoutExtension(schemaFile);
            short dataFmtStd;
            short.TryParse(name.Substring(name.IndexOf('_') + 1), out dataFmtStd);
            return dataFmtStd;
        }

        /// <summary>
        /// Reads the whole document with the schema; every error and warning (an element the
        /// schema does not declare is one) makes it invalid.
        /// </summary>
        private static ValidateXMLFormatResponse Validate(string schemaFile, string data)
        {
            var errors = new List<string>();
            var settings = new XmlReaderSettings { ValidationType = ValidationType.Schema };
            settings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
            settings.ValidationEventHandler += (sender, e) => errors.Add(e.Message);
            settings.Schemas.Add(null, schemaFile);
            try
            {
                using (XmlReader reader = XmlReader.Create(new StringReader(data ?? ""), settings))
                {
                    while (reader.Read())
                    {
                    }
                }
            }
            catch (XmlException ex)
            {
                errors.Add(ex.Message);
            }
            return new ValidateXMLFormatResponse { IsValid = errors.Count == 0, Errors = errors.ToArray() };
        }
    }
}
