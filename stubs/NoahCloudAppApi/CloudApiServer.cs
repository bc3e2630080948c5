// Stand-in for the maker's cloud app REST API and its identity provider: an HttpListener that
// signs clients in (OAuth2 client credentials / refresh token) and keeps patients, sessions,
// actions, fast views, unbound actions, archived copies of both, setups, users and their metadata in memory. Only the routes the cloud
// database layer (020) calls are served.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NoahCloudAppApi
{
    public partial class CloudApiServer : IDisposable
    {
        class Client { public string Secret; public Guid UserGuid; }

        class Reply
        {
            public int Status;
            public object Body;
            public Reply(int status, object body = null) { Status = status; Body = body; }
        }

        readonly object sync = new object();
        readonly Guid tenantId = Guid.NewGuid();
        readonly Dictionary<string, Client> clients = new Dictionary<string, Client>();
        readonly Dictionary<string, string> refreshTokens = new Dictionary<string, string>();
        readonly Dictionary<string, Guid> accessTokens = new Dictionary<string, Guid>();
        readonly List<JObject> users = new List<JObject>();
        readonly List<JObject> manufacturers = new List<JObject>();
        readonly Dictionary<int, bool> fastViews = new Dictionary<int, bool>();
        readonly SortedDictionary<int, JObject> patients = new SortedDictionary<int, JObject>();
        readonly SortedDictionary<int, JObject> sessions = new SortedDictionary<int, JObject>();
        readonly SortedDictionary<int, JObject> actions = new SortedDictionary<int, JObject>();
        readonly Dictionary<int, JObject> previews = new Dictionary<int, JObject>();
        readonly SortedDictionary<int, JObject> unbound = new SortedDictionary<int, JObject>();
        // Archived copies of actions and unbound actions, each under an id of its own; "ArchivedFrom"
        // names the action it was archived from.
        readonly SortedDictionary<int, JObject> archived = new SortedDictionary<int, JObject>();
        readonly SortedDictionary<int, JObject> archivedUnbound = new SortedDictionary<int, JObject>();
        readonly List<JObject> setups = new List<JObject>();
        readonly List<JObject> identifications = new List<JObject>();
        readonly List<JObject> userMetadata = new List<JObject>();
        readonly List<JObject> patientMetadata = new List<JObject>();
        readonly Dictionary<int, int> moduleGroups = new Dictionary<int, int>();
        int nextId = 1000;
        HttpListener listener;
        Thread thread;

        /// <summary>
        /// Every request that reached the API (method and path), for the tests.
        /// </summary>
        public List<string> Requests { get; } = new List<string>();

        /// <summary>
        /// A client and the user it signs in as; role 0 is a user, 1 an administrator (the default).
        /// </summary>
        public void AddClient(string clientId, string secret, string userName, int role = 1)
        {
            lock (sync)
            {
                JObject user = NewUser(userName, userName.Substring(0, Math.Min(3, userName.Length)).ToUpperInvariant(), role);
                clients[clientId] = new Client { Secret = secret, UserGuid = (Guid)user["Guid"] };
            }
        }

        /// <summary>
        /// A refresh token that signs in as the user of the client.
        /// </summary>
        public void AddRefreshToken(string refreshToken, string clientId)
        {
            lock (sync) { refreshTokens[refreshToken] = clientId; }
        }

        public void AddManufacturer(int code, string name)
        {
            lock (sync) { manufacturers.Add(new JObject { ["Guid"] = Guid.NewGuid(), ["Code"] = code, ["Name"] = name }); globalSettingsVersion++; }
        }

        /// <summary>
        /// The module group (company) a module belongs to; a module not named is its own group.
        /// </summary>
        public void SetModuleGroup(int moduleId, int moduleGroup)
        {
            lock (sync) { moduleGroups[moduleId] = moduleGroup; }
        }

        public void SetFastView(int typeId, bool enabled)
        {
            lock (sync) { fastViews[typeId] = enabled; }
        }

        public void Start(string prefix)
        {
            listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        public void Dispose()
        {
            try { listener?.Stop(); listener?.Close(); } catch (ObjectDisposedException) { }
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            Reply reply;
            try
            {
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                string path = context.Request.Url.AbsolutePath.Trim('/');
                var query = HttpUtility.ParseQueryString(context.Request.Url.Query);
                lock (sync)
                {
                    if (path == "connect/token" && context.Request.HttpMethod == "POST")
                    {
                        reply = Token(HttpUtility.ParseQueryString(body));
                    }
                    else if (!accessTokens.TryGetValue((context.Request.Headers["Authorization"] ?? "").Replace("Bearer ", ""), out Guid userGuid))
                    {
                        // This 401 carries no WWW-Authenticate header, which HTTP requires of a
                        // server that answers 401.
                        reply = new Reply(401);
                    }
                    else
                    {
                        Requests.Add(context.Request.HttpMethod + " " + path);
                        HttpContextETag = context.Request.Headers["If-Match"];
                        HttpContextToken = (context.Request.Headers["Authorization"] ?? "").Replace("Bearer ", "");
                        reply = Route(context.Request.HttpMethod, path.Split('/'), query, body, userGuid);
                    }
                }
            }
            catch (Exception e)
            {
                reply = new Reply(400, e.Message);
            }
            context.Response.StatusCode = reply.Status;
            if (reply.Body != null)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply.Body));
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            context.Response.Close();
        }

        Reply Token(System.Collections.Specialized.NameValueCollection form)
        {
            string clientId = form["client_id"];
            bool valid = form["grant_type"] == "client_credentials"
                ? clientId != null && clients.TryGetValue(clientId, out Client c) && c.Secret == form["client_secret"]
                : form["grant_type"] == "refresh_token" && form["refresh_token"] != null && refreshTokens.TryGetValue(form["refresh_token"], out string owner) && owner == clientId;
            if (!valid || !clients.ContainsKey(clientId))
            {
                // This stub answers invalid_client to an unknown refresh token, or to one that
                // belongs to another client, where an OAuth2 server answers invalid_grant. It also
                // grants a refresh without checking the client secret, which an OAuth2 server
                // checks for a client that has one.
                return new Reply(400, new JObject { ["error"] = "invalid_client" });
            }
            string token = Guid.NewGuid().ToString("N");
            accessTokens[token] = clients[clientId].UserGuid;
            // expires_in says 3600 seconds, but nothing here drops a token by age. Only a log off
            // removes it, so a token stays valid as long as this server runs.
            return new Reply(200, new JObject { ["access_token"] = token, ["token_type"] = "Bearer", ["expires_in"] = 3600 });
        }

        Reply Route(string method, string[] p, System.Collections.Specialized.NameValueCollection q, string body, Guid userGuid)
        {
            JObject input = body.StartsWith("{") ? JObject.Parse(body) : null;
            int skip = int.Parse(q["skip"] ?? "0"), take = int.Parse(q["take"] ?? "100");
            string route = string.Join("/", p.Select(s => int.TryParse(s, out _) ? "#" : Guid.TryParse(s, out _) ? "@" : s));
            if (method == "GET" && p.Length == 6 && p[0] == "users" && p[1] == "legacy" && p[3] == "metadata")
            {
                return Found(UserMetadata(u => (int)u["LegacyId"] == int.Parse(p[2]), Uri.UnescapeDataString(p[4]), Uri.UnescapeDataString(p[5])));
            }
            if (method == "GET" && p.Length == 6 && p[0] == "patients" && p[1] == "legacy" && p[3] == "metadata")
            {
                JObject ofPatient = Get(patients, p[2]);
                return Found(ofPatient == null ? null : patientMetadata.FirstOrDefault(m => (Guid)m["PatientGuid"] == (Guid)ofPatient["Guid"] && (string)m["Context"] == Uri.UnescapeDataString(p[4]) && (string)m["Name"] == Uri.UnescapeDataString(p[5])));
            }
            switch (method + " " + route)
            {
                case "GET users/self": return Found(users.FirstOrDefault(u => (Guid)u["Guid"] == userGuid));
                case "GET users": return Page(users, skip, take);
                case "GET users/legacy/#": return Found(users.FirstOrDefault(u => (int)u["LegacyId"] == int.Parse(p[2])));
                case "GET users/legacy/#/userRole":
                    JObject roleOf = users.FirstOrDefault(u => (int)u["LegacyId"] == int.Parse(p[2]));
                    return Found(roleOf == null ? null : new JObject { ["Guid"] = Guid.Empty, ["LegacyId"] = roleOf["NoahRoleId"], ["Name"] = ((NoahRole)(int)roleOf["NoahRoleId"]).ToString(), ["NoahRoleId"] = roleOf["NoahRoleId"] });
                case "POST users":
                    return new Reply(200, NewUser((string)input["UserName"], (string)input["Initials"], (int?)input["NoahRoleId"] ?? 0, input));
                case "GET userRoles/#":
                    int roleId = int.Parse(p[1]);
                    return Found(Enum.IsDefined(typeof(NoahRole), roleId) ? new JObject { ["Guid"] = Guid.Empty, ["LegacyId"] = roleId, ["Name"] = ((NoahRole)roleId).ToString(), ["NoahRoleId"] = roleId } : null);
                case "PUT users/@":
                    return Update(users.FirstOrDefault(u => (Guid)u["Guid"] == Guid.Parse(p[1])), input);
                case "POST users/@/metadata":
                    if (!users.Any(u => (Guid)u["Guid"] == Guid.Parse(p[1]))) return new Reply(404);
                    if (UserMetadata(u => (Guid)u["Guid"] == Guid.Parse(p[1]), (string)input["Context"], (string)input["Name"]) != null) return new Reply(409);
                    input["Id"] = Guid.NewGuid();
                    input["UserGuid"] = Guid.Parse(p[1]);
                    userMetadata.Add(input);
                    return new Reply(200, input);
                case "PUT users/@/metadata/@":
                    return Update(userMetadata.FirstOrDefault(m => (Guid)m["UserGuid"] == Guid.Parse(p[1]) && (Guid)m["Id"] == Guid.Parse(p[3])), input);
                case "DELETE users/@/metadata/@":
                    return new Reply(userMetadata.RemoveAll(m => (Guid)m["UserGuid"] == Guid.Parse(p[1]) && (Guid)m["Id"] == Guid.Parse(p[3])) == 0 ? 404 : 204);

                case "POST patients":
                    int patientId = NewId((int?)input["LegacyId"], patients);
                    input["LegacyId"] = patientId;
                    input["Guid"] = Guid.NewGuid();
                    input["Active"] = true;
                    input["CreateDate"] = DateTime.Now;
                    input["LastModifiedDate"] = DateTime.Now;
                    patients[patientId] = input;
                    return new Reply(200, input);
                case "GET patients/legacy/#": return Found(Get(patients, p[2]));
                case "GET patients/@": return Found(patients.Values.FirstOrDefault(x => (Guid)x["Guid"] == Guid.Parse(p[1])));
                case "PUT patients/legacy/#":
                    input["LastModifiedDate"] = DateTime.Now;
                    return Update(Get(patients, p[2]), input);
                case "DELETE patients/legacy/#":
                    if (!patients.Remove(int.Parse(p[2]))) return new Reply(404);
                    foreach (int s in sessions.Where(x => (int)x.Value["PatientLegacyId"] == int.Parse(p[2])).Select(x => x.Key).ToList()) DeleteSession(s);
                    return new Reply(204);
                case "POST patients/search":
                    // The body is the DataTables query as a JSON string: its text in any of its columns.
                    JObject search = JObject.Parse((string)JToken.Parse(body));
                    string text = (string)search["search"]?["value"] ?? "";
                    var searched = search["columns"].Select(c => (string)c["name"]).ToList();
                    var found = patients.Values.Where(x => text.Length == 0 || searched.Any(c => ((string)x[c] ?? "").IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0));
                    return Page(found, (int?)search["start"] ?? 0, (int?)search["length"] ?? take);
                case "POST patients/advancedSearch":
                    return Page(patients.Values.Where(x => Matches(x, input, "FirstName") && Matches(x, input, "LastName") && Matches(x, input, "PatientNo")), skip, take);
                case "GET patients":
                    var withIdentification = identifications.Where(i => (int)i["ManufacturerCode"] == int.Parse(q["manufacturerCode"]) && (string)i["Identification"] == q["identification"]).Select(i => (Guid)i["PatientGuid"]).ToList();
                    return Page(patients.Values.Where(x => withIdentification.Contains((Guid)x["Guid"])), skip, take);
                case "POST patients/@/identifications":
                    if (!patients.Values.Any(x => (Guid)x["Guid"] == Guid.Parse(p[1]))) return new Reply(404);
                    input["PatientGuid"] = Guid.Parse(p[1]);
                    identifications.Add(input);
                    return new Reply(200, input);
                case "DELETE patients/legacy/#/identifications/#":
                    JObject patientOf = Get(patients, p[2]);
                    int removed = patientOf == null ? 0 : identifications.RemoveAll(i => (Guid)i["PatientGuid"] == (Guid)patientOf["Guid"] && (int)i["ManufacturerCode"] == int.Parse(p[4]) && (string)i["Identification"] == q["identification"]);
                    return new Reply(removed == 0 ? 404 : 204);

                case "POST patients/@/metadata":
                    if (!patients.Values.Any(x => (Guid)x["Guid"] == Guid.Parse(p[1]))) return new Reply(404);
                    input["Id"] = Guid.NewGuid();
                    input["PatientGuid"] = Guid.Parse(p[1]);
                    patientMetadata.Add(input);
                    return new Reply(200, input);
                case "PUT patients/@/metadata/@":
                    return Update(patientMetadata.FirstOrDefault(m => (Guid)m["PatientGuid"] == Guid.Parse(p[1]) && (Guid)m["Id"] == Guid.Parse(p[3])), input);

                case "GET patients/legacy/#/sessions": return Page(sessions.Values.Where(x => (int)x["PatientLegacyId"] == int.Parse(p[2])), skip, take);
                case "POST patients/legacy/#/sessions":
                    JObject owner = Get(patients, p[2]);
                    if (owner == null) return new Reply(404);
                    int sessionId = NewId((int?)input["LegacyId"], sessions);
                    var session = new JObject { ["Guid"] = Guid.NewGuid(), ["LegacyId"] = sessionId, ["PatientGuid"] = owner["Guid"], ["PatientLegacyId"] = owner["LegacyId"], ["CreateDate"] = input["CreateDate"] };
                    sessions[sessionId] = session;
                    return new Reply(200, session);
                case "GET sessions/legacy/#": return Found(Get(sessions, p[2]));
                case "GET sessions/@": return Found(sessions.Values.FirstOrDefault(x => (Guid)x["Guid"] == Guid.Parse(p[1])));
                case "DELETE sessions/legacy/#": return new Reply(DeleteSession(int.Parse(p[2])) ? 204 : 404);

                case "POST actions/legacy":
                    JObject ofSession = Get(sessions, (string)input["SessionLegacyId"]);
                    if (ofSession == null) return new Reply(404);
                    int actionId = NewId((int?)input["LegacyId"], actions);
                    input["LegacyId"] = actionId;
                    input["Guid"] = Guid.NewGuid();
                    input["SessionGuid"] = ofSession["Guid"];
                    input["SessionId"] = ofSession["LegacyId"];
                    input["PatientLegacyId"] = ofSession["PatientLegacyId"];
                    input["LastModifiedDate"] = DateTime.Now;
                    input["ETag"] = Guid.NewGuid().ToString("N");
                    actions[actionId] = input;
                    return new Reply(200, input);
                case "GET actions/legacy/#": return Found(Get(actions, p[2]));
                case "GET actions/@": return Found(actions.Values.FirstOrDefault(x => (Guid)x["Guid"] == Guid.Parse(p[1])));
                case "GET actions": return Page(actions.Values.Where(x => (int)x["ModuleId"] == int.Parse(q["moduleId"])), skip, take);
                case "GET patients/legacy/#/actions":
                    var dataTypes = (q.GetValues("dataTypes") ?? new string[0]).Select(int.Parse).ToList();
                    return Page(actions.Values.Where(x => (int)x["PatientLegacyId"] == int.Parse(p[2]) && (dataTypes.Count == 0 || dataTypes.Contains((int)x["DataTypeCode"]))), skip, take);
                case "PUT actions/legacy/#":
                    JObject current = Get(actions, p[2]);
                    // The If-Match value is compared as plain text with the stored ETag. So "*",
                    // which in HTTP matches any current entity, gets 412 here. The ETag is sent
                    // only in the body, never as a response header as an HTTP server sends it.
                    if (current != null && HttpContextETag != null && HttpContextETag != (string)current["ETag"]) return new Reply(412);
                    Reply updated = Update(current, input);
                    if (current != null) { current["ETag"] = Guid.NewGuid().ToString("N"); current["LastModifiedDate"] = DateTime.Now; }
                    return updated;
                case "DELETE actions/legacy/#":
                    previews.Remove(int.Parse(p[2]));
                    return new Reply(actions.Remove(int.Parse(p[2])) ? 204 : 404);
                case "GET sessions/legacy/#/actions": return Page(actions.Values.Where(x => (int)x["SessionId"] == int.Parse(p[2])), skip, take);
                case "POST actions/legacy/#/archive": return Archive(actions, archived, p[2]);
                case "GET actions/legacy/#/archived": return Page(archived.Values.Where(x => (int)x["ArchivedFrom"] == int.Parse(p[2])), skip, take);
                case "DELETE actions/legacy/#/archived": return RemoveArchived(archived, p[2]);

                case "GET actions/legacy/#/actionPreview": return Found(previews.TryGetValue(int.Parse(p[2]), out JObject preview) ? preview : null);
                case "POST actions/@/actionPreview":
                    JObject previewOf = actions.Values.FirstOrDefault(x => (Guid)x["Guid"] == Guid.Parse(p[1]));
                    if (previewOf == null) return new Reply(404);
                    input["ActionGuid"] = previewOf["Guid"];
                    input["LegacyId"] = previewOf["LegacyId"];
                    input["CreateDate"] = input["LastModifiedDate"] = DateTime.Now;
                    previews[(int)previewOf["LegacyId"]] = input;
                    return new Reply(200, input);
                case "PUT actions/legacy/#/actionPreview":
                    if (!previews.TryGetValue(int.Parse(p[2]), out JObject previewToUpdate)) return new Reply(404);
                    Reply updatedPreview = Update(previewToUpdate, input);
                    previewToUpdate["LastModifiedDate"] = DateTime.Now;
                    return updatedPreview;
                case "DELETE actions/legacy/#/actionPreview": return new Reply(previews.Remove(int.Parse(p[2])) ? 204 : 404);
                case "GET actions/actionPreviews":
                    var wanted = (q.GetValues("legacyIds") ?? new string[0]).Select(int.Parse).ToList();
                    return Page(previews.Values.Where(x => wanted.Contains((int)x["LegacyId"])).Select(x => new JObject { ["LegacyId"] = x["LegacyId"], ["Format"] = x["Format"], ["LastModifiedDate"] = x["LastModifiedDate"] }), skip, take);
                case "GET fastViewConfigurations/#":
                    return Found(fastViews.TryGetValue(int.Parse(p[1]), out bool enabled) ? new JObject { ["FastViewTypeId"] = int.Parse(p[1]), ["Enabled"] = enabled } : null);

                case "GET actions/unbound": return Page(unbound.Values, skip, take);
                case "POST actions/unbound/legacy":
                    int unboundId = NewId((int?)input["LegacyId"], unbound);
                    input["LegacyId"] = unboundId;
                    input["Guid"] = Guid.NewGuid();
                    unbound[unboundId] = input;
                    return new Reply(200, input);
                case "GET actions/unbound/legacy/#": return Found(Get(unbound, p[3]));
                case "PUT actions/unbound/legacy/#": return Update(Get(unbound, p[3]), input);
                case "DELETE actions/unbound/legacy/#": return new Reply(unbound.Remove(int.Parse(p[3])) ? 204 : 404);
                case "POST actions/unbound/legacy/#/archive": return Archive(unbound, archivedUnbound, p[3]);
                case "GET actions/unbound/legacy/#/archived": return Page(archivedUnbound.Values.Where(x => (int)x["ArchivedFrom"] == int.Parse(p[3])), skip, take);
                case "DELETE actions/unbound/legacy/#/archived": return RemoveArchived(archivedUnbound, p[3]);

                case "GET patients/legacy/#/setups/#": return Found(Setup(p[2], p[4]));
                case "GET patients/legacy/#/setups": return Page(setups.Where(x => (int)x["PatientLegacyId"] == int.Parse(p[2]) && (q["moduleGroup"] == null || (int)x["ModuleGroup"] == int.Parse(q["moduleGroup"]))), skip, take);
                case "GET setups": return Page(setups.Where(x => (int)x["ModuleGroup"] == int.Parse(q["moduleGroup"])), skip, take);
                case "POST patients/legacy/#/setups":
                    if (Get(patients, p[2]) == null) return new Reply(404);
                    if (Setup(p[2], (string)input["ModuleId"]) != null) return new Reply(409);
                    input["PatientLegacyId"] = int.Parse(p[2]);
                    input["ModuleGroup"] = moduleGroups.TryGetValue((int)input["ModuleId"], out int group) ? group : (int)input["ModuleId"];
                    setups.Add(input);
                    return new Reply(200, input);
                case "PUT patients/legacy/#/setups/#": return Update(Setup(p[2], p[4]), input);
                case "DELETE patients/legacy/#/setups/#": return new Reply(setups.Remove(Setup(p[2], p[4])) ? 204 : 404);

                case "GET manufacturers/code/#": return Found(manufacturers.FirstOrDefault(m => (int)m["Code"] == int.Parse(p[2])));
                case "GET manufacturers/id/@": return Found(manufacturers.FirstOrDefault(m => (Guid)m["Guid"] == Guid.Parse(p[2])));
            }
            Reply served = RouteTenant(method, p, route, q, input, body, userGuid, skip, take);
            if (served != null) return served;
            return new Reply(404, "No route " + method + " " + string.Join("/", p));
        }

        enum NoahRole { User, Administrator, SuperUser }

        /// <summary>
        /// The If-Match header of the request being handled (requests are handled one at a time).
        /// </summary>
        string HttpContextETag;

        JObject NewUser(string userName, string initials, int role, JObject input = null)
        {
            var user = input ?? new JObject();
            user["Guid"] = Guid.NewGuid();
            user["LegacyId"] = users.Count + 1;
            user["TenantId"] = tenantId;
            user["UserName"] = userName;
            user["Initials"] = initials;
            user["Active"] = true;
            user["NoahRoleId"] = role;
            users.Add(user);
            return user;
        }

        int NewId(int? wanted, SortedDictionary<int, JObject> table)
        {
            if (wanted.HasValue && wanted.Value > 0 && !table.ContainsKey(wanted.Value)) return wanted.Value;
            return ++nextId;
        }

        static JObject Get(SortedDictionary<int, JObject> table, string id) => table.TryGetValue(int.Parse(id), out JObject o) ? o : null;

        /// <summary>
        /// Keeps a copy of the item as it is now in the archive, under a new id.
        /// </summary>
        Reply Archive(SortedDictionary<int, JObject> table, SortedDictionary<int, JObject> archive, string id)
        {
            JObject current = Get(table, id);
            if (current == null) return new Reply(404);
            var copy = (JObject)current.DeepClone();
            copy["LegacyId"] = NewId(null, archive);
            copy["Guid"] = Guid.NewGuid();
            copy["ArchivedFrom"] = current["LegacyId"];
            archive[(int)copy["LegacyId"]] = copy;
            return new Reply(200, copy);
        }

        Reply RemoveArchived(SortedDictionary<int, JObject> archive, string id)
        {
            foreach (int a in archive.Where(x => (int)x.Value["ArchivedFrom"] == int.Parse(id)).Select(x => x.Key).ToList()) archive.Remove(a);
            return new Reply(204);
        }

        JObject UserMetadata(Func<JObject, bool> user, string context, string name)
        {
            JObject owner = users.FirstOrDefault(user);
            return owner == null ? null : userMetadata.FirstOrDefault(m => (Guid)m["UserGuid"] == (Guid)owner["Guid"] && (string)m["Context"] == context && (string)m["Name"] == name);
        }

        JObject Setup(string patientId, string moduleId) => setups.FirstOrDefault(s => (int)s["PatientLegacyId"] == int.Parse(patientId) && (int)s["ModuleId"] == int.Parse(moduleId));

        bool DeleteSession(int sessionId)
        {
            foreach (int a in actions.Where(x => (int)x.Value["SessionId"] == sessionId).Select(x => x.Key).ToList())
            {
                actions.Remove(a);
                previews.Remove(a);
            }
            return sessions.Remove(sessionId);
        }

        static bool Matches(JObject item, JObject search, string field) => search[field] == null || search[field].Type == JTokenType.Null || string.Equals((string)item[field], (string)search[field], StringComparison.OrdinalIgnoreCase);

        static Reply Found(JObject o) => o == null ? new Reply(404) : new Reply(200, o);

        static Reply Update(JObject target, JObject input)
        {
            if (target == null) return new Reply(404);
            foreach (JProperty property in input.Properties()) target[property.Name] = property.Value;
            return new Reply(200, target);
        }

        static Reply Page(IEnumerable<JObject> items, int skip, int take)
        {
            List<JObject> all = items.ToList();
            List<JObject> page = all.Skip(skip).Take(take).ToList();
            return new Reply(200, new JObject { ["Items"] = new JArray(page), ["Count"] = page.Count, ["Total"] = all.Count });
        }
    }
}
