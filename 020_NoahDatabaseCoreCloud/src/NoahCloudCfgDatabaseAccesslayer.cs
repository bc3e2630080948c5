/*
 * Reads and writes configuration records in the cloud store through a CloudDataManager, and turns
 * key strings and XML or JSON text into the byte arrays that callers use. The internal entry
 * points block on Task.Run(...).GetAwaiter().GetResult(), so callers get a synchronous call even
 * when the method name ends in Async. Scope-based data takes two steps. First, a search finds the
 * scope record by a "scope":"name" token. Then that record's numeric id keys a second record,
 * reached with a "values:" prefix, which holds the data. manufacturerCode is instance state:
 * ObtainManufacturerIdAsync fills it, and GetNextCFGValuesID and the JSON put path read it later,
 * so each of these readers obtains it first within the same call.
 */
using log4net;
using Noah.Cloud.App.ApiClient;
using Noah.Cloud.App.Public.Model;
using Noah.Cloud.Common.Public.Model;
using NoahDatabaseCoreCloud.Model;
using NoahDatabaseCoreCloud.Model.DTOs;
using NoahDataInterfaces;
using NoahDataInterfacesExt;
using NoahGlobalObjects;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;

namespace NoahDatabaseCoreCloud
{
    /// <summary>
    /// An instance keeps the data manager it was given and the last manufacturer code it resolved.
    /// It never disposes the data manager.
    /// </summary>
    public class NoahCloudCfgDatabaseAccesslayer
    {
        private CloudDataManager m_DataManager;

        /// <summary>
        /// Stays -1 until ObtainManufacturerIdAsync finds a usable manufacturer. After that it
        /// keeps the last id set, because a later lookup that finds none leaves it as it was.
        /// </summary>
        private int manufacturerCode = -1;

        /// <summary>
        /// Strips every character other than letters, digits, colon and hyphen, so quotes, spaces
        /// and JSON punctuation around a key are gone before the id is cut out.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ParseKeyForId(string key)
        {
            //["\", ]
            var data = Regex.Replace(key, @"[^0-9a-zA-Z:\-]+", "");
            // Keeps what follows the first colon. With no colon, IndexOf gives -1, so the whole
            // cleaned string is kept. Example: "\"Configuration Data:42\"" loses its quotes and
            // space to become "ConfigurationData:42", which gives "42".
            var idValue = data.Substring(data.IndexOf(':') + 1);

            return idValue;
        }

