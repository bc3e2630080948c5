// Stands in for the Service Bus namespace itself (a cloud service): an HttpListener on this
// machine that keeps its queues and topics and their messages in memory, JSON in and out:
//   GET {entity} (404 when it is not there) | PUT {entity} (a QueueDescription; 409 when there)
//   DELETE {entity} | POST {entity}/messages (a message; 404 for an unknown entity)
//   DELETE {entity}/messages/head?timeout=ms (takes the oldest message, waiting at most timeout
//   for one; 204 when none came) | GET {entity}/messages (what the entity holds, left in it)
// A message older than its queue's DefaultMessageTimeToLive is dropped.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.ServiceBus
{
    public class ServiceBusServer : IDisposable
    {
        class Entity
        {
            public TimeSpan TimeToLive = TimeSpan.MaxValue;
            public readonly List<JObject> Messages = new List<JObject>();
        }

        readonly object sync = new object();
        readonly Dictionary<string, Entity> entities = new Dictionary<string, Entity>(StringComparer.OrdinalIgnoreCase);
        HttpListener listener;

        public void Start(string prefix)
        {
            listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>
        /// A queue or topic that the namespace holds from its start (as the cloud provisions it).
        /// </summary>
        public void CreateEntity(string name)
        {
            lock (sync)
                if (!entities.ContainsKey(name))
                    entities[name] = new Entity();
        }

        public void Dispose()
        {
            try { listener?.Stop(); listener?.Close(); } catch (ObjectDisposedException) { }
            lock (sync)
                Monitor.PulseAll(sync);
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
            int status = 200;
            string body = null;
            try
            {
                string method = context.Request.HttpMethod;
                string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath.Trim('/'));
                string text = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                bool messages = path.EndsWith("/messages"), head = path.EndsWith("/messages/head");
                string name = head ? path.Substring(0, path.Length - 14) : messages ? path.Substring(0, path.Length - 9) : path;
                lock (sync)
                {
                    Entity entity;
                    entities.TryGetValue(name, out entity);
                    if (!messages && !head && method == "PUT")
                    {
                        if (entity != null)
                            status = 409;
                        else
                        {
                            entity = entities[name] = new Entity();
                            JToken ttl = string.IsNullOrEmpty(text) ? null : JObject.Parse(text)["DefaultMessageTimeToLive"];
                            if (ttl != null && ttl.Type != JTokenType.Null)
                                entity.TimeToLive = ttl.ToObject<TimeSpan>();
                        }
                    }
                    else if (entity == null)
                        status = 404;
                    else if (!messages && !head && method == "GET")
                        body = "{}";
                    else if (!messages && !head && method == "DELETE")
                    {
                        entities.Remove(name);
                        Monitor.PulseAll(sync);
                    }
                    else if (messages && method == "POST")
                    {
                        JObject message = JObject.Parse(text);
                        message["EnqueuedTimeUtc"] = DateTime.UtcNow;
                        entity.Messages.Add(message);
                        Monitor.PulseAll(sync);
                    }
                    else if (messages && method == "GET")
                        body = new JArray(Live(entity)).ToString();
                    else if (head && method == "DELETE")
                    {
                        DateTime until = DateTime.UtcNow.AddMilliseconds(int.Parse(context.Request.QueryString["timeout"] ?? "0"));
                        while (Live(entity).Count == 0 && DateTime.UtcNow < until && listener.IsListening && entities.ContainsKey(name))
                            Monitor.Wait(sync, TimeSpan.FromMilliseconds(Math.Max(1, (until - DateTime.UtcNow).TotalMilliseconds)));
                        if (!entities.ContainsKey(name))
                            status = 404;
                        else if (entity.Messages.Count == 0)
                            status = 204;
                        else
                        {
                            body = entity.Messages[0].ToString(Formatting.None);
                            entity.Messages.RemoveAt(0);
                        }
                    }
                    else
                        status = 405;
                }
            }
            catch (Exception ex)
            {
                status = 400;
                body = JsonConvert.SerializeObject(ex.Message);
            }
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(body ?? "");
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // the listener stopped or the client went away
            }
        }

        /// <summary>
        /// Drops the messages older than the entity's time to live; what is left.
        /// </summary>
        static List<JObject> Live(Entity entity)
        {
            if (entity.TimeToLive != TimeSpan.MaxValue)
                entity.Messages.RemoveAll(m => DateTime.UtcNow - (DateTime)m["EnqueuedTimeUtc"] > entity.TimeToLive);
            return entity.Messages;
        }
    }
}
