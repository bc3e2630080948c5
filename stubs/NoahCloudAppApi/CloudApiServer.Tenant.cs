// Stand-in for the maker's cloud app REST API, its tenant-wide part: the global lists and files,
// manufacturer setups, app permissions, tenant metadata, configuration records, the activity log,
// event subscriptions, the portals and limits the tenant is given, login validation and log off.
// Everything is kept in memory as it is put.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NoahCloudAppApi
{
    public partial class CloudApiServer
    {
        readonly Dictionary<string, List<JObject>> globalLists = new Dictionary<string, List<JObject>>();
        readonly List<JObject> globalFiles = new List<JObject>();
        readonly List<JObject> portals = new List<JObject>();
        readonly List<JObject> manufacturerSetups = new List<JObject>();
        readonly SortedDictionary<int, JObject> appPermissions = new SortedDictionary<int, JObject>();
        readonly List<JObject> tenantMetadata = new List<JObject>();
        readonly List<JObject> configurations = new List<JObject>();
        readonly List<JObject> eventSubscriptions = new List<JObject>();
        readonly Dictionary<string, string> passwordHashes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        JObject blobSizeLimits;
        int globalSettingsVersion = 1;
        int nextConfigurationId;

        /// <summary>
        /// The access token of the request being handled.
        /// </summary>
        string HttpContextToken;

        /// <summary>
        /// The activity log records put (the HIPAA log), oldest first.
        /// </summary>
        public List<JObject> ActivityLogs { get; } = new List<JObject>();

        /// <summary>
        /// An entry of a global list (actionCategories, dataTypes, moduleCategories, protocols);
        /// each change raises the global settings version.
        /// </summary>
        public void AddGlobalListItem(string list, int code, string name, params int[] formats)
        {
            lock (sync)
            {
                if (!globalLists.ContainsKey(list)) globalLists[list] = new List<JObject>();
                globalLists[list].Add(new JObject { ["Code"] = code, ["Name"] = name, ["Formats"] = new JArray(formats) });
                globalSettingsVersion++;
            }
        }

        /// <summary>
        /// A file for all tenants (0 the Noah JSON, 1 the Noah DTA file) in a version.
        /// </summary>
        public void AddGlobalFile(int fileType, int version, byte[] data)
        {
            lock (sync) { globalFiles.Add(new JObject { ["FileType"] = fileType, ["Version"] = version, ["Data"] = data }); }
        }

        /// <summary>
        /// A configuration record the tenant was given (e.g. the table of contents); its id.
        /// </summary>
        public int AddConfiguration(string key, string valuesJson)
        {
            lock (sync)
            {
                var record = new JObject { ["Id"] = ++nextConfigurationId, ["Key"] = key, ["ObjectType"] = key, ["ObjectValue"] = JObject.Parse(valuesJson), ["DateSaved"] = DateTime.Now };
                configurations.Add(record);
                return (int)record["Id"];
            }
        }

        public void AddPortal(string name, string url)
        {
            lock (sync) { portals.Add(new JObject { ["Name"] = name, ["Url"] = url }); }
        }

        public void SetBlobSizeLimits(long size, int transfersPerMonth)
        {
            lock (sync) { blobSizeLimits = new JObject { ["Size"] = size, ["TransfersPerMonth"] = transfersPerMonth }; }
        }

        /// <summary>
        /// The password of a user, kept as the identity provider keeps it: its SHA-256 hash.
        /// </summary>
        public void SetPassword(string userName, string password)
        {
            lock (sync) { passwordHashes[userName] = Convert.ToBase64String(Hash(password)); }
        }

        static byte[] Hash(string password)
        {
            using (var sha = SHA256.Create()) return sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? ""));
        }

        Reply RouteTenant(string method, string[] p, string route, System.Collections.Specialized.NameValueCollection q, JObject input, string body, Guid userGuid, int skip, int take)
        {
            if (method == "GET" && p.Length == 3 && p[0] == "metadata" && !Guid.TryParse(p[1], out _))
            {
                return Found(tenantMetadata.FirstOrDefault(m => (string)m["Context"] == Uri.UnescapeDataString(p[1]) && (string)m["Name"] == Uri.UnescapeDataString(p[2])));
            }
            if (method == "GET" && p.Length == 2 && p[0] == "noahGlobalSettings" && p[1] != "version")
            {
                if (p[1] == "manufacturers") return Page(manufacturers.Select(m => new JObject { ["Code"] = m["Code"], ["Name"] = m["Name"] }), skip, take);
                return Page(globalLists.TryGetValue(p[1], out List<JObject> list) ? list : new List<JObject>(), skip, take);
            }
            switch (method + " " + route)
            {
                case "GET noahGlobalSettings/version": return new Reply(200, globalSettingsVersion);
                case "GET noahGlobalFiles/#/latest":
                    return Found(globalFiles.Where(f => (int)f["FileType"] == int.Parse(p[1])).OrderByDescending(f => (int)f["Version"]).FirstOrDefault());
                case "GET version":
                    // SoftwareRevision is the version of the assembly this stub is built into, so
                    // it says nothing about the revision of a deployed cloud API.
                    return new Reply(200, new JObject { ["Name"] = "NoahCloudAppApi", ["SoftwareRevision"] = typeof(CloudApiServer).Assembly.GetName().Version.ToString() });
                case "GET configuration/blobSizeLimits": return Found(blobSizeLimits);
                case "GET portals": return new Reply(200, new JArray(portals));

                case "GET manufacturers/code/#/setups":
                    var keys = q.GetValues("keys");
                    return Page(manufacturerSetups.Where(s => (int)s["ManufacturerCode"] == int.Parse(p[2]) && (keys == null || keys.Contains((string)s["Key"]))), skip, q["take"] == null ? int.MaxValue : take);
                case "GET manufacturers/code/#/setups/keys":
                    return new Reply(200, new JArray(manufacturerSetups.Where(s => (int)s["ManufacturerCode"] == int.Parse(p[2])).Select(s => s["Key"])));
                case "PUT manufacturers/code/#/setups":
                    if (!manufacturers.Any(m => (int)m["Code"] == int.Parse(p[2]))) return new Reply(404);
                    manufacturerSetups.RemoveAll(s => (int)s["ManufacturerCode"] == int.Parse(p[2]) && (string)s["Key"] == (string)input["Key"]);
                    input["ManufacturerCode"] = int.Parse(p[2]);
                    manufacturerSetups.Add(input);
                    return new Reply(200, input);

                case "GET appPermissions": return Page(appPermissions.Values, skip, take);
                case "PUT appPermissions/legacy/#":
                    input["LegacyId"] = int.Parse(p[2]);
                    appPermissions[int.Parse(p[2])] = input;
                    return new Reply(200, input);
                case "DELETE appPermissions/legacy/#": return new Reply(appPermissions.Remove(int.Parse(p[2])) ? 204 : 404);

                case "GET metadata/@": return Found(tenantMetadata.FirstOrDefault(m => (Guid)m["Id"] == Guid.Parse(p[1])));
                case "POST metadata":
                    if (tenantMetadata.Any(m => (string)m["Context"] == (string)input["Context"] && (string)m["Name"] == (string)input["Name"])) return new Reply(409);
                    input["Id"] = Guid.NewGuid();
                    tenantMetadata.Add(input);
                    return new Reply(200, input);
                case "PUT metadata/@": return Update(tenantMetadata.FirstOrDefault(m => (Guid)m["Id"] == Guid.Parse(p[1])), input);
                case "DELETE metadata/@": return new Reply(tenantMetadata.RemoveAll(m => (Guid)m["Id"] == Guid.Parse(p[1])) == 0 ? 404 : 204);

                case "GET configurations": return Page(SearchConfigurations(q["search"] ?? ""), skip, take);
                case "POST configurations":
                    // A key that is stored already gets the new values (its id stays).
                    JObject record = configurations.FirstOrDefault(c => (string)c["Key"] == (string)input["Key"]);
                    if (record == null)
                    {
                        record = new JObject { ["Id"] = ++nextConfigurationId, ["Key"] = input["Key"], ["ObjectType"] = input["Key"] };
                        configurations.Add(record);
                    }
                    record["ObjectValue"] = input["ObjectValue"];
                    record["DateSaved"] = DateTime.Now;
                    return new Reply(200, record);
                case "DELETE configurations":
                    string key = Unprefixed(q["key"] ?? "");
                    return new Reply(configurations.RemoveAll(c => (string)c["Key"] == key) == 0 ? 404 : 204);

                case "POST activityLogs":
                    ActivityLogs.Add(input);
                    return new Reply(200, input);
                case "GET activityLogs": return Page(ActivityLogs, skip, take);
                // The cloud records every activity put to it.
                case "GET activityLogs/capabilities": return new Reply(200, 1);

                case "GET eventSubscriptions": return new Reply(200, new JArray(eventSubscriptions.Where(e => (Guid)e["UserGuid"] == userGuid)));
                case "POST eventSubscriptions":
                    input["Id"] = Guid.NewGuid();
                    input["UserGuid"] = userGuid;
                    eventSubscriptions.Add(input);
                    return new Reply(200, input);

                case "POST users/validateLogin":
                    byte[] hash = input["PasswordHash"]?.Type == JTokenType.String ? Convert.FromBase64String((string)input["PasswordHash"]) : null;
                    return new Reply(200, (Guid)input["TenantId"] == tenantId && hash != null && passwordHashes.TryGetValue((string)input["UserName"] ?? "", out string known) && known == Convert.ToBase64String(hash));
                case "POST connect/logoff":
                    accessTokens.Remove(HttpContextToken);
                    return new Reply(204);
            }
            return null;
        }

        /// <summary>
        /// A search names a record by id ("id:5"), by key ("values:", "scope:" or "search:" and the
        /// key), or else is text the record's values hold (e.g. "scope":"TOC").
        /// </summary>
        IEnumerable<JObject> SearchConfigurations(string search)
        {
            if (search.StartsWith("id:")) return configurations.Where(c => (string)c["Id"] == search.Substring(3));
            string key = Unprefixed(search);
            if (key != search) return configurations.Where(c => (string)c["Key"] == key);
            return configurations.Where(c => c["ObjectValue"].ToString(Formatting.None).Contains(search));
        }

        static string Unprefixed(string key)
        {
            foreach (string prefix in new[] { "values:", "scope:", "search:" })
                if (key.StartsWith(prefix)) return key.Substring(prefix.Length);
            return key;
        }
    }
}
