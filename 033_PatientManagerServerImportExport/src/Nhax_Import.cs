/*
 * Imports users and patient records from a password-protected archive file into the server,
 * sending each change as a BusinessAPI command. The constructor opens the file, decrypts and
 * deserializes its root section and checks a magic number; the root section holds the offsets of
 * the user and patient-directory blobs. A caller imports the user section first, because it builds
 * the old-to-new user map that every later patient and action lookup reads. The caller then reads
 * the patient directory, runs ImportPatient for each chosen entry and finally raises events with
 * NHAX_ImportFinalize. Per-patient problems go into the caller's PatientErrors list, and fatal
 * ones are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.Security.Cryptography;
using System.IO;
using System.IO.Compression;
using Privevex.Noah.Common;
using System.Diagnostics;
using Privevex.Noah.BusinessAPI;
using log4net;
using NoahDataObjects;
using NoahSystemCS_SharedLib;
using Noah4PatientDirectory = NoahWebIntegration.Noah4PatientDirectory;
using User = Privevex.Noah.BusinessAPI.User;

namespace PatientManagerServer.ImportExport
{
    /// <summary>
    /// Keeps the archive reader open for its whole lifetime, so an instance must be disposed. One
    /// instance serves a whole import run, and its per-patient action maps are reset at the start
    /// of each ImportPatient call.
    /// </summary>
    public class Nhax_Import : IDisposable
    {

        /// <summary>
        /// Despite its name, the key is the action's UniqueId from the archive and the value is the
        /// ID the database gave the created action, or 0 when creation returned nothing. The
        /// per-action path fills it session by session, and UpdateActionRefs uses it to translate
        /// references.
        /// </summary>
        private Dictionary<int, int> m_ActionID2UniqueID;

        /// <summary>
        /// For each archive UniqueId, the distinct UniqueIds that its UniqueIDRef children point
        /// to. Both action dictionaries are recreated at the start of each ImportPatient and
        /// cleared once that patient's references are written.
        /// </summary>
        private Dictionary<int, List<int>> m_ActionRefs;

        /// <summary>
        /// Opened on the archive file in the constructor and used by every ReadBlob call. Dispose
        /// closes it and sets it to null.
        /// </summary>
        private BlobReaderBase reader;
        /// <summary>
        /// When true, the patient number from the archive is discarded and replaced by the database
        /// ID padded to seven digits.
        /// </summary>
        private bool bUseAutoNumbering;

        /// <summary>
        /// Compared with the root section's MagicNumber after deserialization; a file with any
        /// other value is rejected as invalid.
        /// </summary>
        private const long MagicNumber = 48057234596338056L;
        private readonly BusinessAPI _businessserver;
        /// <summary>
        /// Passed to every blob read, so the same password must open the root, user, directory and
        /// patient blobs.
        /// </summary>
        private readonly string _password;
        /// <summary>
        /// Created only in NHAx_ImportUserSection and read by GetUserIDFromOldNewUsers. The user
        /// section must therefore be imported before GetPatientDirectory or ImportPatient run.
        /// </summary>
        private OldNewUsers _oldNewUsers;

        private readonly SortedList<string, int> cachedUsers = new SortedList<string, int>();
        /// <summary>
        /// The first culture getDate tries when parsing date strings, ahead of the current culture
        /// and the invariant culture.
        /// </summary>
        static readonly System.Globalization.CultureInfo MyCultureInfo = new System.Globalization.CultureInfo("en-US");

        /// <summary>
        /// List owned by the caller; import problems are appended to it and nothing is ever
        /// removed.
        /// </summary>
        private List<PatientError> PatientErrors;

        /// <summary>
        /// Deserialized from blob 0. Its UserOffset and PatientDirectoryOffset fields locate the
        /// other sections inside the file.
        /// </summary>
        internal RootxSection rootsection;
        /// <summary>
        /// Sends one command object to the business server, which may replace it through the ref
        /// argument, and returns that replaced object as the command's result. Without a server it
        /// returns null for every command, so callers get null results.
        /// </summary>
        private object DatabaseCommandHandler(object cmd)
        {
            if (_businessserver != null)
            {
                object x = cmd;
                _businessserver.HandleNoahDataWrapper(ref x);
                return x;
            }
            return null;
        }

        /// <summary>
        /// Reads blob 0 with the password, deserializes it into the root section and then checks
        /// its magic number. Any failure while reading or deserializing, including a null blob, is
        /// logged and rethrown as an ArgumentException that carries the invalid-file resource key
        /// and the original exception as its inner exception.
        /// </summary>
        public Nhax_Import(string filename, BusinessAPI _businessserver, bool bUseAutoNumbering, string password, List<PatientError> patientErrors)
        {
            try
            {
                this.PatientErrors = patientErrors;
                this.bUseAutoNumbering = bUseAutoNumbering;
                this._businessserver = _businessserver;
                _password = password;
                reader = new BlobReaderBase(filename);

                // A null byte array is rejected with the invalid-file key. The throw is caught
                // just below and wrapped again.
                byte[] b = this.reader.ReadBlob(0, _password).ToArrayAndDispose();
                if (b == null)
                    throw new ArgumentException("ErrorMessagesRes:tbInvalidImportFile");

                this.rootsection = (RootxSection)Nha_utils.RawDeserialize(b, this.rootsection.GetType());
            }
            catch (Exception exc)
            {
                log4net.l.log.ErrorFormat("Error importing Nhax file {0}", exc);
                throw new ArgumentException("ErrorMessagesRes:tbInvalidImportFile", exc);
            }

            // This check sits outside the try, so a wrong magic number raises its own
            // ArgumentException with no inner exception. The rejected value is logged in
            // hexadecimal.
            if (this.rootsection.MagicNumber != Nhax_Import.MagicNumber)
            {
                log4net.l.log.ErrorFormat("Error importing Nhax file invalid MagicNumber {0}", this.rootsection.MagicNumber.ToString("X"));
                throw new ArgumentException("ErrorMessagesRes:tbInvalidImportFile");
            }
        }

        /// <summary>
        /// Matches each user in the archive's user blob against the existing server users and
        /// creates the ones that are missing. For every archive user it records an OldNewUser that
        /// links the archive initials to a server ID, initials and GUID. The existing users are
        /// fetched once with their imported values, so ImportedUserName and ImportedInitials can
        /// also match users that earlier imports created.
        /// </summary>
        public void NHAx_ImportUserSection()
        {
            var users = DatabaseCommandHandler(new Noah4SystemCommand()
            {
                Command = Noah4SystemCommandEnum.GetUsers,
                Data = new Noah4UserRequest() { GetImportedValues = true },
            }) as Noah4User[];

            // The user blob is an XML document of Users/User elements. Each one has Initials,
            // UserGUID and UserName children and may also have Name, PhoneNumber, Notes and Image.
            byte[] b = ReadBlob(rootsection.UserOffset).ToArrayAndDispose();
            XmlDocument doc = new XmlDocument();

            MemoryStream ms = new MemoryStream(b);

            doc.Load(ms);

            XmlNodeList users_nodes = doc.SelectNodes("Users/User");
            // The server type picks the matching rule. Noah ES compares user names and initials
            // while ignoring case, and other servers compare initials exactly.
            var bsType = BusinessAPI.GetNoahProperties().ServerType;
            if (users_nodes != null)
            {
                // A new map is created on each call, so calling this again discards the mapping
                // the previous call built.
                _oldNewUsers = new OldNewUsers();

                foreach (XmlNode user in users_nodes)
                {
                    String initials, username;

                    initials = getElementData(user, "Initials");
                    // getGuid returns a new random GUID when UserGUID is missing or blank. Such a
                    // user can then only match by name or initials, and a user created for it gets
                    // that random GUID.
                    var userGuid = getGuid(user, "UserGUID");
                    // User names longer than 30 characters are cut to 30 before matching and
                    // creating; for example, a 35-character name keeps its first 30.
                    username = getElementData(user, "UserName", 30);
                    bool foundUser = false;
                    if (users != null) //existing users
                    {
                        foreach (var eu in users)
                        {
                            // On Noah ES a user matches when its user name or imported user name
                            // equals the archive name, and its initials or imported initials equal
                            // the archive initials, all ignoring case. If that test fails, an
                            // equal non-empty GUID is checked next.
                            if (bsType == NoahServerType.NoahES)
                            {
                                if (String.Compare(eu.UserName, username, StringComparison.InvariantCultureIgnoreCase) == 0 ||
                                    String.Compare(eu.ImportedUserName, username, StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    if (String.Compare(eu.Initials, initials, StringComparison.InvariantCultureIgnoreCase) == 0 ||
                                        String.Compare(eu.ImportedInitials, initials, StringComparison.InvariantCultureIgnoreCase) == 0)
                                    {
                                        var u = new OldNewUser();
                                        // The old side of the mapping is the archive's initials,
                                        // so the user is found again under the name the archive
                                        // uses.
                                        u.NewUser(initials, eu.UserGUID, eu.ID, eu.Initials, eu.UserGUID);
                                        _oldNewUsers.Add(u);
                                        foundUser = true;
                                        break;
                                    }
                                }
                                // Tested against the same existing user after the name test fails.
                                // This lets an archive user whose name or initials have changed
                                // still map to the user with the same GUID.
                                if (userGuid != Guid.Empty && eu.UserGUID == userGuid)
                                {
                                    var u = new OldNewUser();
                                    u.NewUser(initials, eu.UserGUID, eu.ID, eu.Initials, eu.UserGUID);
                                    _oldNewUsers.Add(u);
                                    foundUser = true;
                                    break;
                                }
                            }
                            else // Noah 4
                            {
                                // On other servers the initials must match exactly, case included.
                                // Such a match is recorded with IsExistingUser instead of NewUser,
                                // so no archive-side initials or GUID are stored for it.
                                if (eu.Initials == initials)
                                {
                                    var u = new OldNewUser();
                                    u.IsExistingUser(eu.ID, eu.Initials, eu.UserGUID);
                                    _oldNewUsers.Add(u);
                                    foundUser = true;
                                    break;
                                }
                                if (userGuid != Guid.Empty && eu.UserGUID == userGuid)
                                {
                                    var u = new OldNewUser();
                                    u.NewUser(initials, eu.UserGUID, eu.ID, eu.Initials, eu.UserGUID);
                                    _oldNewUsers.Add(u);
                                    foundUser = true;
                                    break;
                                }
                            }
                        }
                    }
                    // No existing user matched, so a new one is created. It is inactive, has an
                    // empty password and rights value 2, and stores the archive initials and user
                    // name as its imported values too, so a later import can match it by those.
                    if (!foundUser)
                    {
                        Noah4User newuser = new Noah4User();
                        newuser.Initials = newuser.ImportedInitials = initials;
                        newuser.Name = getElementData(user, "Name", 30);
                        newuser.UserName = newuser.ImportedUserName = username;
                        newuser.Rights = 2;
                        // With ID 0 the server assigns the ID, and UpdateUser returns the value it
                        // chose.
                        newuser.ID = 0; // Force generation
                        newuser.UserActive = false;
                        newuser.Password = "";
                        newuser.CreateDate = DateTime.Now;
                        if (userGuid != Guid.Empty)
                        {
                            newuser.UserGUID = userGuid;
                        }
                        newuser.Image = GetBlobData(user, "Image");


                        // A MaxLength of 0 turns truncation off. An empty phone number or empty
                        // notes leave the new user's defaults in place.
                        string phoneNumber = getElementData(user, "PhoneNumber", 0);
                        if (!string.IsNullOrEmpty(phoneNumber))
                        {
                            newuser.PhoneNumber = phoneNumber;
                        }
                        string notes = getElementData(user, "Notes", 0);
                        if (!string.IsNullOrEmpty(notes))
                        {
                            newuser.Notes = notes;
                        }

                        // UpdateUser returns the new ID. The user is then read back, so the
                        // mapping uses the ID, initials and GUID the server actually stored rather
                        // than the values that were sent.
                        var id = (int)DatabaseCommandHandler(new Noah4SystemCommand()
                        {
                            Command = Noah4SystemCommandEnum.UpdateUser,
                            Data = newuser,
                        });

                        var updatedUser = DatabaseCommandHandler(new Noah4SystemCommand()
                        {
                            Command = Noah4SystemCommandEnum.GetUserByID,
                            Data = id,
                        }) as Noah4User;

                        OldNewUser u = new OldNewUser();
                        // The archive-side GUID here comes from getGuid, so it is a random GUID
                        // when the archive had none.
                        u.NewUser(initials, userGuid,
                            updatedUser.ID, updatedUser.Initials, updatedUser.UserGUID);
                        _oldNewUsers.Add(u);
                    }
                }
            }
        }

        /// <summary>
        /// called after import of all users and patients to allow triggering any actions post import
        /// </summary>
        /// <param name="SendEventDone"></param>
        /// <param name="importedPatientIDs">3.5.1+ can include a list of patient ids to trigger import eventing on</param>
        public void NHAX_ImportFinalize(bool SendEventDone = true, int[] importedPatientIDs = null)
        {
            // Sends one ImportFinished notification, then one Patient notification for each
            // supplied ID in array order. A null array sends only the first notification.
            DatabaseCommandHandler(new Noah4SystemCommand()
            {
                Command = Noah4SystemCommandEnum.SendImportEvent,
                Data = new Noah4Notification() { NotificationType = Noah4NotificationTypeEnum.ImportFinished}
            });
            if (importedPatientIDs != null)
            {
                foreach (var pid in importedPatientIDs)
                {
                    DatabaseCommandHandler(new Noah4SystemCommand()
                    {
                        Command = Noah4SystemCommandEnum.SendImportEvent,
                        Data = new Noah4Notification() {NotificationType = Noah4NotificationTypeEnum.Patient, PatientID = pid}
                    });
                }
            }
        }

        /// <summary>
        /// Returns the node's Value, which for an attribute node is the attribute text.
        /// </summary>
        private static string getText(XmlNode objNode)
        {
            return objNode.Value;
        }

        /// <summary>
        /// Reads an attribute as text and cuts it to MaxLength characters when MaxLength is not 0;
        /// for example, MaxLength 5 turns "abcdefg" into "abcde". A missing attribute, or a node
        /// with no attributes, gives null, or an empty string when bAllownull is false.
        /// </summary>
        private static string getAttributeData(XmlNode objNode, string AttributeName, bool bAllownull = true, int MaxLength = 0)
        {
            XmlNamedNodeMap attributes = objNode.Attributes;
            if (attributes != default(XmlNamedNodeMap))
            {
                XmlNode Item = attributes.GetNamedItem(AttributeName);
                if (Item != default(XmlNode))
                {
                    string _text = getText(Item);
                    if (MaxLength != 0 && !string.IsNullOrEmpty(_text))
                    {
                        if (_text.Length > MaxLength)
                        {
                            return _text.Substring(0, MaxLength);
                        }
                    }
                    return _text;
                }
            }
            if (bAllownull == false)
            {
                return "";
            }
            return null;
        }

        /// <summary>
        /// Short form that keeps null for a missing attribute and applies truncation.
        /// </summary>
        private static string getAttributeData(XmlNode objNode, string AttributeName, int MaxLength)
        {
            return getAttributeData(objNode, AttributeName, true, MaxLength);
        }

        /// <summary>
        /// Reads the inner text of the first child that matches ElementName and truncates it like
        /// getAttributeData does. A missing element gives an empty string, never null.
        /// </summary>
        private static string getElementData(XmlNode objNode, string ElementName, int MaxLength = 0)
        {
            var node = objNode.SelectSingleNode(ElementName);
            if (node != null)
            {
                var retString = node.InnerText;
                if (MaxLength != 0 && !string.IsNullOrEmpty(retString))
                {
                    if (retString.Length > MaxLength)
                    {
                        return retString.Substring(0, MaxLength);
                    }
                }
                return retString;
            }
            return "";
        }

        /// <summary>
        /// Removes invalid XML characters from a string.
        /// </summary>
        /// <param name="text">An input string.</param>
        /// <returns>A string stripped of control characters.</returns>
        ///
        /// https://stackoverflow.com/questions/397250/unicode-regex-invalid-code-point-ud800-udfff

        private string RemoveInvalidXmlChars(string text)
        {
            // Null and empty input are returned unchanged.
            if (text == null)
            {
                return text;
            }
            if (text.Length == 0)
            {
                return text;
            }

            // The builder is created only at the first character that XmlConvert.IsXmlChar
            // rejects, and it is seeded with everything before that character. For example, "ab"
            // followed by a control character and then "c" creates the builder with "ab" at index
            // 2, skips the control character and appends "c", which gives "abc".
            System.Text.StringBuilder sb = null;

            try
            {
                for(int i = 0; i < text.Length; i++)
                {
                    char c = text[i];
                    // Each UTF-16 unit is tested alone, and IsXmlChar rejects surrogate halves, so
                    // a character outside the Basic Multilingual Plane is removed as well.
                    if (XmlConvert.IsXmlChar(c))
                    {
                        sb?.Append(c);
                    }
                    else
                    {
                        if (sb == null)
                        {
                            sb = new System.Text.StringBuilder();
                            sb.Append(text.Substring(0, i));
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                log4net.l.log.ErrorFormat("Nhax_Import.RemoveInvalidXmlChars: Exception {0}", exc);
                throw exc;
            }

            // No invalid character was found, so the original string instance is returned without
            // copying.
            if (sb == null)
            {
                return text;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Decodes an element's text as Base64. A missing, empty or whitespace-only element gives
        /// null, and text that is not valid Base64 throws FormatException.
        /// </summary>
        private static byte[] GetBlobData(XmlNode objNode, string ElementName)
        {
            string blob = getElementData(objNode, ElementName);

            if (!string.IsNullOrWhiteSpace(blob))
            {
                return Convert.FromBase64String(blob);
            }
            return null;

        }


        /// <summary>
        /// Builds a FastView from the first node at xpath, reading its create and modified dates,
        /// Format, Version and Base64 Data, and returns null when that node is absent. An
        /// unrecognised Format leaves the enum's default value, because the TryParse result is not
        /// checked.
        /// </summary>
        private static FastView GetFastView(XmlNode objNode, string xpath)
        {
            var fastViewXml = objNode.SelectSingleNode(xpath);
            if (fastViewXml != null)
            {
                DateTime create = getDate(fastViewXml, "CreateDate");
                DateTime lastmodified = getDate(fastViewXml, "LastModifiedDate");
                FastView.DataFormat Format;
                Enum.TryParse(getAttributeData(fastViewXml, "Format"), out Format);
                int Version = getInt(fastViewXml, "Version", 0);
                byte[] Blob = GetBlobData(fastViewXml, "Data");
                return new FastView { CreateDate = create, LastModifiedDate = lastmodified, Data = Blob, Format = Format, Version = Version };
            }
            return null;
        }

        /// <summary>
        /// Same as GetBlobData but reads an attribute. Callers use it as the fallback when a blob
        /// might be stored either way.
        /// </summary>
        private static byte[] GetBlobDataAttribute(XmlNode objNode, string AttributeName)
        {
            string blob = getAttributeData(objNode, AttributeName);

            if (!string.IsNullOrWhiteSpace(blob))
            {
                return Convert.FromBase64String(blob);
            }
            return null;
        }

        /// <summary>
        /// Parses an ActionGroup value with the invariant culture and round-trip kind handling.
        /// When parsing fails, TryParse leaves MinValue, so bad text yields MinValue instead of an
        /// error. If objNode is itself an attribute, its own value is used and token is ignored.
        /// </summary>
        private static DateTime getActionGroupDateTime(XmlNode objNode, string token)
        {
            string value = "Empty";
            DateTime ret = DateTime.MinValue;

            try
            {
                if (objNode.NodeType == XmlNodeType.Attribute)
                {
                    value = objNode.Value;
                }
                else
                {
                    value = getAttributeData(objNode, token);
                }
                if (value != null)
                {
                    char[] whiteSpace = new char[] { ' ', '\n', '\r' };
                    value = value.Trim(whiteSpace);
                    DateTime.TryParse(value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind, out ret);
                    // A result whose year, month and day are 1899, 12 and 30 is treated as no date
                    // and becomes MinValue, whatever its time of day.
                    if (ret.Year == 1899 && ret.Month == 12 && ret.Day == 30)
                    {
                        ret = DateTime.MinValue;
                    }
                }
            }
            catch (Exception exc)
            {
                log4net.l.log.DebugFormat("Nhax_Import.getActionGroupDateTime: {0}", value);
                log4net.l.log.ErrorFormat("Nhax_Import.getActionGroupDateTime: {0}", exc);
                throw;
            }
            return ret;
        }

        /// <summary>
        /// Parses a date attribute against eight fixed formats, trying the en-US culture, then the
        /// current culture, then the invariant culture. A failure in the last step throws
        /// FormatException, which is logged with the raw value and rethrown. A missing attribute
        /// returns MinValue.
        /// </summary>
        private static DateTime getDate(XmlNode objNode, string token, bool bDateOnly = false)
        {
            string value = "Empty";
            DateTime ret = DateTime.MinValue;

            try
            {
                if (objNode.NodeType == XmlNodeType.Attribute)
                {
                    value = objNode.Value;
                }
                else
                {
                    value = getAttributeData(objNode, token);
                }
                if (value != null)
                {
                    char[] whiteSpace = new char[] { ' ', '\n', '\r' };
                    value = value.Trim(whiteSpace);

                    // The formats cover compact and dashed dates, each with optional time and
                    // milliseconds. For example, an eight-digit value matches yyyyMMdd, and a
                    // value with dashes, a T and a dotted time matches yyyy-MM-ddTHH.mm.ss.
                    string[] formats = {
                        "yyyyMMddTHH:mm:ss",
                        "yyyyMMdd",
                        "dd.MM.yy",
                        "yyyyMMddTHH:mm:ss:fff",

                        "yyyy-MM-ddTHH:mm:ss",
                        "yyyy-MM-dd",
                        "yyyy-MM-ddTHH:mm:ss:fff",
                        "yyyy-MM-ddTHH.mm.ss"
                    };

                    if (!DateTime.TryParseExact(value, formats, MyCultureInfo, System.Globalization.DateTimeStyles.None, out ret))
                    {
                        // Try match against local culture
                        if (!DateTime.TryParseExact(value, formats, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out ret))
                        {
                            // Fall back to invariant culture
                            ret = DateTime.ParseExact(value, formats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None);
                        }
                    }

                    if (ret.Year == 1899 && ret.Month == 12 && ret.Day == 30)
                    {
                        ret = DateTime.MinValue;
                    }

                    // bDateOnly drops the time of day. Session create dates are read this way.
                    if (bDateOnly)
                    {
                        ret = ret.Date;
                    }
                }
            }
            catch (Exception exc)
            {
                log4net.l.log.DebugFormat("Nhax_Import.getDate: {0}", value);
                log4net.l.log.ErrorFormat("Nhax_Import.getDate: {0}", exc);
                throw;
            }
            return ret;
        }


        /// <summary>
        /// Reads a flag. "f" or "false" and "t" or "true" are accepted in any case, and any other
        /// non-empty value is parsed as a short where non-zero means true. For example, "T" gives
        /// true, "0" gives false and "2" gives true. A missing or blank attribute keeps def, and
        /// text such as "yes" makes short.Parse throw, which is logged and rethrown.
        /// </summary>
        private static Boolean getBoolean(XmlNode objNode, string token, Boolean def)
        {
            string value = "";
            Boolean ret = def;
            try
            {
                value = getAttributeData(objNode, token);
                if (value != null)
                {
                    char[] whiteSpace = new char[] { ' ', '\n', '\r' };
                    value = value.Trim(whiteSpace);
                    switch (value.ToLower())
                    {
                        case ("f"):
                        case ("false"):
                            ret = false;
                            break;
                        case ("t"):
                        case ("true"):
                            ret = true;
                            break;
                        default:
                            if (value.Length > 0)
                            {
                                ret = (short.Parse(value) != 0);
                            }
                            break;
                    }
                }
            }
            catch
            {
                log4net.l.log.DebugFormat("Import exception in getBoolean() Element {0} had value {1}", token, value);
                throw;
            }

            return ret;
        }

        /// <summary>
        /// A missing or blank attribute returns def. Text that is not a number or is out of range
        /// throws from short.Parse (for example, 40000 overflows) and is rethrown after a debug
        /// log.
        /// </summary>
        private static short getShort(XmlNode objNode, string token, short def)
        {
            string value = "Empty";
            short ret = def;

            try
            {
                value = getAttributeData(objNode, token);
                if (value != null)
                {
                    char[] whiteSpace = new char[] { ' ', '\n', '\r' };
                    value = value.Trim(whiteSpace);
                    if (value.Length > 0)
                    {
                        ret = short.Parse(value);
                    }
                }
            }
            catch
            {
                log4net.l.log.DebugFormat("Import exception in getShort() Element {0} had value {1}", token, value);
                throw;
            }

            return ret;
        }

        /// <summary>
        /// Unlike getGuid2, this reads a child element, and its default is a newly generated GUID
        /// rather than Guid.Empty. A missing or blank element therefore yields a different random
        /// GUID on every call, and malformed text throws after logging.
        /// </summary>
        private static Guid getGuid(XmlNode objNode, string token)
        {
            string value = "Empty";
            Guid ret = Guid.NewGuid();

            try
            {
                value = getElementData(objNode, token);
                if (value != null)
                {
                    char[] whiteSpace = new char[] { ' ', '\n', '\r' };
                    value = value.Trim(whiteSpace);
                    if (value.Length > 0)
                    {
                        ret = Guid.Parse(value);
                    }
                }
            }
            catch
            {
                log4net.l.log.DebugFormat("Import exception in getGuid() Element {0} had value {1}", token, value);
                throw;
            }

            return ret;
        }
        /// <summary>
        /// Reads a GUID attribute. A missing or blank attribute returns Guid.Empty, and malformed
        /// text throws after a debug log.
        /// </summary>
        private static Guid getGuid2(XmlNode objNode, string token)
        {
            string value = "Empty";
            Guid ret = Guid.Empty;

            try
            {
                value = getAttributeData(objNode, token);
                if (value != null)
                {
                    char[] whiteSpace = new char[] { ' ', '\n', '\r' };
                    value = value.Trim(whiteSpace);
                    if (value.Length > 0)
                    {
                        ret = Guid.Parse(value);
                    }
                }
            }
            catch
            {
                log4net.l.log.DebugFormat("Import exception in getGuid2() Element {0} had value {1}", token, value);
                throw;
            }

            return ret;
        }

        /// <summary>
        /// Returns null instead of Guid.Empty when the attribute is missing or blank, so
        /// ActionGroupGUID can stay unset; malformed text throws.
        /// </summary>
        private static Guid? getNullableGuid(XmlNode objNode, string token)
        {
            string value = "Empty";

            try
            {
                value = getAttributeData(objNode, token);
                if (value != null)
                {
                    char[] whiteSpace = new char[] { ' ', '\n', '\r' };
                    value = value.Trim(whiteSpace);
                    if (value.Length > 0)
                    {
                        return Guid.Parse(value);
                    }
                }
            }
            catch
            {
                log4net.l.log.DebugFormat("Import exception in getGuid() Element {0} had value {1}", token, value);
                throw;
            }

            return null;
        }

        /// <summary>
        /// A missing or blank attribute returns def. Other text goes through int.Parse, and a
        /// failure is logged at error level with the raw value and rethrown.
        /// </summary>
        private static int getInt(XmlNode objNode, string token, int def)
        {
            string value = "Empty";
            int ret = def;

            try
            {
                value = getAttributeData(objNode, token);
                if (value != null)
                {
                    char[] whiteSpace = new char[] { ' ', '\n', '\r' };
                    value = value.Trim(whiteSpace);
                    if (value.Length > 0)
                    {
                        ret = int.Parse(value);
                    }
                }
            }
            catch
            {
                log4net.l.log.ErrorFormat("Nhax_Import.getInt: token {0} had value {1}", token, value);
                throw;
            }

            return ret;
        }

        /// <summary>
        /// Same pattern for 64-bit values. Patient record offsets are read this way, with -1 as the
        /// default.
        /// </summary>
        private static long getLong(XmlNode objNode, string token, long def)
        {
            string value = "Empty";
            long ret = def;
            try
            {
                value = getAttributeData(objNode, token);
                if (value != null)
                {
                    char[] whiteSpace = new char[] { ' ', '\n', '\r' };
                    value = value.Trim(whiteSpace);
                    if (value.Length > 0)
                    {
                        ret = long.Parse(value);
                    }
                }
            }
            catch
            {
                log4net.l.log.ErrorFormat("Nhax_Import.getLong: token {0} had value {1}", token, value);
                throw;
            }

            return ret;

        }


        /// <summary>
        /// Translates an archive UniqueId into the database ID of the created action. An unknown ID
        /// throws KeyNotFoundException, which UpdateActionRefs catches for each entry.
        /// </summary>
        private int LookUpActionID(int UniqueID)
        {
            return m_ActionID2UniqueID[UniqueID];
        }


        /// <summary>
        /// Writes all collected action references for one patient in a single
        /// UpdateMultipleActionRefs command, after every session is imported, because a reference
        /// may point to an action created later. Each source and target UniqueId is translated to a
        /// database ID; targets mapped to 0 are dropped, duplicates are merged, and each entry asks
        /// the server to delete the action's existing references first.
        /// </summary>
        private void UpdateActionRefs(string patientNoNHAX, Guid patientGUIDNHAX)
        {
            if (m_ActionRefs.Count == 0)
                return; //we didnt have any

            List<Noah4ActionRefs> noah4actionrefs = new List<Noah4ActionRefs>();
            foreach (KeyValuePair<int, List<int>> kvp in m_ActionRefs)
            {
                try
                {
                    // Example: archive action 5 refers to 7 and 9, and the map holds 5→101, 7→102
                    // and 9→0. The result is ActionID 101 with refs {102}. If 5 or 7 were
                    // unmapped, the whole entry would be skipped and a patient error recorded.
                    int key = LookUpActionID(kvp.Key);
                    List<int> values = new List<int>();
                    foreach (int value in kvp.Value)
                    {
                        int newNoah = LookUpActionID(value);
                        if (newNoah > 0)
                        {
                            if (!values.Contains(newNoah))
                            {
                                values.Add(newNoah);
                            }
                        }
                    }
                    // An entry whose targets have all been dropped is not sent, so that action's
                    // existing references stay as they are.
                    if (values.Count > 0)
                    {
                        noah4actionrefs.Add(new Noah4ActionRefs()
                        {
                            ActionID = key,
                            ActionRefs = values.ToArray(),
                            DeleteExisting = true
                        });
                    }
                }
                catch (Exception exc)
                {
                    PatientErrors.Add(new PatientError(patientNoNHAX, patientGUIDNHAX, "Failed to import action references", exc.ToString()));
                    log4net.l.log.ErrorFormat("mportExport.Nhax_import.UpdateActionRef: {0}", exc);
                }
            }
            // A failure of the bundled write is only logged. No patient error is recorded, and the
            // import goes on.
            try
            {
                DatabaseCommandHandler(new Noah4SystemCommand()
                {
                    Command = Noah4SystemCommandEnum.UpdateMultipleActionRefs,
                    Data = new Noah4BundledActionRefs()
                    {
                        Refs = noah4actionrefs.ToArray()
                    },
                });
            }
            catch (Exception exc)
            {
                log4net.l.log.ErrorFormat("ImportExport.Nhax_import.UpdateActionRef: {0}", exc);
            }
        }


        /// <summary>
        /// Collects the UniqueIDRef children of an action node under the action's UniqueId,
        /// creating the list on first use and ignoring repeated targets. Blank text is skipped,
        /// while text that is not a number makes int.Parse throw up to the caller's handler.
        /// </summary>
        private void importActionRefs(XmlNode objNode, int UniqueID)
        {


            XmlNodeList aRefIDNodeList = objNode.SelectNodes("UniqueIDRef");
            if (aRefIDNodeList != default(XmlNodeList))
            {
                for (int i = 0, ArefListCount = aRefIDNodeList.Count; i < ArefListCount; i++)
                {
                    var RefNode = aRefIDNodeList.Item(i);
                    if (RefNode != default(XmlNode))
                    {
                        string innerText = RefNode.InnerText;
                        if (innerText != null)
                        {
                            innerText = innerText.Trim(" \t\n\r".ToCharArray());
                            if (innerText.Length > 0)
                            {
                                if (!m_ActionRefs.ContainsKey(UniqueID))
                                {
                                    m_ActionRefs.Add(UniqueID, new List<int>());
                                }
                                var RefID = int.Parse(innerText);
                                if (!m_ActionRefs[UniqueID].Contains(RefID))
                                {
                                    m_ActionRefs[UniqueID].Add(RefID);

                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the user attribute named elementname to a server user through the old-to-new
        /// map, returns the new user ID and sets userGuid and initials. On Noah ES, a missing
        /// attribute or initials not found in the map fall back to the current user. On other
        /// servers both cases return the fixed ID 8 with null initials and leave userGuid
        /// unchanged.
        /// </summary>
        public int GetUserIDFromOldNewUsers(XmlNode objNode, string elementname, ref Guid userGuid, out string initials)
        {
            string user = getAttributeData(objNode, elementname);
            var bsType = BusinessAPI.GetNoahProperties().ServerType;
            if (user != null)
            {
                char[] whiteSpaceChars = new char[] { ' ', '\n', '\r' };
                user = user.Trim(whiteSpaceChars);
            }
            else
            {
                if (bsType == NoahServerType.NoahES)
                {
                    user = ((User)_businessserver.CurrentUser).Initials;
                }
                else
                {
                    initials = null;
                    return 8;
                }
            }

            // use Find() method instead of Indexer directly to avoid KeyNotFoundException
            OldNewUser Users = null;
            try
            {
                // The catch below treats InvalidOperationException from Find as an unknown user.
                Users = _oldNewUsers.Find(user);
            }
            catch (InvalidOperationException) //user not found
            {
                if (bsType == NoahServerType.NoahES)
                {
                    // "fail back" to current user
                    userGuid = ((User)_businessserver.CurrentUser).UserGUID;
                    initials = ((User)_businessserver.CurrentUser).Initials;
                    return _businessserver.CurrentUser.UserID;
                }
                else
                {
                    initials = null;
                    return 8;
                }
            }
            
            // The map is keyed by archive initials, so these values belong to the server user that
            // was matched or created for them.
            userGuid = Users.NewUserGuid;
            initials = Users.NewUserInitials;
            return Users.NewUserID;
        }

        /// <summary>
        /// The actions already present in the session being imported. They are fetched right after
        /// the session is created and cleared in a finally block once that session is done.
        /// </summary>
        private Noah4Action[] SnapshootOfActionsForSession = null;


        /// <summary>
        /// Returns the action in the session snapshot that the new action duplicates, or null. With
        /// a non-empty ActionGUID only GUID equality counts. Without one, every compared field must
        /// be equal, with dates compared to the second. A match makes the caller reuse that action
        /// instead of creating another.
        /// </summary>
        private Noah4Action GetActionIfWeAllreadyHaveIt(Noah4Action action)
        {
            if (SnapshootOfActionsForSession != null)
            {
                foreach (Noah4Action a in SnapshootOfActionsForSession)
                {
                    if (action.ActionGUID != Guid.Empty)
                    {
                        if (action.ActionGUID == a.ActionGUID)
                        {
                            return a;
                        }
                    }
                    else
                    {
                        bool found = true;
                        if (action.ModuleID != a.ModuleID) found = false;
                        if (!IsSameDateTime(action.ActionGroup, a.ActionGroup)) found = false;
                        if (!IsSameDateTime(action.CreateDate, a.CreateDate)) found = false;
                        if (action.DataFmtExt != a.DataFmtExt) found = false;
                        if (action.DataFmtStd != a.DataFmtStd) found = false;
                        if (action.DataTypeCode != a.DataTypeCode) found = false;
                        if (action.Description != a.Description) found = false;
                        if (action.DeviceType != a.DeviceType) found = false;
                        if (!IsSameDateTime(action.LastModifiedDate, a.LastModifiedDate)) found = false;
                        if (action.Removed != a.Removed) found = false;
                        if (action.Hidden != a.Hidden) found = false;
                        if (found)
                        {
                            return a;
                        }

                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Compares the calendar fields down to whole seconds, so sub-second parts and DateTimeKind
        /// are ignored. For example, 10:00:00.300 and 10:00:00.900 on the same day count as the
        /// same time.
        /// </summary>
        static bool IsSameDateTime(DateTime a, DateTime b)
        {
            if (a.Year != b.Year) return false;
            if (a.Month != b.Month) return false;
            if (a.Day != b.Day) return false;
            if (a.Hour != b.Hour) return false;
            if (a.Minute != b.Minute) return false;
            if (a.Second != b.Second) return false;
            return true;
        }


        /// <summary>
        /// Fills patient demographics from the attributes of a Patient node. Missing text
        /// attributes stay null, ActivePatient defaults to 1, Gender to -1 and missing dates to
        /// MinValue. The owning user comes from the UserInitials attribute through the user map, so
        /// the user section must already be imported.
        /// </summary>
        private void GetNoah4Patient(XmlNode patient, ref Noah4Patient p)
        {
            Guid userGuid = Guid.Empty;
            p.PatientGUID = getGuid2(patient, "PatientGUID");

            int UserID;
            String CreatedBy;
            UserID = GetUserIDFromOldNewUsers(patient, "UserInitials", ref userGuid, out CreatedBy);


            p.UserID = UserID;
            p.CreatedBy = CreatedBy;

            p.PatientNo = getAttributeData(patient, "PatientNo");
            p.ActivePatient = getShort(patient, "ActivePatient", (short)1);
            p.FirstName = getAttributeData(patient, "FirstName");
            p.LastName = getAttributeData(patient, "LastName");
            p.MiddleName = getAttributeData(patient, "MiddleName");
            p.Gender = getShort(patient, "Gender", (short)-1);
            p.BirthDate = getDate(patient, "BirthDate");
            p.Address1 = getAttributeData(patient, "Address1");
            p.Address2 = getAttributeData(patient, "Address2");
            p.Address3 = getAttributeData(patient, "Address3");
            p.CreateDate = getDate(patient, "CreateDate");
            p.Zip = getAttributeData(patient, "Zip");
            p.City = getAttributeData(patient, "City");
            p.Province = getAttributeData(patient, "Province");
            p.Country = getAttributeData(patient, "Country");
            p.HomePhone = getAttributeData(patient, "HomePhone");
            p.WorkPhone = getAttributeData(patient, "WorkPhone");
            p.MobilePhone = getAttributeData(patient, "MobilePhone");
            p.Title = getAttributeData(patient, "Title");
            p.SSNumber = getAttributeData(patient, "SSNumber");
            p.Salutation = getAttributeData(patient, "Salutation");
            p.Referral = getAttributeData(patient, "Referral");
            p.Physician = getAttributeData(patient, "Physician");
            p.Other1 = getAttributeData(patient, "Other1");
            p.Other2 = getAttributeData(patient, "Other2");
            p.Insurance2 = getAttributeData(patient, "Insurance2");
            p.Insurance1 = getAttributeData(patient, "Insurance1");
            p.EMail = getAttributeData(patient, "EMail");
        }

        /// <summary>
        /// True when the machine-level environment variable RemoveInvalidXmlChars exists, whatever
        /// its value. If the variable cannot be read, the feature stays off.
        /// </summary>
        private bool EnableRemoveInvalidXmlChars()
        {
            try
            {
             if (Environment.GetEnvironmentVariable("RemoveInvalidXmlChars", EnvironmentVariableTarget.Machine) == null)
                {
                    return false;
                }
             }
            catch (Exception )
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same test for EnableTraditionalNoahImport. When that variable is set, ImportPatient uses
        /// the per-action path even on Noah ES.
        /// </summary>
        private bool EnableTraditionalNoahImport()
        {
            try
            {
                if (Environment.GetEnvironmentVariable("EnableTraditionalNoahImport", EnvironmentVariableTarget.Machine) == null)
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds one flat List<ActionEx> from the session nodes, where each action carries its session id.
        /// The ActionEx contains both the Noah4Action and Actionrefs. Actionrefs are kept by unique id to allow
        /// the import of the ActionRef associations together with the actions.
        /// </summary>
        /// <param name="patient"></param>
        /// <param name="patientNoNHAX"></param>
        /// <param name="patientGUIDNHAX"></param>
        /// <param name="sessions"></param>
        /// <param name="actions"></param>
        private void ObjectHiearchyFromXML(Noah4Patient patient, string patientNoNHAX, Guid patientGUIDNHAX, XmlNodeList sessions, ref List<Noah4ActionEx> actions)
        {
            // An empty session list adds nothing. Actions are appended to the caller's list in
            // document order. Each keeps its archive UniqueId as its ID and takes as SessionID its
            // session's UniqueId, or the session's 1-based position when that is missing, so
            // sessions and references stay expressed in archive IDs.
            if (sessions.Count != 0)
            {
                int i = 0;
                foreach (XmlNode session in sessions)
                {
                    i++;
                    // Used only in error text. If reading the create date fails, the message shows
                    // the time the session started processing instead.
                    DateTime sessioncreate = DateTime.Now;
                    try
                    {
                        sessioncreate = getDate(session, "CreateDate", true);
                        XmlNodeList actionsList = session.SelectNodes("Action");
                        if (actionsList != default(XmlNodeList))
                        {
                            Guid ActionGuid = Guid.Empty;
                            int unique_id = 0;
                            foreach (XmlNode actionNode in actionsList)
                            {
                                unique_id = 0;
                                try
                                {
                                    // A malformed ActionGUID skips only this action. A missing
                                    // ActionGUID yields Guid.Empty and is accepted.
                                    ActionGuid = getGuid2(actionNode, "ActionGUID");
                                }
                                catch (Exception exc)
                                {
                                    // The UniqueId is read only to label the error. If reading it
                                    // fails as well, that failure is ignored and the label says
                                    // the ID is unavailable.
                                    int actionId = 0;
                                    try
                                    {
                                        actionId = getInt(actionNode, "UniqueId", 0);
                                    }
                                    catch (Exception)
                                    {
                                        //we will output something useful later
                                    }
                                    var actionIdString = actionId == 0 ? "<action id not avaiable>" : actionId.ToString();
                                    PatientErrors.Add(new PatientError(patientNoNHAX, patientGUIDNHAX, "Failed to import action: ActionGuid not available, Action ID " + actionIdString, exc.ToString()));
                                    log4net.l.log.ErrorFormat("Nhax_Import.ObjectHiearchyFromXML: Patiens Guid {0}, failed to retrieve action Guid, Exception {1}", patient.PatientGUID, exc);
                                    continue;
                                }
                                try
                                {
                                    Guid userGuid = Guid.Empty;
                                    int UserID;

                                    String UserInitials;
                                    UserID = GetUserIDFromOldNewUsers(actionNode, "UserInitials", ref userGuid, out UserInitials);

                                    Noah4ActionEx nax = new Noah4ActionEx();
                                    Noah4Action action = new Noah4Action();
                                    // In this path action.ID holds the archive UniqueId, not a
                                    // database ID.
                                    unique_id = action.ID = getInt(actionNode, "UniqueId", 0);
                                    action.CreateDate = getDate(actionNode, "CreateDate");
                                    action.ModuleID = getInt(actionNode, "ModuleId", 0);
                                    var descString = getAttributeData(actionNode, "Description");
                                    if (descString == null)
                                        descString = "";
                                    // A missing description becomes empty. A description over 64
                                    // characters is cut to its first 63; for example, 70
                                    // characters become 63, while exactly 64 are kept as they are.
                                    if (descString.Length > 64)
                                    {
                                        action.Description = descString.Substring(0, 63);
                                    }
                                    else
                                    {
                                        action.Description = descString;
                                    }
                                    action.LastModifiedDate = getDate(actionNode, "LastModifiedDate");
                                    action.DataTypeCode = getShort(actionNode, "DataTypeCode", 0);
                                    action.DataFmtExt = getShort(actionNode, "DataFmtCodePriv", 0);
                                    action.DataFmtStd = getShort(actionNode, "DataFmtCodeStd", 0);
                                    action.DeviceType = getShort(actionNode, "DevTypeCode", 0);
                                    // ActionGroup uses the lenient parser, so an unparseable group
                                    // stamp becomes MinValue instead of dropping the action.
                                    action.ActionGroup = getActionGroupDateTime(actionNode, "ActionGroup");
                                    action.Hidden = getBoolean(actionNode, "Hidden", false);
                                    action.Removed = getBoolean(actionNode, "Removed", false);
                                    action.IsArchived = getBoolean(actionNode, "IsArchived", false);
                                    action.ActionGUID = ActionGuid;
                                    action.PublicBlob = GetBlobData(actionNode, "PublicData");
                                    action.PrivateBlob = GetBlobData(actionNode, "PrivateData");
                                    action.FastView = GetFastView(actionNode, "FastView");
                                    action.UserID = UserID;
                                    action.UserGUID = userGuid;
                                    action.UserInitials = UserInitials;
                                    action.ActionGroupGUID = getNullableGuid(actionNode, "ActionGroupGUID");

                                    // Omit deleted actions
                                    // 'Removed' flag indicates action has been deleted
                                    // 'IsArchived' flag indicates action has been marked for deletion, but is waiting for user to 'flush' the trash can
                                    // So we simply treat everything from the NHAX file as T.b.Removed
                                    action.IsArchived = false;

                                    action.SessionID = getInt(session, "UniqueId", i);

                                    // References are kept as raw archive UniqueIds, in document
                                    // order, and duplicates are not removed.
                                    nax.Actionrefs = GetActionRefs(actionNode);

                                    nax.Noah4Action = action;
                                    actions.Add(nax);
                                }
                                catch (Exception exc)
                                {
                                    // Any other failure drops just this action and records a
                                    // patient error that names its UniqueId and GUID; the loop
                                    // continues with the next action.
                                    var actionIdString = unique_id == 0 ? "<Action id not available>" : unique_id.ToString();
                                    PatientErrors.Add(new PatientError(patientNoNHAX, patientGUIDNHAX, string.Format("Failed to import action:  Action ID {0}, ActionGuid {1}", actionIdString, ActionGuid), exc.ToString()));
                                    log4net.l.log.ErrorFormat("Nhax_Import.ObjectHiearchyFromXML: Patient Guid {0}, import error, omitting action with actionGuid {1}, Exception {2}", patient.PatientGUID, ActionGuid, exc);
                                }
                            } // foreach action node in session node
                        }// if actionsNode != null
                    }
                    catch (Exception exc)
                    {
                        // Reached when the session itself fails, for example on an unparseable
                        // CreateDate. That skips the session's remaining actions, and the next
                        // session is still processed.
                        PatientErrors.Add(new PatientError(patientNoNHAX, patientGUIDNHAX, string.Format("Failed to import actions because processing session create {0}", sessioncreate), exc.ToString()));

                        log4net.l.log.ErrorFormat("Nhax_Import.ObjectHiearchyFromXML: Patient Guid {0}, Failed sesssion {1}, Exception {2} ", patient.PatientGUID, sessioncreate.ToString(), exc);
                    }
                } // foreach session node
            }
        }

        /// <summary>
        /// Returns the integer values of an action node's UniqueIDRef children, skipping blank
        /// ones. Text that is not a number throws.
        /// </summary>
        private int[] GetActionRefs(XmlNode objNode)
        {
            List<int> l = new List<int>();
            XmlNodeList aRefIDNodeList = objNode.SelectNodes("UniqueIDRef");
            if (aRefIDNodeList != default(XmlNodeList))
            {
                for (int i = 0, ArefListCount = aRefIDNodeList.Count; i < ArefListCount; i++)
                {
                    var RefNode = aRefIDNodeList.Item(i);
                    if (RefNode != default(XmlNode))
                    {
                        string innerText = RefNode.InnerText;
                        if (innerText != null)
                        {
                            innerText = innerText.Trim(" \t\n\r".ToCharArray());
                            if (innerText.Length > 0)
                            {
                                var RefID = int.Parse(innerText);
                                l.Add(RefID);
                            }
                        }
                    }
                }
            }
            return l.ToArray();
        }

        /// <summary>
        /// Reads the directory blob and returns one entry per Patients/Patient node. Each entry
        /// holds demographics, a record offset (-1 when missing) and the import option New.
        /// ImportPatient later reads ImportOption, forcedid, PatientNo and ForceUseThisPatientNo
        /// from the entry.
        /// </summary>
        public List<Noah4PatientDirectory> GetPatientDirectory()
        {

            List<Noah4PatientDirectory> PatientList = new List<Noah4PatientDirectory>();

            byte[] b = ReadBlob(rootsection.PatientDirectoryOffset).ToArrayAndDispose();
            XmlDocument doc = new XmlDocument();

            MemoryStream ms = new MemoryStream(b);

            doc.Load(ms);

            XmlNodeList patients = doc.SelectNodes("Patients/Patient");
            if (patients != null)
            {
                foreach (XmlNode patient in patients)
                {
                    Noah4PatientDirectory p = new Noah4PatientDirectory();
                    // The directory entry is handled as a Noah4Patient, so GetNoah4Patient fills
                    // it in place.
                    Noah4Patient p4 = p;
                    GetNoah4Patient(patient, ref p4);
                    p.offset = getLong(patient, "PatientRecordOffset", -1);
                    p.ImportOption = NativeImportOptions.New;
                    PatientList.Add(p);
                }
            }

            return PatientList;
        }

        /// <summary>
        /// Reads the blob at the given file offset with the archive password. The optional factory
        /// is passed through to the reader.
        /// </summary>
        internal StreamWrapper ReadBlob(long offset, StreamWrapperFactory streamWrapperFactory = null)
        {
            return this.reader.ReadBlob(offset, _password, streamWrapperFactory);
        }

        /// <summary>
        /// Closes and releases the reader once. Later calls do nothing, because the field is set to
        /// null.
        /// </summary>
        public void Dispose()
        {
            if (this.reader != null)
            {
                this.reader.Close();
                this.reader.Dispose();
                this.reader = null;
            }
        }

        #region OLD IMPORT METHOD - USING INDIVIDUAL RPCs PER ACTION

        /// <summary>
        /// Imports one patient whose record starts at the directory entry's offset, according to
        /// its ImportOption. New creates the patient; Replace removes patient forcedid and
        /// recreates it from the archive; Merge adds data to the existing patient forcedid. After
        /// that, sessions and actions, module setup data, comments, categories, patient data and
        /// identifications are written. Returns the database patient ID; errors go into
        /// PatientErrors, and fatal ones are rethrown.
        /// </summary>
        public int ImportPatient(Noah4PatientDirectory patientsectioninfo, Guid? patientGroupId, out bool inaccessibleGroups, StreamWrapperFactory streamWrapperFactory)
        {

            // Recreated on each call, so UniqueIds from a previous patient cannot be looked up for
            // this one.
            m_ActionRefs = new Dictionary<int, List<int>>();
            m_ActionID2UniqueID = new Dictionary<int, int>();

            int ImportedPatientID = 0; //returned
            // The archive number and GUID appear in error messages; they are set once the patient
            // has been read.
            Guid patientGUIDNHAX = Guid.Empty; // used for error reporting
            string patientNoNHAX = null; //used for error reporting

            // Names the section in progress, so the outer catch can say where the import failed.
            // Null means the catch adds no extra error.
            string currentImportSection = null; // Used for error reporting

            Noah4Patient p = null;
            inaccessibleGroups = false;

            StreamWrapper sw = null;

            try
            {
                sw = ReadBlob(patientsectioninfo.offset, streamWrapperFactory);

                // Optional cleanup step: the raw bytes are decoded, invalid XML characters are
                // removed, the text is encoded again and the stream is replaced before loading.
                if (EnableRemoveInvalidXmlChars())
                {
                    log4net.l.log.Debug("Nhax_Import.ImportPatient: RemoveInvalidXmlChars set. ");
                    try
                    {
                        byte[] array = sw.ToArrayAndDispose();

                        System.Text.Encoding enc;
                        using (MemoryStream ms = new MemoryStream(array))
                        {
                            // The reader is used only to detect the encoding. With XmlResolver set
                            // to null it does not fetch any external resource while doing so.
                            using (XmlTextReader r = new XmlTextReader(ms))
                            {
                                r.XmlResolver = null;
                                r.MoveToContent();
                                enc = r.Encoding;
                                log4net.l.log.DebugFormat("Nhax_Import.ImportPatient: Loading xml document as {0}. Encoding name {1}. RemoveInvalidXmlChars set.", enc, enc.EncodingName);
                            }
                        }

                        string strDataOriginal = "";
                        string strDataCleansed = "";
                        // When the detected encoding is Encoding.Unicode, the text is decoded and
                        // re-encoded as UTF-16; otherwise UTF-8 is used both ways.
                        if (enc == System.Text.Encoding.Unicode)
                        {
                            strDataOriginal = System.Text.Encoding.Unicode.GetString(array);
                            strDataCleansed = RemoveInvalidXmlChars(strDataOriginal);
                            array = System.Text.Encoding.Unicode.GetBytes(strDataCleansed);
                        }
                        else
                        {
                            strDataOriginal = System.Text.Encoding.UTF8.GetString(array);
                            strDataCleansed = RemoveInvalidXmlChars(strDataOriginal);
                            array = System.Text.Encoding.UTF8.GetBytes(strDataCleansed);
                        }
                        // The cleaned bytes get a new wrapper from the factory, and the load below
                        // reads from it. A failure anywhere in this step is only logged.
                        sw = streamWrapperFactory.CreateStreamWrapper(array);
                    }
                    catch (Exception exc)
                    {
                        // let it fail to load the xml document and raise errors
                        log4net.l.log.ErrorFormat("Nhax_Import.ImportPatient: Error decoding xml document. RemoveInvalidXmlChars set. {0}", exc);
                    }
                }

                XmlDocument doc = new XmlDocument();

                try
                {
                    // The stream may already have been read, so it is rewound before loading.
                    sw.Stream.Position = 0;
                    doc.Load(sw.Stream);
                }
                catch (Exception exc)
                {
                    // A load failure records an error that suggests the cleanup variable, then
                    // rethrows, which ends this patient's import.
                    string errMessage = "Error Loading xml document. Try set env var RemoveInvalidXmlChars and try again";
                    PatientErrors.Add(new PatientError(null, null, errMessage, exc.ToString()));
                    log4net.l.log.ErrorFormat("Nhax_Import.ImportPatient: Error Loading xml document. Try set env var RemoveInvalidXmlChars and try again, Exception {1}",
                        errMessage, exc.ToString());
                    throw exc;
                }
                
                // Patient
                Stopwatch pw = new Stopwatch();
                // Times the patient step for a debug log. The timer is restarted for the sessions
                // step.
                pw.Start();

                XmlNode xmlpatient = null;
                try
                {
                    // A failure while selecting the root records an error and leaves xmlpatient
                    // null, which is then rejected as an invalid file.
                    xmlpatient = doc.SelectSingleNode("Patient");
                }
                catch (Exception exc)
                {
                    PatientErrors.Add(new PatientError(null, null, "Error selecting patient node", exc.ToString()));
                    log4net.l.log.ErrorFormat("Nhax_Import.ImportPatient: Error selecting patient node: Exception {0}", exc.Message);
                }
                if (xmlpatient != null)
                {
                    inaccessibleGroups = false;

                    switch (patientsectioninfo.ImportOption)
                    {
                        // The archive GUID is kept when present, and a missing one is replaced by
                        // a new GUID. With autonumbering the number is cleared, and a forced
                        // number from the directory entry overrides both.
                        case NativeImportOptions.New:
                            p = new Noah4Patient();

                            GetNoah4Patient(xmlpatient, ref p);

                            patientNoNHAX = p.PatientNo;
                            patientGUIDNHAX = p.PatientGUID;

                            if (p.PatientGUID == Guid.Empty)
                            {
                                p.PatientGUID = Guid.NewGuid();
                            }
                            if (this.bUseAutoNumbering)
                            {
                                p.PatientNo = null;
                            }
                            if (patientsectioninfo.ForceUseThisPatientNo)
                            {
                                p.PatientNo = patientsectioninfo.PatientNo;
                            }
                            Noah4Patient patientCreated = null;
                            try
                            {
                                // Events for this update are skipped. NHAX_ImportFinalize sends
                                // Patient notifications for the IDs passed to it.
                                patientCreated = (Noah4Patient)DatabaseCommandHandler(new Noah4SystemCommand()
                                {
                                    Command = Noah4SystemCommandEnum.UpdatePatient,
                                    SkipSendEvent = true,
                                    Data = p,
                                });
                            }
                            catch (Exception)
                            {
                                // Any failure of the create is taken to mean the GUID already
                                // exists under patient groups the user cannot see. The existing
                                // patient is fetched by GUID, an error is recorded, and no group
                                // is saved for it.
                                PatientErrors.Add(new PatientError(patientNoNHAX, patientGUIDNHAX, "Patient exists, maybe restricted by patient groups. Patient will be imported, but will not be visible to you"));
                                log4net.l.log.InfoFormat($"Nhax_Import.ImportPatient: New: Patient {p.PatientGUID} exists already, maybe restricted by patient groups. Patient will be imported, but will not be visible to you");
                                inaccessibleGroups = true;
                                PatientData patients = _businessserver.GetPatient(p.PatientGUID);
                                p = (Noah4Patient)DatabaseCommandHandler(new Noah4SystemCommand() { Command = Noah4SystemCommandEnum.GetPatient, Data = patients.ID });
                            }
                            if (!inaccessibleGroups)
                            {
                                p.ID = patientCreated.ID;
                                p.LastModifiedDate = patientCreated.LastModifiedDate;
                                // Only a patient created here gets the selected patient group. The
                                // created ID and modification date are copied back, so later
                                // updates target the stored record.
                                SaveGroupsForPatient(p.PatientGUID, patientGroupId);
                            }
                            break;
                        // Replace with forcedid 0 does nothing here and leaves p null, which then
                        // fails below with an internal error.
                        case NativeImportOptions.Replace:
                            if (patientsectioninfo.forcedid != 0) //existing patient
                            {
                                // The existing patient is removed first and then recreated from
                                // the archive, with ActivePatient forced to 1.
                                DatabaseCommandHandler(new Noah4SystemCommand()
                                {
                                    Command = Noah4SystemCommandEnum.RemovePatient,
                                    SkipSendEvent = true,
                                    Data = patientsectioninfo.forcedid,
                                });

                                p = new Noah4Patient();

                                GetNoah4Patient(xmlpatient, ref p);
                                patientNoNHAX = p.PatientNo;
                                patientGUIDNHAX = p.PatientGUID;
                                if (this.bUseAutoNumbering)
                                {
                                    p.PatientNo = null;
                                }

                                if (patientsectioninfo.ForceUseThisPatientNo)
                                {
                                    p.PatientNo = patientsectioninfo.PatientNo;
                                }

                                p.ActivePatient = 1;
                                if (p.PatientGUID == Guid.Empty)
                                {
                                    p.PatientGUID = Guid.NewGuid();
                                }

                                Noah4Patient patientCreated2 = null;
                                try
                                {
                                    patientCreated2 = (Noah4Patient)DatabaseCommandHandler(new Noah4SystemCommand()
                                    {
                                        Command = Noah4SystemCommandEnum.UpdatePatient,
                                        SkipSendEvent = true,
                                        Data = p,
                                    });
                                }
                                catch (Exception)
                                {
                                    PatientErrors.Add(new PatientError(patientNoNHAX, patientGUIDNHAX, "Patient exists, maybe restricted by patient groups. Patient will be imported, but will not be visible to you"));
                                    log4net.l.log.InfoFormat($"Nhax_Import.ImportPatient: Replace: Patient {p.PatientGUID} exists already, maybe restricted by patient groups. Patient will be imported, but will not be visible to you");
                                    inaccessibleGroups = true;
                                    PatientData patients = _businessserver.GetPatient(p.PatientGUID);
                                    p = (Noah4Patient)DatabaseCommandHandler(new Noah4SystemCommand() { Command = Noah4SystemCommandEnum.GetPatient, Data = patients.PatientGUID });
                                }
                                if (!inaccessibleGroups)
                                {
                                    p.ID = patientCreated2.ID;
                                    p.LastModifiedDate = patientCreated2.LastModifiedDate;
                                    SaveGroupsForPatient(p.PatientGUID, patientGroupId);
                                }
                            }
                            break;//if NativeImportOptions.Replace if (patientsectioninfo.forcedid !=0) //existing patient
                        case NativeImportOptions.Merge: //adding sessions to existing patient
                            {
                                // Merge uses the existing patient as it is. Archive demographics
                                // are ignored, and only sessions and the other sections are added.
                                // If the fetch returns nothing, p is null and the import fails
                                // below.
                                p = DatabaseCommandHandler(new Noah4SystemCommand()
                                {
                                    Command = Noah4SystemCommandEnum.GetPatient,
                                    Data = patientsectioninfo.forcedid,
                                }) as Noah4Patient; //fetch existing patient object to get sessions

                                patientNoNHAX = p.PatientNo;
                                patientGUIDNHAX = p.PatientGUID;
                            }
                            break;//if NativeImportOptions.Merge if (patientsectioninfo.forcedid !=0) //existing patient
                    } // switch (patientsectioninfo.ImportOption)

                    if (p == null)
                    {
                        PatientErrors.Add(new PatientError(null, null, "Internal error not possible to read patient from NHAX file"));
                        throw new System.ApplicationException("Internal error not possible to read patient from NHAX file");
                    }

                    // From here on, p.ID is the database patient that every section is attached
                    // to, and it is also the return value.
                    ImportedPatientID = p.ID;

                    if (bUseAutoNumbering)
                    {
                        // Autonumbering sets the number to the ID padded to seven digits; for
                        // example, ID 42 becomes "0000042". Because this runs after the create, it
                        // also replaces a forced number, and it applies to Merge patients too.
                        p.PatientNo = p.ID.ToString("D7");
                        Noah4Patient patientCreated3 = (Noah4Patient)DatabaseCommandHandler(new Noah4SystemCommand()
                        {
                            Command = Noah4SystemCommandEnum.UpdatePatient,
                            SkipSendEvent = true,
                            Data = p,
                        });
                        p.LastModifiedDate = patientCreated3.LastModifiedDate;
                    }

                    pw.Stop();
                    if (log4net.l.log.IsDebugEnabled) log4net.l.log.DebugFormat("Nhax_Import.ImportPatient: Patient Guid {0}, import took {1} ms", p.PatientGUID, pw.ElapsedMilliseconds);

                    // Import Sessions
                    XmlNodeList sessionsnode = xmlpatient.SelectNodes("Sessions/Session");
                    // There are two paths. The per-action path sends one command per session and
                    // per action, while the Noah ES path sends every action in a single
                    // ImportPatientActionsES command.
                    if (sessionsnode.Count != 0)
                    {
                        // Noah 4 do not import all actions in one group. We can do so with Noah ES since it can update massive amounts of actions at one time
                        var bsType = BusinessAPI.GetNoahProperties().ServerType;
                        if (EnableTraditionalNoahImport())
                        {
                            bsType = NoahServerType.Noah;
                        }
                        if (bsType != NoahServerType.NoahES)
                        {
                            pw = new Stopwatch();
                            pw.Start();

                            foreach (XmlNode sessionNode in sessionsnode)
                            {
                                // Each archive session becomes a new session dated from its
                                // CreateDate with the time dropped. If creation returns null, that
                                // session's actions are skipped.
                                Noah4Session s = DatabaseCommandHandler(new Noah4SystemCommand()
                                {
                                    Command = Noah4SystemCommandEnum.CreateNewSession,
                                    Data = new Noah4Session()
                                    {
                                        CreateDate = getDate(sessionNode, "CreateDate", true),
                                        PatientID = p.ID,
                                    }
                                }) as Noah4Session;
                                if (s != null)
                                {
                                    // Snapshot of the actions already in the new session, which
                                    // GetActionIfWeAllreadyHaveIt checks to avoid creating
                                    // duplicates.
                                    SnapshootOfActionsForSession = DatabaseCommandHandler(new Noah4SystemCommand()
                                    {
                                        Command = Noah4SystemCommandEnum.GetActions,
                                        Data = s.ID,
                                    }) as Noah4Action[];

                                    int unique_id = 0;

                                    Guid ActionGuid = Guid.Empty;

                                    try
                                    {
                                        XmlNodeList actionsList = sessionNode.SelectNodes("Action");
                                        if (actionsList != default(XmlNodeList))
                                        {
                                            foreach (XmlNode actionNode in actionsList)
                                            {
                                                Noah4Action action = new Noah4Action();

                                                unique_id = 0;
                                                ActionGuid = Guid.Empty;

                                                unique_id = getInt(actionNode, "UniqueId", 0);
                                                // Unlike the ES path, a malformed GUID here throws
                                                // into the session handler, which records an error
                                                // and rethrows, ending the patient's import.
                                                action.ActionGUID = ActionGuid = getGuid2(actionNode, "ActionGUID");
                                                Guid userGuid = Guid.Empty;
                                                int UserID;

                                                String UserInitials;
                                                UserID = GetUserIDFromOldNewUsers(actionNode, "UserInitials", ref userGuid,
                                                                                  out UserInitials);
                                                action.CreateDate = getDate(actionNode, "CreateDate");
                                                action.ModuleID = getInt(actionNode, "ModuleId", 0);

                                                var descString = getAttributeData(actionNode, "Description");
                                                if (descString == null)
                                                    descString = "";
                                                if (descString.Length > 64)
                                                {
                                                    action.Description = descString.Substring(0, 63);
                                                }
                                                else
                                                {
                                                    action.Description = descString;
                                                }
                                                action.LastModifiedDate = getDate(actionNode, "LastModifiedDate");
                                                action.DataTypeCode = getShort(actionNode, "DataTypeCode", 0);
                                                action.DataFmtExt = getShort(actionNode, "DataFmtCodePriv", 0);
                                                action.DataFmtStd = getShort(actionNode, "DataFmtCodeStd", 0);
                                                action.DeviceType = getShort(actionNode, "DevTypeCode", 0);
                                                action.ActionGroup = getActionGroupDateTime(actionNode, "ActionGroup");
                                                action.Hidden = getBoolean(actionNode, "Hidden", false);
                                                action.Removed = getBoolean(actionNode, "Removed", false);
                                                action.IsArchived = getBoolean(actionNode, "IsArchived", false);
                                                action.PublicBlob = GetBlobData(actionNode, "PublicData");
                                                action.PrivateBlob = GetBlobData(actionNode, "PrivateData");
                                                action.FastView = GetFastView(actionNode, "FastView");
                                                action.UserID = UserID;
                                                action.UserGUID = userGuid;
                                                action.ActionGroupGUID = getNullableGuid(actionNode, "ActionGroupGUID");


                                                // Omit deleted actions
                                                // 'Removed' flag indicates action has been deleted
                                                // 'IsArchived' flag indicates action has been marked for deletion, but is waiting for user to 'flush' the trash can
                                                // So we simply treat evrything from the NHAX file as T.b.Removed
                                                action.IsArchived = false;

                                                action.SessionID = s.ID;
                                                // A duplicate found in the snapshot is reused;
                                                // otherwise the action is created with its archive
                                                // GUID kept.
                                                Noah4Action actionCreated = GetActionIfWeAllreadyHaveIt(action);
                                                if (actionCreated == null)
                                                {
                                                    actionCreated = DatabaseCommandHandler(new Noah4SystemCommand()
                                                    { Command = Noah4SystemCommandEnum.CreateNewActionWithGUID, Data = action }) as Noah4Action;

                                                }

                                                // A null creation result maps the UniqueId to 0, so
                                                // references that point to it are dropped later.
                                                int observationid = actionCreated?.ID ?? 0;
                                                // Only actions with a UniqueId can be referenced. A
                                                // UniqueId that repeats within the record makes
                                                // Dictionary.Add throw, which ends the import
                                                // through the rethrow below.
                                                if (unique_id != 0)
                                                {
                                                    m_ActionID2UniqueID.Add(unique_id, observationid);
                                                    importActionRefs(actionNode, unique_id);
                                                }
                                            } // foreach action node in session node
                                        }// if actionsNode != null
                                    }

                                    catch (Exception exc)
                                    {
                                        var unique_id_string = unique_id == 0 ? "<action id not avaiable>" : unique_id.ToString();
                                        var action_guid_string = ActionGuid == Guid.Empty ? "<action Guid not avaiable>" : ActionGuid.ToString();
                                        PatientErrors.Add(new PatientError(patientNoNHAX, patientGUIDNHAX, "Failed to import action: ID: " + unique_id_string + ", ActionGuid: " + action_guid_string, exc.ToString()));

                                        log4net.l.log.ErrorFormat("Nhax_Import.ImportPatient: Patient Guid {0}, Action Import Exception {1}", p.PatientGUID,
                                            exc);
                                        throw;
                                    }
                                    finally
                                    {
                                        // The snapshot belongs to a single session and is cleared
                                        // even when an action fails.
                                        SnapshootOfActionsForSession = null;
                                    }
                                }

                            }
                            // References are written only after every session is done, when all
                            // target actions exist. The maps are emptied afterwards.
                            UpdateActionRefs(patientNoNHAX, patientGUIDNHAX);
                            m_ActionID2UniqueID.Clear();
                            m_ActionRefs.Clear();

                            pw.Stop();
                            if (log4net.l.log.IsDebugEnabled) log4net.l.log.DebugFormat("Nhax_Import.ImportPatient: Patient Guid {0}, Import Sessions for patient took {1} ms", p.PatientGUID, pw.ElapsedMilliseconds);
                        }
                        else
                        {
                            pw = new Stopwatch();
                            pw.Start();
                            // The ES path sends, in one command, the patient GUID, the current
                            // user's GUID and every action with its archive IDs and references.
                            // Any error strings it returns become patient errors.
                            var importObj = new PatientImportActionsDataES();
                            importObj.PatientId = p.PatientGUID;
                            importObj.CurrentSelectedUserId = ((User)_businessserver.CurrentUser).UserGUID;
                            List<Noah4ActionEx> actions = new List<Noah4ActionEx>();

                            // create hiearchy with unique ids intact. map of actions references and sessions is by unique id
                            ObjectHiearchyFromXML(p, patientNoNHAX, patientGUIDNHAX, sessionsnode, ref actions);

                            importObj.PatientSessionsAndActions = actions;

                            var errors = (List<string>)DatabaseCommandHandler(new Noah4SystemCommand()
                            {
                                Command = Noah4SystemCommandEnum.ImportPatientActionsES,
                                Data = importObj,
                            });

                            pw.Stop();
                            if (log4net.l.log.IsDebugEnabled) log4net.l.log.DebugFormat("Nhax_Import.ImportPatient: Patient Guid {0}, Import Sessions for patient took {1} ms", p.PatientGUID, pw.ElapsedMilliseconds);

                            if (errors.Count > 0)
                            {
                                log4net.l.log.ErrorFormat("Nhax_Import.ImportPatient: Errors in import Patient Imported ID/Guid {0}/{1}: \r\n {2} ",
                                    ImportedPatientID,
                                    p.PatientGUID,
                                    String.Join("\r\n", errors)
                                    );
                                AddErrorsFromNoahES(errors);
                            }
                        }
                    }

                    // Import PatientmoduleSetupdata
                    XmlNodeList PatientmoduleSetupdata_list = xmlpatient.SelectNodes("PatientModuleSetupData");
                    // Each module setup entry is saved for this patient. Its Base64 SetupData is
                    // read from a child element first, and from an attribute when the element is
                    // missing or blank.
                    if (PatientmoduleSetupdata_list != null)
                    {
                        currentImportSection = "patient module setup data";
                        foreach (XmlNode PatientmoduleSetupdataNode in PatientmoduleSetupdata_list)
                        {
                            // Set the data we can get from the profile directory
                            Noah4PatientModuleSetupData setup = new Noah4PatientModuleSetupData();

                            setup.PatientID = p.ID;
                            setup.ModuleID = getInt(PatientmoduleSetupdataNode, "ModuleId", 0);

                            setup.SetupData = GetBlobData(PatientmoduleSetupdataNode, "SetupData");
                            if (setup.SetupData == null)
                            {
                                setup.SetupData = GetBlobDataAttribute(PatientmoduleSetupdataNode, "SetupData");
                            }

                            DatabaseCommandHandler(new Noah4SystemCommand()
                            {
                                Command = Noah4SystemCommandEnum.SaveModuleSetupData,
                                Data = setup,
                            });
                        }
                        currentImportSection = null;
                    }

                    // Import PatientCommets
                    XmlNodeList PatientmComments_list = xmlpatient.SelectNodes("PatientComments");
                    // Comments follow the same pattern, with a Format number and a Base64 Comment
                    // taken from the element or, as a fallback, the attribute.
                    if (PatientmComments_list != null)
                    {
                        currentImportSection = "Patient comments";
                        foreach (XmlNode PatientCommentNode in PatientmComments_list)
                        {
                            // Set the data we can get from the profile directory
                            Noah4PatientComment comment = new Noah4PatientComment();
                            comment.PatientID = p.ID;
                            comment.Format = getInt(PatientCommentNode, "Format", 0);
                            comment.Comment = GetBlobData(PatientCommentNode, "Comment");
                            if (comment.Comment == null)
                            {
                                comment.Comment = GetBlobDataAttribute(PatientCommentNode, "Comment");
                            }
                            DatabaseCommandHandler(new Noah4SystemCommand()
                            {
                                Command = Noah4SystemCommandEnum.UpdateComment,
                                Data = comment,
                            });
                        }
                        currentImportSection = null;
                    }

                    // Import Categories

                    XmlNodeList PatientCats_list = xmlpatient.SelectNodes("PatientCategories");

                    // Categories are shared by name. A positive ID from CreateUpdateCategory means
                    // a new category, which is referenced directly. Otherwise all categories are
                    // fetched and the first whose name is exactly equal, case included, is
                    // referenced. With no match the patient gets no category.
                    if (PatientCats_list != null)
                    {
                        currentImportSection = "Patient categories";
                        foreach (XmlNode catnode in PatientCats_list)
                        {
                            Noah4Category cat = new Noah4Category();

                            cat.Name = getAttributeData(catnode, "Name");
                            cat.Color = getAttributeData(catnode, "Color");
                            cat.Order = getInt(catnode, "Order", 0);

                            int catid = (int)DatabaseCommandHandler(new Noah4SystemCommand()
                            {
                                Command = Noah4SystemCommandEnum.CreateUpdateCategory,
                                Data = cat,
                            });
                            if (catid > 0)
                            {
                                var pc = new Noah4CategoryReference()
                                {
                                    CategoryId = catid,
                                    PatientId = p.ID
                                };
                                DatabaseCommandHandler(new Noah4SystemCommand()
                                {
                                    Command = Noah4SystemCommandEnum.ReferenceCategory,
                                    Data = pc,
                                });
                            }
                            else // category exists - seek a match
                            {
                                var currentCats = DatabaseCommandHandler(new Noah4SystemCommand()
                                {
                                    Command = Noah4SystemCommandEnum.GetCategories,
                                    Data = null,
                                }) as Noah4Category[];
                                if (currentCats != null)
                                {
                                    foreach (var c in currentCats)
                                    {
                                        if (c.Name == cat.Name)
                                        {
                                            var pc = new Noah4CategoryReference()
                                            {
                                                CategoryId = c.id,
                                                PatientId = p.ID
                                            };
                                            DatabaseCommandHandler(new Noah4SystemCommand()
                                            {
                                                Command = Noah4SystemCommandEnum.ReferenceCategory,
                                                Data = pc,
                                            });
                                            break; //match and exit
                                        }
                                    }
                                }
                            }
                        }
                        currentImportSection = null;
                    }

                    // Import PatientData
                    XmlNodeList PatientData_list = xmlpatient.SelectNodes("PatientData");
                    // Each PatientData entry stores a DataType number and a Base64 payload, read
                    // from the element first and from the attribute as a fallback.
                    if (PatientData_list != null)
                    {
                        currentImportSection = "Patient data";
                        foreach (XmlNode PatientDataNode in PatientData_list)
                        {
                            Noah4PatientData ptd = new Noah4PatientData();
                            ptd.PatientID = p.ID;
                            ptd.DataType = getInt(PatientDataNode, "DataType", 0);
                            ptd.Data = GetBlobData(PatientDataNode, "Data");
                            if (ptd.Data == null)
                            {
                                ptd.Data = GetBlobDataAttribute(PatientDataNode, "Data"); 
                            }

                            DatabaseCommandHandler(new Noah4SystemCommand()
                            {
                                Command = Noah4SystemCommandEnum.UpdatePatientData,
                                Data = ptd
                            });
                        }
                        currentImportSection = null;
                    }

                    // Import PatientIdentification
                    XmlNodeList PatientIdNode = xmlpatient.SelectNodes("PatientIdentification");
                    // Identification text is stored as read, without Base64 decoding, and a
                    // missing attribute is sent as null.
                    if (PatientIdNode != null)
                    {
                        currentImportSection = "Patient identification";
                        foreach (XmlNode Identificationnode in PatientIdNode)
                        {
                            Noah4PatientIdentification ptID = new Noah4PatientIdentification();
                            ptID.PatientID = p.ID;
                            ptID.ManufactureID = getInt(Identificationnode, "ManufactureID", 0);
                            ptID.IdentificationData = getAttributeData(Identificationnode, "IdentificationData");

                            DatabaseCommandHandler(new Noah4SystemCommand()
                            {
                                Command = Noah4SystemCommandEnum.UpdatePatientIdentification,
                                Data = ptID,
                            });
                        }
                    }
                    currentImportSection = null;
                }
                else
                {
                    log4net.l.log.ErrorFormat("Nhax_Import.ImportPatient: - Error selecting patient node. No patient found");
                    throw new ArgumentException("ErrorMessagesRes:tbInvalidImportFile");
                }
            }
            catch (System.Exception exc)
            {
                // Only a failure inside a named section adds an extra patient error here; earlier
                // failures have already recorded their own. The exception is logged and rethrown
                // to the caller.
                if (currentImportSection != null)
                {
                    PatientErrors.Add(new PatientError(patientNoNHAX, patientGUIDNHAX, "Error when processing " + currentImportSection, exc.ToString()));
                }
                log4net.l.log.Error("Nhax_Import.ImportPatient: Patient Exception " + exc?.ToString());
                throw exc;
            }
            finally
            {
                // The patient stream is disposed on every exit path.
                if (sw != null)
                {
                    sw.Dispose();
                }
            }
            return ImportedPatientID;
        }

        /// <summary>
        /// Each error string from the ES import becomes its own PatientError.
        /// </summary>
        private void AddErrorsFromNoahES(List<string> errors)
        {
            foreach (string s in errors)
            {
                PatientErrors.Add(new PatientError(s));
            }
        }

        /// <summary>
        /// Links the patient to a single patient group, and only on Noah ES. With no group ID, or
        /// on another server type, nothing is sent.
        /// </summary>
        private void SaveGroupsForPatient(Guid patientGuid, Guid? groupId)
        {
            if (groupId == null)
                return;
            // Update PatientPatientGroups if Noah ES
            if (BusinessAPI.GetNoahProperties().ServerType == NoahServerType.NoahES)
            {
                Noah4PatientPatientGroups patient_patient_group = new Noah4PatientPatientGroups
                {
                    PatientGroupIds = new[] { (Guid)groupId },
                    PatientId = patientGuid
                };
                DatabaseCommandHandler(new Noah4SystemCommand()
                {
                    Command = Noah4SystemCommandEnum.UpdatePatientGroupForPatient,
                    Data = patient_patient_group,
                    SkipSendEvent = true
                });
            }
        }
        #endregion
    }
}
