// Stand-in for the maker's micro services, which keep the dashboard's alert rules (one row per
// rule and subscriber) and the history of the alerts they raised, and for its file service,
// which keeps the actions of the dashboard groups. An HttpListener that keeps in memory what is
// put, JSON in and out:
//   GET rules | POST rules (a row; replaces the row of the same rule and subscriber)
//   PUT rules (the rule's fields into every row of its Task.Guid; 404 for an unknown one)
//   DELETE rules/{guid} (404 for an unknown one)
//   GET history | POST history (a record the rules raised)
//   GET groups/{guid}/actions (an empty list for an unknown group) | PUT groups/{guid}/actions
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NoahMicroServices
{
    public class MicroServicesServer : IDisposable
    {
        readonly object sync = new object();
        readonly List<JObject> rules = new List<JObject>();
        readonly List<JObject> history = new List<JObject>();
        readonly Dictionary<Guid, JArray> groups = new Dictionary<Guid, JArray>();
        HttpListener listener;

        public void Start(string prefix)
        {
            listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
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

        static Guid TaskGuid(JObject rule)
        {
            return (Guid)rule["Task"]["Guid"];
        }

        static string SubscribeUrl(JObject rule)
        {
            return (string)rule.SelectToken("Subscriber.SubscribeUrl");
        }

        void Handle(HttpListenerContext context)
        {
            int status = 200;
            object body = null;
            try
            {
                string method = context.Request.HttpMethod;
                string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
                string text = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                lock (sync)
                {
                    if (path[0] == "rules" && path.Length == 1 && method == "GET")
                        body = rules;
                    else if (path[0] == "rules" && path.Length == 1 && method == "POST")
                    {
                        JObject rule = JObject.Parse(text);
                        rules.RemoveAll(r => TaskGuid(r) == TaskGuid(rule) && SubscribeUrl(r) == SubscribeUrl(rule));
                        rules.Add(rule);
                    }
                    else if (path[0] == "rules" && path.Length == 1 && method == "PUT")
                    {
                        JObject rule = JObject.Parse(text);
                        List<JObject> rows = rules.Where(r => TaskGuid(r) == TaskGuid(rule)).ToList();
                        status = rows.Count == 0 ? 404 : 200;
                        foreach (JObject row in rows)
                            row["Task"] = rule["Task"].DeepClone();
                    }
                    else if (path[0] == "rules" && path.Length == 2 && method == "DELETE")
                        status = rules.RemoveAll(r => TaskGuid(r) == Guid.Parse(path[1])) == 0 ? 404 : 200;
                    else if (path[0] == "history" && path.Length == 1 && method == "GET")
                        body = history;
                    else if (path[0] == "history" && path.Length == 1 && method == "POST")
                        history.Add(JObject.Parse(text));
                    else if (path[0] == "groups" && path.Length == 3 && path[2] == "actions" && method == "GET")
                    {
                        JArray actions;
                        body = groups.TryGetValue(Guid.Parse(path[1]), out actions) ? actions : new JArray();
                    }
                    else if (path[0] == "groups" && path.Length == 3 && path[2] == "actions" && method == "PUT")
                        groups[Guid.Parse(path[1])] = JArray.Parse(text);
                    else
                        status = 404;
                    if (body != null)
                        body = JsonConvert.SerializeObject(body);
                }
            }
            catch (Exception ex)
            {
                status = 400;
                body = JsonConvert.SerializeObject(ex.Message);
            }
            byte[] bytes = Encoding.UTF8.GetBytes((string)body ?? "");
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