        #region private helper functions

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GenerateSearchCloudScopeKeyByScope(string scope)
        {
            // For scope TOC this builds the token "scope":"TOC", the same text
            // PutConfigurationdataByScopeAsync writes into a stored JSON value, so searches on it
            // find the scope record.
            return $"\"scope\":\"{scope}\"";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GenerateSearchCloudScopeKeyByID(string id)
        {
            // For id 42 this gives "Configuration Data:42". With "scope:" in front it becomes the
            // key used to delete or fetch by id.
            return $"Configuration Data:{id}";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GenerateCloudDataTypeKey(string dataType, int key1, int key2)
        {
            // The quotes are part of the result. For "Type", 3, 7 it gives "\"Type:3:7\"", and
            // that same quoted text serves as both the search token and the record key.
            return "\"" + dataType + ":" + key1.ToString() + ":" + key2.ToString() + "\"";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GenerateCloudScopeKey(string id, string scope)
        {
            // The scope argument does not enter the key, so this returns the same text as
            // GenerateSearchCloudScopeKeyByID for the same id. Callers tell the values record
            // apart by the "values:" prefix they add.
            return "Configuration Data:" + id;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetNextCFGValuesID()
        {
            LogManager.GetLogger(typeof(NoahCloudCfgDatabaseAccesslayer)).DebugFormat("->GetNextCFGValuesID Generating new cloud ID -> ManufacturerCode={0}", manufacturerCode);
            // For major 5, minor 3, service pack 12 and manufacturer 7 this gives
            // "05.03.0012.7.CFG". Callers use only the first two fields, as 5 * 100 + 3 = 503, to
            // compare against a stored TOCVersion.
            var CFGKeyform = string.Format("{0:00}.{1:00}.{2:0000}.{3}.CFG", ConfigSettings.APPLICATION_VERSION_MAJOR, ConfigSettings.APPLICATION_VERSION_MINOR, ConfigSettings.APPLICATION_VERSION_SP, manufacturerCode);
            LogManager.GetLogger(typeof(NoahCloudCfgDatabaseAccesslayer)).DebugFormat("Fetching CFG Version={0}", CFGKeyform);

            return CFGKeyform;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task ObtainManufacturerIdAsync()
        {
            #region get manufacturer 

            var manufacturers = await m_DataManager.GetManufacturersAsync();

            // A null list leaves manufacturerCode unchanged.
            if (manufacturers != null)
            {
                LogManager.GetLogger(typeof(NoahCloudCfgDatabaseAccesslayer)).DebugFormat("Returned manufacturers from cloud Count={0}", manufacturers.Count);

                foreach (NoahGlobalObjects.Manufacturer manufacturer in manufacturers)
                {
                    LogManager.GetLogger(typeof(NoahCloudCfgDatabaseAccesslayer)).DebugFormat("Cloud Manufacturer={0}", manufacturer.Name);
                }

                // Takes the first manufacturer whose name is not UNKNOWN_MANUFACTURER in any
                // letter case. A null name also passes this test.
                var firstOrDefaultManufacturer = manufacturers.Where(m => string.Compare(m.Name, "UNKNOWN_MANUFACTURER", StringComparison.OrdinalIgnoreCase) != 0).FirstOrDefault();

                if (firstOrDefaultManufacturer != null)
                {
                    manufacturerCode = firstOrDefaultManufacturer.Id;
                    LogManager.GetLogger(typeof(NoahCloudCfgDatabaseAccesslayer)).DebugFormat("Fetching Manufacturer={0}", firstOrDefaultManufacturer.Name);
                }
                else
                {
                    LogManager.GetLogger(typeof(NoahCloudCfgDatabaseAccesslayer)).DebugFormat("Fetching Manufacturer={0}", "Unknown Manufacturer");
                    // This fallback walks every manufacturer and keeps the last one whose
                    // lower-cased name lacks "unknown", so a later match overwrites an earlier
                    // one. If every name contains it, manufacturerCode stays as before.
                    manufacturers.ForEach(r =>
                    {
                                    //check if any manufacturer has "unknown" substring (formally "unassigned") and exclude it 
                                    if (r.Name.ToLower().Contains("unknown")) return;
                        manufacturerCode = r.Id;
                        LogManager.GetLogger(typeof(NoahCloudCfgDatabaseAccesslayer)).DebugFormat("Fetching Manufacturer={0}", r.Name);
                    });
                }
            }

            #endregion get manufacturer
        }

        #endregion private helper functions

        #region public methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NoahCloudCfgDatabaseAccesslayer(CloudDataManager m_DataManager)
        {
            this.m_DataManager = m_DataManager;
        }

        /// <summary>
        /// Lets NoahCloudCfgDatabaseInterface reach the same manager for its connect, log-off,
        /// HIPAA and global-list calls.
        /// </summary>
        internal CloudDataManager DataManager => m_DataManager;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DeleteConfigurationDataAsync(string dataType, int key1, int key2)
        {
            // Task.Run moves the async work to the thread pool before blocking, so its
            // continuations need not return to the caller's synchronization context. GetResult
            // rethrows a cloud failure as the original exception, not an AggregateException.
            Task.Run(async () =>
            {
                // Deletes by the same quoted key that PutConfigurationDataAsync(dataType, key1,
                // key2, data) creates records under.
                var tokenKeyvalue = GenerateCloudDataTypeKey(dataType, key1, key2);
                await m_DataManager.DeleteConfigurationByKeyAsync(tokenKeyvalue);
            }).GetAwaiter().GetResult();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DeleteConfigurationDatabyIdAsync(int id)
        {
            Task.Run(async () =>
            {
                var tokenScopeIDvalue = GenerateSearchCloudScopeKeyByID(id.ToString());
                // For id 42 the delete key is "scope:Configuration Data:42", the same key
                // UpdateConfigurrationDataByIdAsync reads before deleting.
                var searchCloudScopeIDvalue = $"scope:{tokenScopeIDvalue}";
                await m_DataManager.DeleteConfigurationByKeyAsync(searchCloudScopeIDvalue);
            }).GetAwaiter().GetResult();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void GetConfigurationData(string scope, out byte[] scopeValues)
        {
            // scopeValues stays null unless the scope record and its values record both exist and
            // the stored TOCVersion matches the application version.
            scopeValues = null;
            byte[] result = null;
            /* scope = TOC, get TOC id from cloud */
            Task.Run(async () =>
            {
                // Runs first so that GetNextCFGValuesID below formats a current manufacturer code.
                await ObtainManufacturerIdAsync();

                var tokenScopeKeyValue = GenerateSearchCloudScopeKeyByScope(scope);

                // Uses one record even if several match the token. GetAllConfigurationDataByScope
                // reads all of them.
                var configObject = await m_DataManager.GetCloudDataConfigurationByScopeAsync(tokenScopeKeyValue);


                if (configObject != null)
                {
                    int CFGValuesId = configObject.id;
                    string CFGKeyform = GetNextCFGValuesID();

                    var id = CFGValuesId.ToString();
                    var key = GenerateCloudScopeKey(id, scope);

                    // For scope record id 42 the data lives under "values:Configuration Data:42".
                    var searchcloudscopevalueid = $"values:{key}";
                    var data = await m_DataManager.GetCloudDataConfigurationByKeyAsync(searchcloudscopevalueid);

                    if (data != null)
                    {
                        var tocVersions = data.objectValue;
                        // -1 means no TOCVersion entry was found, which leaves the result null. A
                        // TOCVersion that fails to parse becomes 0, TryParse's failure value, and
                        // still reaches the comparison.
                        double version = -1;

                        foreach (KeyValuePair<string, object> entry in tocVersions)
                        {
                            if (entry.Key == "TOCVersion")
                            {
                                double.TryParse(entry.Value.ToString(), out version);
                                break;
                            }
                        }

                        if (version != -1)
                        {
                            // With key "05.03.0012.7.CFG" the first two fields give 5 and 3, so
                            // only a TOCVersion of 503 passes.
                            var CFGKeypair = CFGKeyform.Split('.');

                            /* note opposite */
                            var CFGKeySetYear = int.Parse(CFGKeypair[0]);
                            var CFGKeySetWeek = int.Parse(CFGKeypair[1]);

                            /* return scope values we should have obtained from cloud */
                            if (version == (CFGKeySetYear * 100 + CFGKeySetWeek))
                            {
                                // Only the FrontBundle and Version entries go into the single-row
                                // table that becomes the returned XML bytes.
                                var tableOfContents = new Dictionary<object, object>();
                                tableOfContents["FrontBundle"] = tocVersions["FrontBundle"];
                                tableOfContents["Version"] = tocVersions["Version"];

                                var tableofContentsList = new List<Dictionary<object, object>>();

                                tableofContentsList.Add(tableOfContents);
                                result = XMLDocToByte(Utils.GetPropertiesXMLDocument(tableofContentsList));
                            }
                        }
                    }
                }
            }).GetAwaiter().GetResult();
            // Assigned after the blocking wait, because an out parameter cannot be written from
            // inside the lambda.
            scopeValues = result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void GetAllConfigurationDataByScope(string scope, out List<byte[]> scopeValues, out List<int> ids, out List<DateTime> lastMods)
        {

            scopeValues = null;
            ids = null;
            lastMods = null;

            // Locals collect the results because out parameters cannot be captured by the lambda.
            // They stay null when the search returns null, and become empty lists when records
            // exist but none qualify.
            List<byte[]> resultValues = null;
            List<int> resultIds = null;
            List<DateTime> resultLastMods = null;

            /* scope = TOC, get TOC id from cloud */
            Task.Run(async () =>
            {
                await ObtainManufacturerIdAsync();

                var tokenScopeKeyValue = GenerateSearchCloudScopeKeyByScope(scope);

                var configObjects = await m_DataManager.GetCloudDataConfigurationsByScopeAsync(tokenScopeKeyValue);

                if (configObjects != null)
                {
                    resultValues = new List<byte[]>();
                    resultIds = new List<int>();
                    resultLastMods = new List<DateTime>();

                    // Sorting by id ascending makes the output order follow record ids rather than
                    // search order, and so does the order of the CfgScopeValues that callers build
                    // from it.
                    configObjects.Sort(delegate (Entry x, Entry y)
                    {
                        return x.id.CompareTo(y.id);
                    });

                    foreach (var configObject in configObjects)
                    {
                        int CFGValuesId = configObject.id;
                        string CFGKeyform = GetNextCFGValuesID();

                        var id = CFGValuesId.ToString();
                        var key = GenerateCloudScopeKey(id, scope);

                        var searchcloudscopevalueid = $"values:{key}";
                        // Each scope record needs its own values lookup after the search, so a
                        // scope with n records costs n more cloud calls.
                        var data = await m_DataManager.GetCloudDataConfigurationByKeyAsync(searchcloudscopevalueid);

                        if (data != null)
                        {
                            // The id and date are added together with each value, so the three
                            // lists line up by index.

                            System.Collections.Generic.List<Dictionary<object, object>> tableofContentsList;

                            // A TOC record passes only when its TOCVersion matches the application
                            // version, as in GetConfigurationData. Records that fail are left out
                            // of all three lists.
                            if ((scope == ConfigurationScopeHelper.CONFIG_TOC_SCOPE))
                            {
                                var tocVersions = data.objectValue;
                                double version = -1;

                                foreach (KeyValuePair<string, object> entry in tocVersions)
                                {
                                    if (entry.Key == "TOCVersion")
                                    {
                                        double.TryParse(entry.Value.ToString(), out version);
                                        break;
                                    }
                                }

                                if (version != -1)
                                {
                                    var CFGKeypair = CFGKeyform.Split('.');

                                    /* note opposite */
                                    var CFGKeySetYear = int.Parse(CFGKeypair[0]);
                                    var CFGKeySetWeek = int.Parse(CFGKeypair[1]);

                                    /* return scope values we should have obtained from cloud */
                                    if (version == (CFGKeySetYear * 100 + CFGKeySetWeek))
                                    {
                                        var tableOfContents = new Dictionary<object, object>();
                                        tableOfContents["FrontBundle"] = tocVersions["FrontBundle"];
                                        tableOfContents["Version"] = tocVersions["Version"];

                                        tableofContentsList = new System.Collections.Generic.List<Dictionary<object, object>>();

                                        tableofContentsList.Add(tableOfContents);
                                        resultValues.Add(XMLDocToByte(Utils.GetPropertiesXMLDocument(tableofContentsList)));
                                        resultIds.Add(CFGValuesId);
                                        resultLastMods.Add(data.dateSaved);
                                    }
                                }
                                // continue skips the generic XML path below, which would otherwise
                                // add the record a second time.
                                continue;
                            }
                            else if ((scope == ConfigurationScopeHelper.CONFIG_SIG_SCOPE))
                            {
                                var signature = data.objectValue;
                                byte[] signatureByteArr = null;

                                foreach (KeyValuePair<string, object> entry in signature)
                                {
                                    if (entry.Key == "Signature")
                                    {
                                        // Convert.FromBase64String throws FormatException on text
                                        // that is not Base64, and the exception ends the whole
                                        // read for the caller. A record without a Signature entry
                                        // is simply left out.
                                        signatureByteArr = Convert.FromBase64String(entry.Value.ToString());
                                        break;
                                    }
                                }

                                if (signatureByteArr != null)
                                {
                                    resultValues.Add(signatureByteArr);
                                    resultIds.Add(CFGValuesId);
                                    resultLastMods.Add(data.dateSaved);
                                }
                                continue;
                            }
                            // Any other scope treats the text of the stored value as XML, reads
                            // its properties, and writes them back through XMLDocToByte, so each
                            // returned value has the CONFIGURATION root.
                            var xmlDoc = ByteToXMLDoc(System.Text.Encoding.UTF8.GetBytes(data.objectValue.ToString()));
                            tableofContentsList = Utils.GetPropertiesXMLDocument(xmlDoc);
                            resultValues.Add(XMLDocToByte(Utils.GetPropertiesXMLDocument(tableofContentsList)));
                            resultIds.Add(CFGValuesId);
                            resultLastMods.Add(data.dateSaved);
                        }
                    }
                }
            }).GetAwaiter().GetResult();

            // Copied out only after the wait, for the same out-parameter reason as in
            // GetConfigurationData.
            scopeValues = resultValues;
            ids = resultIds;
            lastMods = resultLastMods;
        }

        /// <summary>
        /// The scopes the configuration holds: each scope record's values name its scope
        /// ("scope":"name"); a scope of several records is named once.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal List<string> GetConfigurationScopes()
        {
            return Task.Run(async () =>
            {
                // The token stops right after the opening quote of the value, so it is the part
                // shared by every token that GenerateSearchCloudScopeKeyByScope builds.
                var configObjects = await m_DataManager.GetCloudDataConfigurationsByScopeAsync("\"scope\":\"");
                // Records without a "scope" entry are dropped. Distinct keeps the first appearance
                // of each name, in search order.
                return configObjects.Where(c => c.objectValue.ContainsKey("scope")).Select(c => c.objectValue["scope"].ToString()).Distinct().ToList();
            }).GetAwaiter().GetResult();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void UpdateConfigurrationDataByIdAsync(int id, byte[] scopeValues)
        {
            // Id 0 passes. Only negative ids and null values are refused, with an error log and no
            // cloud call.
            if ((id <= -1) || (scopeValues == null))
            {
                LogManager.GetLogger(typeof(NoahCloudCfgDatabaseAccesslayer)).Error("UpdateConfigurrationDataAsync for cloud received bad values or a negative id.");
                return;
            }
            Task.Run(async () =>
            {
                var tokenScopeIDvalue = GenerateSearchCloudScopeKeyByID(id.ToString());
                var searchCloudScopeIDvalue = $"scope:{tokenScopeIDvalue}";
                var entry = await m_DataManager.GetCloudDataConfigurationByKeyAsync(searchCloudScopeIDvalue);
                // The id is that of the scope record (see GetAllConfigurationDataByScope); it names
                // the scope, the values record found above does not.
                var scopeEntry = await m_DataManager.GetCloudDataConfigurationByIdAsync(id.ToString());

                // If either lookup finds nothing, nothing is deleted or written.
                if (entry != null && scopeEntry != null)
                {
                    // The update is a delete of the values followed by a fresh put under the same
                    // scope, which writes them again for the scope's first record. If that is
                    // another record whose values exist, nothing is written.
                    await m_DataManager.DeleteConfigurationByKeyAsync(searchCloudScopeIDvalue);
                    // The put runs synchronously inside this task, so the delete above has
                    // finished before the put checks for existing values.
                    PutConfigurationdataByScopeAsync(scopeEntry.objectValue["scope"].ToString(), scopeValues);
                }
            }).GetAwaiter().GetResult();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void PutConfigurationdataByScopeAsync(string scope, byte[] scopeValue)
        {
            Task.Run(async () =>
            {
                var tokenScopeKeyValue = GenerateSearchCloudScopeKeyByScope(scope);

                var configObject = await m_DataManager.GetCloudDataConfigurationByScopeAsync(tokenScopeKeyValue);

                // Nothing is written when no scope record matches. The scope record must already
                // exist, because its id keys the values.
                if (configObject != null)
                {
                    // Resolved only after the scope record is found, because the JSON path below
                    // embeds manufacturerCode in the stored text.
                    await ObtainManufacturerIdAsync();

                    int CFGValuesId = configObject.id;
                    string CFGKeyform = GetNextCFGValuesID();

                    var id = CFGValuesId.ToString();
                    var key = GenerateCloudScopeKey(id, scope);

                    var searchcloudscopevalueid = $"values:{key}";
                    var data = await m_DataManager.GetCloudDataConfigurationByKeyAsync(searchcloudscopevalueid);

                    // Existing values are never overwritten, so an update must delete them first,
                    // as UpdateConfigurrationDataByIdAsync does.
                    if (data == null)
                    {
                        Dictionary<string, object> records = new Dictionary<string, object>();
                        string strScopeValue;

                        // Short signature payloads under 200 bytes are also stored Base64-encoded under
                        // "Signature". Longer ones go through the JSON insertion path.
                        if ((scope == ConfigurationScopeHelper.CONFIG_SIG_SCOPE) && (scopeValue.Length < 200))
                        {
                            // Besides the Base64 copy, the raw bytes are also kept as UTF-8 text
                            // under the scope name.
                            strScopeValue = System.Text.Encoding.UTF8.GetString(scopeValue);
                            records["Signature"] = Convert.ToBase64String(scopeValue);
                        }
                        else
                        {
                            // Assumes the text is a JSON object whose first and last characters
                            // are its braces. Example: {"a":"1"} for scope X and manufacturer 7
                            // becomes {"scope":"X","a":"1"} and then
                            // {"scope":"X","a":"1","ManufacturerId":"7"}. If manufacturerCode is
                            // still -1, the id is written as "-1".
                            strScopeValue = System.Text.Encoding.UTF8.GetString(scopeValue).Insert(1, "\"scope\":\"" + scope + "\",");
                            strScopeValue = strScopeValue.Insert(strScopeValue.Length - 1, ",\"ManufacturerId\":\"" + manufacturerCode + "\"");
                        }
                        records[scope] = strScopeValue;
                        // The record is created under "Configuration Data:{id}", the key the
                        // values search looked up without its "values:" prefix.
                        await m_DataManager.CreateConfigurationRecordAsync(key, records);
                    }
                }
            }).GetAwaiter().GetResult();

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void GetConfigurationData(string dataType, int key1, int key2, out byte[] data)
        {
            data = null;
            byte[] result = null;
            Task.Run(async () =>
            {
                await ObtainManufacturerIdAsync();

                var key = GenerateCloudDataTypeKey(dataType, key1, key2);

                // For Type, 3, 7 the search token is search:"Type:3:7", quotes included.
                var searchcloudscopeid = $"search:{key}";
                var configObject = await m_DataManager.GetCloudDataConfigurationByScopeAsync(searchcloudscopeid);


                if (configObject != null)
                {
                    // The found record's objectType is then used, with a "values:" prefix, as the
                    // key of the values record.
                    var cloudConfigDataType = configObject.objectType;

                    if (cloudConfigDataType != null)
                    {
                        var searchcloudscopevalueid = $"values:{cloudConfigDataType}";
                        var datainserted = await m_DataManager.GetCloudDataConfigurationByKeyAsync(searchcloudscopevalueid);

                        if (datainserted != null)
                        {
                            // Returns the UTF-8 bytes of the values object's text form. data stays
                            // null when either lookup finds nothing.
                            result = Encoding.UTF8.GetBytes(datainserted.objectValue.ToString());
                        }
                    }
                }
            }).GetAwaiter().GetResult();
            data = result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void PutConfigurationDataAsync(string dataType, int key1, int key2, byte[] data)
        {
            Task.Run(async () =>
            {
                await ObtainManufacturerIdAsync();

                var key = GenerateCloudDataTypeKey(dataType, key1, key2);

                var searchcloudscopeid = $"search:{key}";
                var configObject = await m_DataManager.GetCloudDataConfigurationByScopeAsync(searchcloudscopeid);

                // Writes only when no record matches the key, so this call never replaces existing
                // data for a type and key pair.
                if (configObject == null)
                {
                    // Same text as key above. The record is stored under the quoted key that
                    // GetConfigurationData and DeleteConfigurationDataAsync also build.
                    var keyValueInt = GenerateCloudDataTypeKey(dataType, key1, key2);

                    Dictionary<string, object> records = new Dictionary<string, object>();
                    string value = Encoding.UTF8.GetString(data);
                    // The bytes are stored as UTF-8 text under a single entry named after the data
                    // type.
                    records[dataType] = value;

                    await m_DataManager.CreateConfigurationRecordAsync(keyValueInt, records);
                }
            }).GetAwaiter().GetResult();
        }

        #endregion public methods

        #region track config changes

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InsertPropertyIntoDb(string scope, string property, string value)
        {
            Task.Run(async () =>
           {
               // The record id is whatever follows the first colon of scope, once punctuation has
               // been stripped.
               var id = ParseKeyForId(scope);
               var cloudConfigKey = await m_DataManager.GetCloudDataConfigurationByIdAsync(id);

               if (cloudConfigKey != null)
               {
                   // The values record is addressed by the key of the record found by id, with a
                   // "values:" prefix.
                   var keyValue = $"values:{cloudConfigKey.key}";
                   var values = await m_DataManager.GetCloudDataConfigurationByKeyAsync(keyValue);

                   // The stored text is read as UTF-8 bytes here, matching ByteToXMLDoc. A parse
                   // failure falls back to a document holding only a declaration.
                   var xmlDoc = ByteToXMLDoc(Encoding.UTF8.GetBytes(values.objectValue[scope].ToString()));
                   // Sets the property as an attribute on the element named by scope under the
                   // CONFIGURATION root, replacing any attribute with the same name.
                   xmlDoc = AddPropertyToXMLDoc(xmlDoc, scope, property, value);

                   var valuesToInsert = new Dictionary<string, object>();
                   valuesToInsert[scope] = Encoding.ASCII.GetString(XMLDocToByte(xmlDoc));

                   // Written back under the same key, as one entry holding the updated XML text.
                   await m_DataManager.CreateConfigurationRecordAsync(cloudConfigKey.key, valuesToInsert);
               }
           }).GetAwaiter().GetResult();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private byte[] XMLDocToByte(XmlDocument doc)
        {
            byte[] returnvalues = null;
            // A null document gives null bytes.
            if (doc == null) { return returnvalues; }
            System.Xml.XmlNode decl;
            decl = doc.CreateNode(XmlNodeType.XmlDeclaration, "", "");

            XmlElement parentNode;
            parentNode = doc.CreateElement(XMLTags.CONFIGURATION);

            // The declaration (1.0, UTF-8, standalone) goes before the root: a declaration node takes no inner XML.
            decl = doc.CreateXmlDeclaration("1.0", "UTF-8", "yes");
            doc.InsertBefore(decl, doc.DocumentElement);

            // Moves the children of whatever root the document had into a new CONFIGURATION
            // element, so the old root's name and attributes do not carry over.
            parentNode.InnerXml = doc.DocumentElement.InnerXml;
            doc.RemoveAll();
            doc.AppendChild(parentNode);
            returnvalues = Encoding.ASCII.GetBytes(doc.OuterXml);

            return returnvalues;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private XmlDocument ByteToXMLDoc(byte[] ScopeValues)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs or entities referenced by the text are not fetched
            // while loading.
            doc.XmlResolver = null;
            try
            {
                // The bytes are read as UTF-8, matching how callers turn stored text into bytes.
                doc.LoadXml(Encoding.UTF8.GetString(ScopeValues));
            }
            catch
            {/* recreate XML if it somehow got corrupted */
                // On a parse error the document is rebuilt from scratch. The CONFIGURATION element
                // created here is never attached, so the returned document has no root element,
                // and any error during the rebuild is only written to the console.
                try
                {
                    XmlNode decl;
                    decl = doc.CreateNode(XmlNodeType.XmlDeclaration, "", "");

                    XmlElement parentNode;
                    parentNode = doc.CreateElement(XMLTags.CONFIGURATION);

                    decl.InnerXml = XMLTags.XMLDECLARATION + "' standalone='yes'?";
                    doc.AppendChild(decl);
                }
                catch (Exception ex) { Console.WriteLine(ex.Message); }
            }
            return doc;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private XmlDocument AddPropertyToXMLDoc(XmlDocument doc, string scope, string property, string value)
        {
            XmlNode decl;
            decl = doc.CreateNode(XmlNodeType.XmlDeclaration, "", "");

            XmlElement parentNode;
            // Reuses an existing CONFIGURATION root and scope element when present, so repeated
            // calls add attributes to one element instead of creating new ones.
            XmlElement existingparentNode = (XmlElement)doc.SelectSingleNode("/" + XMLTags.CONFIGURATION);
            if (existingparentNode != null)
            {
                parentNode = existingparentNode;
            }
            else
            {
                parentNode = doc.CreateElement(XMLTags.CONFIGURATION);
            }

            XmlElement keyNode;
            XmlElement existingKeyNode = (XmlElement)doc.SelectSingleNode("/" + XMLTags.CONFIGURATION + "/" + scope);
            if (existingKeyNode != null)
            {
                keyNode = existingKeyNode;
            }
            else
            {
                // scope becomes an element name here and an XPath step above, so it must be a
                // valid XML name.
                keyNode = doc.CreateElement(scope);
            }

            decl.InnerXml = XMLTags.XMLDECLARATION + "' standalone='yes'?";
            doc.AppendChild(decl);
            // Example: scope Printer, property Color and value Red on an empty document give a
            // CONFIGURATION root holding <Printer Color="Red"/>.
            keyNode.SetAttribute(property, value);
            doc.AppendChild(parentNode);
            // AppendChild on a node already in the tree moves it, so reused nodes end up last
            // rather than duplicated.
            parentNode.AppendChild(keyNode);
            return doc;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void PutConfigurationDataAsync(string scope, string property, string value)
        {
            // An unknown scope name returns quietly with nothing written.
            var scopeValue = ScopeValues.FindScope(scope);
            if (scopeValue == null)
            {
                return;
            }
            // InsertPropertyIntoDb blocks on its own cloud task, so this call returns only after
            // the write.
            Task.Run(() => { InsertPropertyIntoDb(scopeValue.Value, property, value); }).GetAwaiter().GetResult();
        }
        #endregion track config changes
    }
}
