/*
 * Validates incoming XML text for the web integration interface and, when it passes, hands it back
 * through a ref parameter. ValidateImportData can first rewrite the header, namespace, encoding
 * and doctype strings for the configured namespace version, if the export settings enable this. It
 * then validates patient by patient against configured schema files when the DTD version setting
 * names an xsd. Otherwise it validates the whole document against schema files filtered by
 * conformance level. handlingValidation is wired to the validating readers and clears the
 * isValidationSuccessful flag on the shared Instance, which ValidateImportData sets at entry and
 * checks while or after reading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.IO;
using Noah.models;
using NOAHBSIntegServerDBCore;
using NoahSystem;

namespace NoahWebIntegration
{
    internal class WebEngine
    {
        #region Private
        /// <summary>
        /// Set to true at the start of each ValidateImportData call and cleared by
        /// handlingValidation; ValidateImportData reads it to decide whether validation failed.
        /// </summary>
        private Boolean isValidationSuccessful = false; 
        private string _BsUser;
        /// <summary>
        /// Backing field for Instance, filled on the first access.
        /// </summary>
        private static WebEngine instance = null;
        #endregion


        /// <summary>
        /// Returns the one shared WebEngine, creating it on the first get, so every caller shares
        /// the same validation flag.
        /// </summary>
        public static WebEngine Instance
        {
            //Helper to allow buildin of singletons only
            get
            {
                if (WebEngine.instance == null)
                    WebEngine.instance = new WebEngine();
                return WebEngine.instance;
            }
        }


        /// <summary>
        /// Event handler which is called in case there are issues with validating the Data;
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void handlingValidation(object sender, ValidationEventArgs e)
        {
            // Warnings also mark the validation as failed; severity only selects the log level
            // below.
            this.isValidationSuccessful = false;

            // write to log file.
            // Log warning or error, depending on severity
            if (e.Severity == XmlSeverityType.Warning)
                LogUtility.logWARN("Validation of received data in Web Integration Interface failed: " + e.Message);
            else
                LogUtility.logERROR("Validation of received data in Web Integration Interface failed: " + e.Message);
        }

        /// <summary>
        /// Returns true and sets result to the possibly rewritten data on success, and false
        /// otherwise. result stays null on most failures; only an exception in the DTD branch's try
        /// puts an error message into it. Load calls outside the try blocks let parse errors
        /// propagate to the caller instead.
        /// </summary>
        public bool ValidateImportData(String data, ref String result)
        {
            // Reset before any reader runs, so a failure from an earlier call does not carry over
            // into this one.
            this.isValidationSuccessful = true;
            result = null;
            // One delegate is attached to the settings of both branches, so either kind of
            // validation reports through handlingValidation.
            ValidationEventHandler handlerOfXsdValidationEvents = new ValidationEventHandler(handlingValidation);
            // In the xsd branch these settings keep their defaults and only wrap the node reader;
            // the DTD branch configures them for validation.
            XmlReaderSettings readersettings = new XmlReaderSettings();

            String methodInParams = "initiateValidation: ";
            LogUtility.logVERBOSE(methodInParams + "Entry to validate data");

            StringBuilder sbDataReceived = new StringBuilder();
            sbDataReceived.AppendLine(data);
            /// <?xml version="1.0" encoding="utf-8" standalone="yes"?>
            /// Special requirements in Error files (256)
            try
            {
                if (Noah.web.Config.Instance.ExportSettings.WriteInvalidDatabases)
                {
                    String req1 = "\"utf-8\"";
                    String req2 = "\"ISO-8859-1\" standalone=\"yes\"";
                    // With WSIXmlVersion "1.0", the text "utf-8" in quotes becomes "1.0"
                    // encoding="utf-8" standalone="yes", the version value, encoding and
                    // standalone attributes written out in one string.
                    String replace = "\"" + Noah.web.Config.Instance.ExportSettings.WSIXmlVersion + "\"" + " encoding=\"utf-8\" standalone=\"yes\"";
                    LogUtility.logINFO(methodInParams + "DataReceived into Error File - Replace Header before <" + req1 + ">");
                    sbDataReceived = sbDataReceived.Replace(req1, replace);
                    LogUtility.logINFO(methodInParams + "DataReceived into Error File - Replace Header before <" + req2 + ">");
                    sbDataReceived = sbDataReceived.Replace(req2, replace);
                }
            }
            catch (Exception e)
            {
                // Any failure while rewriting the header is only logged; processing continues with
                // the next step.
                LogUtility.logINFO(methodInParams + "DataReceived into Error File - Formatierung fehlgeschlagen");
            }
            /// <noahnamespace id="http://schemas.noah.ch/ExportV3.dtd" prefix="noah"></noahnamespace>
            /// <noahnamespace id="http://schemas.noah.ch/ExportV3.dtd" prefix="noah"></noahnamespace>
            /// <noahnamespace id="http://schemas.noah.ch/Private_LABOR_V3.dtd" prefix="noah"></noahnamespace>
            /// "http://schemas.noah.ch/Private_v3.dtd"
            /// "http://schemas.noah.ch/Private_v3.xsd"

            try
            {
                if (Noah.web.Config.Instance.ExportSettings.WriteInvalidDatabases)
                {
                    String req = "";
                    String search = "";
                    String replace = "";
                    int OldNoah3Version = 0;

                    // Each case picks the doctype file prefix (req) and the namespace search and
                    // replace pair for that version. A value matching no case leaves search empty,
                    // and Replace with an empty search string throws, which the catch below logs,
                    // skipping the remaining rewrites.
                    switch (Noah.web.Config.Instance.ExportSettings.NoahDxNamespaceVersion)
                    {
                        case Constants.NOAH_NAMESPACE_XML_V3:	// Noah 3.x
                            req = "ExportV3.";
                            search = "xmlns:noah=\"" + Constants.NOAH3_NAMESPACE_NOTES + "\"";
                            replace = "xmlns:noah=\"" + Constants.NOAH4_NAMESPACE_NOTES + "\"";
                            // A nonzero value marks the 3.x path so the doctype is redirected to
                            // the update301 file further down.
                            OldNoah3Version = 301;
                            NoahXml301Converter noahXml301Converter = new NoahXml301Converter();
                            // The conversion runs before the string replacements, so every later
                            // search works on the converted text.
                            data = noahXml301Converter.ConvertFromNoah3_version301(data);
                            break;

                        case Constants.NOAH_NAMESPACE_XML_V40: // Noah 4.0
                            req = "NoahNotes.";
                            search = "xmlns:noah=\"" + Constants.NOAH3_NAMESPACE_NOTES + "\"";
                            replace = "xmlns:noah=\"" + Constants.NOAH4_NAMESPACE_NOTES + "\"";
                            break;

                        case Constants.NOAH_NAMESPACE_XML_V40_LAB: // Noah 4.0
                            req = "NoahLab.";
                            search = "xmlns:noah=\"" + Constants.NOAH3_NAMESPACE_LAB + "\"";
                            replace = "xmlns:noah=\"" + Constants.NOAH4_NAMESPACE_LAB + "\"";
                            break;
                    }
                    String search_nicht = "XXXXX";
                    // Contains is case-sensitive, so only the exact namespace declaration text is
                    // swapped.
                    if (data.Contains(search))
                    {
                        LogUtility.logINFO(methodInParams + "Data contains - Replace Namespace <" + search + ">" + " to " + replace);
                        data = data.Replace(search, replace);
                    }
                    search = "utf-8";
                    // Only when the configured encoding lowercases to utf-8 are occurrences
                    // swapped for the configured spelling. For example, with WSIEncoding "UTF-8"
                    // every "utf-8" in the data, not only in the header, becomes "UTF-8".
                    if (Noah.web.Config.Instance.ExportSettings.WSIEncoding.ToLower() == search)
                    {
                        if (data.Contains(search))
                        {
                            LogUtility.logINFO(methodInParams + "Data contains - Replace Encoding <" + search + "> to <" + Noah.web.Config.Instance.ExportSettings.WSIEncoding + ">");
                            data = data.Replace(search, Noah.web.Config.Instance.ExportSettings.WSIEncoding);
                        }
                    }
                    search = "<!DOCTYPE noah:patients SYSTEM \"" + Noah.web.Config.Instance.ExportSettings.NoahDxDTDVersion + req + "dtd\">";
                    search_nicht = "XXXXX";
                    if (data.Contains(search_nicht))
                    {
                        LogUtility.logINFO(methodInParams + "Data contains - Replace DTD Version <" + search + ">" + " to nothing");
                        data = data.Replace(search, "");
                    }

                    if (OldNoah3Version > 0)
                    {
                        // With req "ExportV3.", a doctype whose SYSTEM id ends in ExportV3.dtd is
                        // rewritten to end in ExportV3.update301.dtd, keeping the configured DTD
                        // version prefix in front.
                        String search_old_doctype = "<!DOCTYPE noah:patients SYSTEM \"" + Noah.web.Config.Instance.ExportSettings.NoahDxDTDVersion + req + "dtd\">";
                        String replace_new_doctype = "<!DOCTYPE noah:patients SYSTEM \"" + Noah.web.Config.Instance.ExportSettings.NoahDxDTDVersion + req + "update301.dtd\">";
                        if (data.Contains(search_old_doctype))
                        {
                            LogUtility.logINFO(methodInParams + "Data contains - Replace DTD Version <" + search_old_doctype + ">" + " to <" + replace_new_doctype + ">");
                            data = data.Replace(search_old_doctype, replace_new_doctype);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Failure here is only logged; validation proceeds on the data as far as it was
                // rewritten.
                LogUtility.logINFO(methodInParams + "Namespace and/or Encoding and/or DTD Version konnte nicht ersetzt werden");
            }

            // validate data received with NoahXML_Import_DTD.dtd
            if (Noah.web.Config.Instance.ExportSettings.NoahDxDTDVersion.ToLower().Contains("xsd"))
            {
                #region Validation with XSD
                // The full received text goes into the log before validation.
                LogUtility.logINFO(methodInParams + "DataReceived BEFORE Validation <"
                        + data + ">");

                StringReader sr = null;
                XmlDocument xmlDocumentReceived = new XmlDocument();
                sr = new StringReader(data);
                // Load sits outside any try here, so malformed XML throws to the caller rather
                // than returning false.
                xmlDocumentReceived.Load(sr);


                // make sure XmlSchema Dir is configured
                if (Noah.web.Config.Instance.ExportSettings.XMLSchemaDirectory == null)
                {
                    LogUtility.logERROR("initiateValidation: XML Schema Directory not configured. Can't do Validation. Exiting");
                    // can't do validation if XMLSchemaDirectory is not configured -> return
                    return false;
                }

                // The loaded document is wrapped in a node reader and then a plain XmlReader, so
                // the loop below can walk forward from patient element to patient element.
                XmlNodeReader reader = new XmlNodeReader(xmlDocumentReceived);
                XmlReader externalReader = XmlReader.Create(reader, readersettings);
                // Positions the reader on the root element before the first patient search.
                externalReader.MoveToContent();
                try
                {
                    // ReadOuterXml leaves the reader on the next patient already; from the root
                    // (first pass) or another element the next patient is read to.
                    while (externalReader.Name == "noah:patient" || externalReader.ReadToFollowing("noah:patient"))
                    // Do not descend into child elements (saves time).
                    {
                        // read a Paitent at each loop
                        LogUtility.logVERBOSE(methodInParams + "  Validating one patent at a time: " + externalReader.Value);

                        // A fresh schema set is built from the configuration for every patient
                        // element.
                        XmlSchemaSet set1 = new XmlSchemaSet();

                        foreach (System.Collections.Generic.KeyValuePair<int, string> de in Noah.web.Config.Instance.SchemaArtefactsForWebIntegration)
                        {
                            String korrPathSchemaFile = "";
                            string pathSchemaLocationFile = de.Value;
                            // Values containing "v3" (any case) keep only the file name after the
                            // last backslash. For example, "dir\file_v3.xsd" becomes
                            // XMLSchemaDirectory + "\file_v3.xsd". With no backslash, LastIndexOf
                            // gives -1 and the whole value is kept.
                            if (de.Value.ToLower().Contains("v3"))
                            {
                                int posSchemaLocFiles = de.Value.LastIndexOf("\\");
                                int lengthSchemaLocFiles = de.Value.Length - (posSchemaLocFiles + 1);
                                korrPathSchemaFile = de.Value.Substring(posSchemaLocFiles + 1, lengthSchemaLocFiles);

                                pathSchemaLocationFile = Noah.web.Config.Instance.ExportSettings.XMLSchemaDirectory + "\\" + korrPathSchemaFile;
                                LogUtility.logVERBOSE(methodInParams + "Velocity: " + pathSchemaLocationFile);
                            }
                            else
                            {
                                // Other entries are treated as paths relative to the schema
                                // directory.
                                pathSchemaLocationFile = Noah.web.Config.Instance.ExportSettings.XMLSchemaDirectory + "\\" + pathSchemaLocationFile;
                            }
                            LogUtility.logVERBOSE(methodInParams + "CHECK: " + pathSchemaLocationFile);
                            // Missing schema files are skipped, with only the CHECK log line
                            // showing which path was tried.
                            if (File.Exists(pathSchemaLocationFile))
                            {
                                LogUtility.logVERBOSE(methodInParams + pathSchemaLocationFile + " EXISTS");
                                // A null target namespace lets the set take the namespace declared
                                // inside the schema file.
                                set1.Add(null, pathSchemaLocationFile);
                                LogUtility.logVERBOSE(methodInParams + pathSchemaLocationFile + " ADDED" + de.Value);

                            }
                        }

                        XmlReaderSettings settings1 = new XmlReaderSettings();
                        settings1.ValidationType = ValidationType.Schema;
                        // Inline schemas inside the patient fragment are also used for validation.
                        settings1.ValidationFlags |= XmlSchemaValidationFlags.ProcessInlineSchema;
                        settings1.ValidationEventHandler += handlerOfXsdValidationEvents;


                        settings1.Schemas.Add(set1);
                        // ReadOuterXml returns the current patient's markup and moves the outer
                        // reader past it. The next loop test then sees the following patient or
                        // stops.
                        using (TextReader tr1 = new StringReader(externalReader.ReadOuterXml()))
                        using (XmlReader validatingReader = XmlReader.Create(tr1, settings1))
                        {
                            try
                            {
                                while (validatingReader.Read())
                                {
                                    // The handler runs synchronously inside Read, so the flag is
                                    // checked after each node and the first reported problem ends
                                    // the call with false.
                                    if (!this.isValidationSuccessful)
                                    {
                                        LogUtility.logINFO(methodInParams + "Reader Validation Error");
                                        validatingReader.Close();
                                        externalReader.Close();
                                        reader.Close();
                                        sr.Close();
                                        return false;
                                    }
                                }
                            }

                            catch (Exception e)
                            {
                                LogUtility.logERROR(methodInParams + "Reader Validation Error" + e.ToString());
                                // A reading exception returns false; the finally below closes this
                                // reader, and the outer finally closes the others.
                                return false;
                            }
                            finally
                            {
                                validatingReader.Close();
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any exception in the patient loop logs the whole data and returns false with
                    // result still null.
                    LogUtility.logINFO(methodInParams + "DataReceived VALIDATION ERROR  !!!! <" + data + ">");
                    return false;
                }
                finally
                {
                    // Runs on every exit from the try, including the early returns inside the
                    // loop.
                    externalReader.Close();
                    reader.Close();
                    sr.Close();
                }

                LogUtility.logVERBOSE(methodInParams + "Exit validation successful");
                #endregion
            }
            else
            {
                #region Validation with DTD
                LogUtility.logINFO(methodInParams + "DataReceived BEFORE Validation <"
                    + data + ">");
                XmlDocument xmlDocumentReceived = new XmlDocument();
                xmlDocumentReceived.Load(new StringReader(data));

                // These DTD settings are replaced at the schema step below, where DTD processing
                // is ignored; the handler stays attached.
                readersettings.ValidationType = ValidationType.DTD;
                readersettings.DtdProcessing = DtdProcessing.Parse;
                readersettings.ValidationEventHandler += handlerOfXsdValidationEvents;

                // Removes the received doctype so a configured one can be prepended to the
                // document text.
                xmlDocumentReceived.RemoveChild(xmlDocumentReceived.DocumentType);

                // make sure XmlSchema Dir is configured
                if (WebIntegrationSettings.WebExportSettings.XMLSchemaDirectory == null)
                {
                    LogUtility.logERROR("initiateValidation: XML Schema Directory not configured. Can't do Validation. Exiting");
                    // can't do validation if XMLSchemaDirectory is not configured -> return
                    return false;
                }
                try
                {
                    String documentType;
                    // The doctype is built either from the constants or from the configured DTD
                    // version and export namespace, joined by a slash.
                    if (Noah.web.Config.Instance.ExportSettings.NoahDxDTDVersion.ToLower().Contains("xsd"))
                        documentType = "<!DOCTYPE noah:patients SYSTEM \""
                            + Constants.NOAH_NAMESPACE_XML_V3
                            + "/"
                            + Constants.NOAH_NAMESPACE_DTD_V3
                            + "\">";
                    else
                        documentType = "<!DOCTYPE noah:patients SYSTEM \"" + Noah.web.Config.Instance.ExportSettings.NoahDxDTDVersion + "/" + Noah.web.Config.Instance.ExportSettings.XMLExportNamespace + "\">";

                    LogUtility.logINFO(methodInParams + "DataReceived is of DTD Type. To be Validated against <"
                        + documentType + ">");

                    // Setting InnerXml reparses the document with the new doctype placed in front
                    // of the existing markup.
                    xmlDocumentReceived.InnerXml = documentType + xmlDocumentReceived.InnerXml;

                    // A namespace name missing from schemadefs throws here, and the catch below
                    // turns that into a false result with an error message.
                    SortedDictionary<int, string> schemaLocFiles = Utility.schemadefs[Noah.web.Config.Instance.ExportSettings.ExportNamespaceName];

                    XmlSchemaSet set1 = new XmlSchemaSet();
                    int WSIConformanceLevel = Utility.NoahWSIConformanceLevel;
                    // Only entries whose key is at or below the conformance level are used. For
                    // example, with level 2, keys 1 and 2 are loaded in ascending order and key 3
                    // is skipped.
                    foreach (System.Collections.Generic.KeyValuePair<int, string> de in schemaLocFiles.Where(pair => pair.Key <= WSIConformanceLevel))
                    {
                        String pathSchema = WebIntegrationSettings.WebExportSettings.XMLSchemaDirectory + "\\" + de.Value;
                        LogUtility.logVERBOSE(methodInParams + "DataReceived validate against <" + pathSchema + ">");


                        // Schema files that do not exist are passed over without any log line.
                        if (File.Exists(pathSchema))
                        {
                            set1.Add(null, pathSchema);
                            LogUtility.logVERBOSE(methodInParams + pathSchema + " EXISTS and added to Validation parser " + de.Value);
                        }
                    }

                    // Create the XmlNodeReader object. XmlSchemaSet ss was created as well.
                    readersettings.ConformanceLevel = ConformanceLevel.Document;
                    readersettings.ValidationType = ValidationType.Schema;
                    readersettings.DtdProcessing = DtdProcessing.Ignore;
                    readersettings.Schemas.Add(set1);

                    // The serialized text includes the prepended doctype, which the reader skips
                    // because DtdProcessing is Ignore.
                    StringReader sr = new StringReader(xmlDocumentReceived.OuterXml);

                    using (XmlReader validatingReader = XmlReader.Create(sr, readersettings))
                    {
                        // Parse and validate the XML data in the file.
                        while (validatingReader.Read()) { }
                    }
                    // Here the flag is checked only after the whole document has been read, so
                    // every validation problem is logged before false is returned.
                    if (!this.isValidationSuccessful)
                    {
                        LogUtility.logINFO(methodInParams + "Reader Validation Error");
                        return false;
                    }
                }
                catch (Exception e)
                {
                    LogUtility.logERROR("initiateValidation: DTD Type to be validated - Parsing Error:" + e.ToString());
                    // error
                    result = "FATAL ERROR during Validation" + e.ToString();
                    return false;
                }
                #endregion
            }
            // The caller gets back the text after all rewrites, which may differ from what was
            // received.
            result = data; // send back the received xml to the 'actor';
            LogUtility.logVERBOSE(methodInParams + "Exit successful");
            return true;
        }



        /// <summary>
        /// Returns the parent of the configured schema directory with a trailing backslash; for
        /// example, "C:\a\schemas" gives "C:\a\". A null setting, or a path without a backslash,
        /// throws inside the try, so an empty string is returned after logging.
        /// </summary>
        public static String GetSchemaFolderBase()
        {
            String methodName = "GetSchemaFolderBase: ";
            String result="";

            String path = "";
            try
            {
                path = Noah.web.Config.Instance.ExportSettings.XMLSchemaDirectory;
                // get next level up
                int pos = path.LastIndexOf("\\");
                result = path.Substring(0, pos) + "\\";
            }
            catch (Exception e)
            {
                LogUtility.logERROR(methodName + "cannot get Schema Path"+e.ToString());
            }
            return result;
        }
    }
}
