/*
 * Serves the server's start state, license, lock, settings, versions, global objects and client
 * connections over REST under api/server. It also relays data objects that travel as
 * BinaryFormatter bytes in base64. PutConnect registers a RestClient callback with the connection
 * manager and records the caller by connection guid in Clients and restClients. It then starts an
 * EventThread that drains the client's event queue, writing each event as a JSON line over TCP
 * back to the client's address. PutDisconnect, or a reconnect under the same guid, completes that
 * queue, which ends the thread and closes its socket. When both dictionaries are held, Clients is
 * locked first.
 */
using AutoMapper;
using CommonUtil;
using NoahServerLib;
using Privevex.Noah.NoahServerRESTApi.Model;
using Privevex.Noah.NoahServerRESTModel;
using Privevex.Noah.NoahServerRESTModel.Exceptions;
using Privevex.Noah.NoahServerRESTModel.Infrastructure;
using Privevex.Noah.NoahServerRESTModel.Responses;
using Swashbuckle.Swagger.Annotations;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using System.Web.Http;
using System.Web.Http.Description;
using RestApiClientInfo = Privevex.Noah.NoahServerRESTModel.ConnectedClientInfo;

namespace Privevex.Noah.NoahServerRESTApi.Controllers
{
    [RoutePrefix("api/server")]
    [SwaggerResponse(HttpStatusCode.InternalServerError, type: typeof(ExceptionResponce))]
    [NoahMobileExceptionFilter]
    public class ServerController : BaseController
    {
        /// <summary>
        /// GetRootCertificatePublicKey fills these on each call. Web API makes a controller
        /// instance per request, so their values do not outlive it.
        /// </summary>
        private string rootCertFilename;
        private string folderPath;

        /// <summary>
        /// The callbacks of the clients connected over REST, by connection guid: each keeps the
        /// server's events until its EventThread hands them on.
        /// </summary>
        private static readonly Dictionary<Guid, RestClient> restClients = new Dictionary<Guid, RestClient>();

        /// <summary>
        /// Static and shared, used for version mismatches at connect and for failed event sends.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(ServerController));

        /// <summary>
        /// The server's global objects and clients as the REST models carry them.
        /// </summary>
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            // Only these five pairs are configured. The Map<List<X>> and Map<X[]> calls below map
            // collections whose element pair is listed here. The configuration is built once, as
            // the field is static.
            cfg.CreateMap<NoahGlobalObjects.ActionCategory, ActionCategory>();
            cfg.CreateMap<NoahGlobalObjects.ModuleCategory, ModuleCategory>();
            cfg.CreateMap<NoahGlobalObjects.Protocol, Protocol>();
            cfg.CreateMap<NoahGlobalObjects.DataType, DataType>();
            // Maps the connection manager's client info to the REST model of the same name,
            // aliased here as RestApiClientInfo.
            cfg.CreateMap<NoahServerLib.ConnectedClientInfo, RestApiClientInfo>();
        }).CreateMapper();

        /// <summary>
        /// Represents SERVER-ROOT-CERTIFICATE-PUBLIC-KEY REST API method which gets the root certificate public key.
        /// </summary>        
        /// <returns>String of base64-encoded root certificate public key.</returns>
        
        [Route("root-certificate-public-key")]
        [ResponseType(typeof(String))]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage GetRootCertificatePublicKey()
        {
            return TryHandle(() =>
            {
                // The root certificate is read from the settings folder on every call, under the
                // file name PrivateCAFiles.RootFilename gives.
                folderPath = Path.GetFullPath(CoreUtil.ServerSettings.Instance.SettingsPath);
                rootCertFilename = Path.Combine(folderPath, PrivateCAFiles.RootFilename);
                // GetPublicKey returns the raw public key bytes, which are sent as base64. The
                // using disposes the certificate once the response is built, and a missing file
                // makes the constructor throw.
                using (var rootCertificate = new X509Certificate2(rootCertFilename))
                    return Request.CreateResponse(HttpStatusCode.OK, Convert.ToBase64String(rootCertificate.GetPublicKey()));
            });
        }


        #region REST API server related methods
        /// <summary>
        /// Gets startup state of server
        /// </summary>
        [Route("initialized-state")]
        [ResponseType(typeof(String))]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage GetInitializedState()
        {
            // The state is only whether the server singleton exists: "Initialized" when
            // ServerImp.Instance is set, and "NotInitialized" otherwise.
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK,
                CoreUtil.ServerImp.Instance != null ? "Initialized" : "NotInitialized"));
        }

        /// <summary>
        /// Gets result of server inicialization
        /// </summary>
        [Route("startup-result")]
        [ResponseType(typeof(String))]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage GetStartupResult()
        {
            return TryHandle(() =>
            {
                CResult result;
                // The result arrives through an out value and is sent as its ToString text, not as
                // a structured object.
                ServerManager.GetStartupResult(out result);
                return Request.CreateResponse(HttpStatusCode.OK, result.ToString());
            });
        }

        /// <summary>
        /// Gets server license information
        /// </summary>
        [Route("license-info")]
        [ResponseType(typeof(Privevex.Noah.NoahServerRESTModel.LicenseInfo))]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage GetLicenseInfo()
        {
            return TryHandle(() =>
            {
                // The three values are read from the license manager one at a time, not as a
                // single snapshot.
                INoahLicenseManager licenseManager = ServerManager.LicenseManager;
                return Request.CreateResponse(HttpStatusCode.OK, new Privevex.Noah.NoahServerRESTModel.LicenseInfo
                {
                    Status = licenseManager.LicenseStatus,
                    IsLicensed = licenseManager.IsLicensed,
                    ExpireDate = licenseManager.ExpireDate
                });
            });
        }

        /// <summary>
        /// Obtains server license
        /// </summary>
        [Route("obtain-license")]
        [ResponseType(typeof(bool))]
        [HttpPost]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage PostObtainLicense()
        {
            // The reply is ObtainLicense's own bool.
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK, ServerManager.LicenseManager.ObtainLicense()));
        }

        /// <summary>
        /// Sets whether the server is locked
        /// </summary>
        [Route("locked")]
        [ResponseType(typeof(Boolean))]
        [HttpPost]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage PostLocked(bool locked, [FromBody]string lockReason)
        {
            return TryHandle(() =>
            {
                // locked comes from the query and lockReason from the body. The server lock lives
                // in the same lock manager that PatientsController uses for patient locks.
                ServerManager.LockPatientManager.LockServer(locked, lockReason);
                return Request.CreateResponse(HttpStatusCode.OK, true);
            });
        }

        /// <summary>
        /// Gets whether the server is locked
        /// </summary>
        [Route("locked")]
        [ResponseType(typeof(GetServerLockResponse))]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage GetIsServerLocked()
        {
            return TryHandle(() =>
            {
                ILockPatientManager lockPatientManager = ServerManager.LockPatientManager;
                // The flag and the reason are two separate reads from the manager.
                return Request.CreateResponse(HttpStatusCode.OK, new GetServerLockResponse { Locked = lockPatientManager.IsServerLocked, LockReason = lockPatientManager.ServerLockReason });
            });
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetVersion(string clientVersion)
        {
            string noahVersion;
            List<string> webAPIVersions, supportedWebAPIVersions;
            PRIVEVEX.Noah.CommonUtil.Util.GetNoahAndWebAPIVersions(out noahVersion, out webAPIVersions, out supportedWebAPIVersions);
            // A differing client version is only logged, and GetVersion does not refuse the
            // connect because of it.
            if (clientVersion != noahVersion)
                log.InfoFormat("GetVersion(): client version {0}, server version {1}", clientVersion, noahVersion);
            return noahVersion;
        }

        [Route("connect")]
        [ResponseType(typeof(Boolean))]
        [HttpPut]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage PutConnect(string clientIP, string computerName, int userId, string userName, bool enableUserLimit, int remoteProcessId, Guid connectionGuid, string clientVersion)
        {
            return TryHandle(() =>
            {
                GetVersion(clientVersion);
                // A new callback is made for each connect. The connection manager calls its
                // Notify, which queues events until EventThread sends them.
                var noahClient = new RestClient();
                bool connected = ServerManager.ConnectionManager.Connect(new NoahServerLib.ConnectedClientInfo
                {
                    ConnectionGuid = connectionGuid,
                    ClientIP = clientIP,
                    ComputerName = computerName,
                    UserId = userId,
                    UserName = userName,
                    RemoteProcessId = remoteProcessId,
                    ClientVersion = clientVersion
                }, noahClient);
                // When the manager refuses, nothing is recorded and no thread starts; the false is
                // still the reply.
                if (connected)
                {
                    // The address stored is the one this request came from, not the clientIP
                    // argument. Notify connects back to this address, and PutDisconnect matches
                    // callers by it.
                    var clientData = noahClient.Data = new ClientData { ConnectionGuid = connectionGuid, ClientIP = GetClientIP() };
                    lock (Clients)
                        Clients[connectionGuid] = clientData;
                    RestClient replaced;
                    // The new callback is swapped in under the lock, and the previous one for this
                    // guid, if any, is kept so it can be ended after the lock is released.
                    lock (restClients)
                    {
                        restClients.TryGetValue(connectionGuid, out replaced);
                        restClients[connectionGuid] = noahClient;
                    }
                    // Completing the old queue ends its EventThread's loop once the events already
                    // queued have been sent, and that thread's finally then closes its socket.
                    replaced?.Events.CompleteAdding();
                    // One background thread per connection, so it does not keep the process alive.
                    // It starts after restClients holds the new client, because EventThread looks
                    // the client up there.
                    new Thread(() => EventThread(clientData)) { IsBackground = true, Name = "EventThread " + connectionGuid }.Start();
                }
                return Request.CreateResponse(HttpStatusCode.OK, connected);
            });
        }
        
        [Route("disconnect")]
        [ResponseType(typeof(bool))]
        [HttpPut]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage PutDisconnect()
        {
            // The caller's connections are the ones it connected from its address.
            return TryHandle(() =>
            {
                // Matching is by address only; for example, two connections made from one IP are
                // both removed by a single call.
                string callerIP = GetClientIP();
                bool disconnected = false;
                lock (Clients)
                {
                    // ToList takes a snapshot of the matches, so entries can be removed from
                    // Clients inside the loop without breaking the enumeration.
                    foreach (ClientData clientData in Clients.Values.Where(c => c.ClientIP == callerIP).ToList())
                    {
                        // With |=, the reply is true if any disconnect succeeded. With no matching
                        // connection it stays false.
                        disconnected |= ServerManager.ConnectionManager.Disconnect(clientData.ConnectionGuid);
                        Clients.Remove(clientData.ConnectionGuid);
                        RestClient noahClient;
                        // restClients is locked inside Clients here. PutConnect takes the two
                        // locks one after the other, never in the reverse order.
                        lock (restClients)
                        {
                            if (restClients.TryGetValue(clientData.ConnectionGuid, out noahClient))
                                restClients.Remove(clientData.ConnectionGuid);
                        }
                        // Completing the queue after the restClients lock is released ends that
                        // connection's EventThread, which closes the TCP connection.
                        noahClient?.Events.CompleteAdding();
                    }
                }
                return Request.CreateResponse(HttpStatusCode.OK, disconnected);
            });
        }

        /// <summary>
        /// Hands the server's events to a client connected over REST, in order, until it
        /// disconnects (or connects again).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EventThread(ClientData clientData)
        {
            RestClient noahClient;
            lock (restClients)
                restClients.TryGetValue(clientData.ConnectionGuid, out noahClient);
            // The thread exits at once if the guid has no callback or a newer PutConnect has
            // replaced it. This way only the current connect's thread drains the queue.
            if (noahClient == null || noahClient.Data != clientData)
                return;
            try
            {
                // GetConsumingEnumerable blocks while the queue is empty. It finishes once adding
                // is completed and the queue is drained, and events go out one at a time in queue
                // order.
                foreach (NotifyEventArgs args in noahClient.Events.GetConsumingEnumerable())
                    Notify(args, noahClient);
            }
            finally
            {
                // Closes the socket whether the loop ended by completion or by an exception.
                noahClient.Close();
            }
        }

        /// <summary>
        /// Sends one event to the client: a line of JSON ({"EventType":..,"Param4":..}) over TCP to
        /// the client's address, on the port of the settings' SignalRTCPPort. The connection is
        /// kept for the next events; an event the client cannot take is logged and dropped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Notify(NotifyEventArgs args, INoahClient noahClient)
        {
            // EventThread passes its own RestClient, so the cast holds for calls made from there.
            var client = (RestClient)noahClient;
            try
            {
                // The connection is opened lazily, on the first event and again after any failure,
                // because Close resets Writer to null. For example, if a send throws, that event
                // is dropped and the next event opens a new TcpClient.
                if (client.Writer == null)
                {
                    client.Connection = new TcpClient();
                    client.Connection.Connect(client.Data.ClientIP, CoreUtil.ServerSettings.Instance.SignalRTCPPort);
                    // AutoFlush sends each line as soon as it is written, so events are not held
                    // in the buffer.
                    client.Writer = new StreamWriter(client.Connection.GetStream()) { AutoFlush = true };
                }
                // Only EventType and Param4 are sent, as an anonymous object whose JSON property
                // names are those two member names.
                client.Writer.WriteLine(Newtonsoft.Json.JsonConvert.SerializeObject(new { args.EventType, args.Param4 }));
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Notify({0}) to {1}: {2}", args.EventType, client.Data.ClientIP, ex.Message);
                // Close clears Writer, so the next event reconnects instead of reusing a broken
                // stream.
                client.Close();
            }
        }

        /// <summary>
        /// The callback a client connected over REST is known by to the connection manager.
        /// </summary>
        private class RestClient : INoahClient
        {
            /// <summary>
            /// The connection manager's Notify calls fill this queue and EventThread drains it. The
            /// collection is unbounded, so events pile up while a client is slow to take them.
            /// </summary>
            internal readonly BlockingCollection<NotifyEventArgs> Events = new BlockingCollection<NotifyEventArgs>();
            /// <summary>
            /// EventThread compares this by reference to tell the current connect from a replaced
            /// one.
            /// </summary>
            internal ClientData Data;
            internal TcpClient Connection;
            internal StreamWriter Writer;

            public void Notify(NotifyEventArgs args)
            {
                // Events that arrive after the queue is completed are dropped here, because Add
                // would throw on a completed collection.
                if (!Events.IsAddingCompleted)
                    Events.Add(args);
            }

            internal void Close()
            {
                // Writer is cleared first so Notify sees the client as disconnected. Closing the
                // TcpClient also closes the stream the writer wrapped.
                Writer = null;
                Connection?.Close();
                Connection = null;
            }
        }

        /// <summary>
        /// The wire form of the data objects: the binary formatter's bytes in Base64; a null answer
        /// is the JSON null.
        /// </summary>
        private static object StringToObject(string base64String)
        {
            // Bad base64 throws FormatException, and a null string throws ArgumentNullException,
            // before the formatter runs.
            using (var stream = new MemoryStream(Convert.FromBase64String(base64String)))
                return new BinaryFormatter().Deserialize(stream);
        }

        private static string ObjectToString(object obj)
        {
            // A null object becomes a null string, which the response carries as the JSON null.
            if (obj == null)
                return null;
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, obj);
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        [Route("version")]
        [ResponseType(typeof(ServerVersion))]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage GetServerVersion()
        {
            return TryHandle(() =>
            {
                // Unlike GetVersion, all three version values are returned here.
                var version = new ServerVersion();
                string noahVersion;
                List<string> webAPIVersions, supportedWebAPIVersions;
                PRIVEVEX.Noah.CommonUtil.Util.GetNoahAndWebAPIVersions(out noahVersion, out webAPIVersions, out supportedWebAPIVersions);
                version.NoahVersion = noahVersion;
                version.WebAPIVersions = webAPIVersions;
                version.SupportedWebAPIVersions = supportedWebAPIVersions;
                return Request.CreateResponse(HttpStatusCode.OK, version);
            });
        }

        [Route("ping")]
        [ResponseType(typeof(bool))]
        [HttpPut]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage PutPing(Guid connectionGuid)
        {
            // The connection manager's bool for this guid is returned as is.
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK, ServerManager.ConnectionManager.Ping(connectionGuid)));
        }

        [Route("properties")]
        [ResponseType(typeof(ServerProperties))]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage GetServerProperties()
        {
            return TryHandle(() =>
            {
                // A copy of the current settings plus the machine name. InstallationType is sent
                // as the enum value's name text.
                var settings = CoreUtil.ServerSettings.Instance;
                var properties = new ServerProperties()
                {
                    MachineName = Environment.MachineName,
                    StartTime = settings.StartTime,
                    InstallationType = settings.EngineInstallationType.ToString(),
                    RESTCommunication = settings.RESTCommunication,
                    TCPPort = settings.TCPPort,
                    SignalRTCPPort = settings.SignalRTCPPort,
                    BroadCastEnabled = settings.BroadCastEnabled,
                    BroadcastPort = settings.BroadcastPort,
                    ClientTimeout = settings.ClientTimeout,
                    PingTime = settings.PingTime,
                    AllowCreateUserAtLogon = settings.AllowCreateUserAtLogon,
                    HIPAALogEnabled = settings.HIPAALogEnabled,
                    MobileAppEditPatientsEnabled = settings.MobileAppEditPatientsEnabled
                };
                return Request.CreateResponse(HttpStatusCode.OK, properties);
            });
        }

        /// <summary>
        /// Returns handled NoahEngineDataObject
        /// </summary>
        [Route("handle-noah-engine-data-object")]
        [ResponseType(typeof(string))]
        [HttpPost]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage HandleNoahEngineDataObject([FromBody] String noahEngineDataObject)
        {
            return TryHandle(() =>
            {
                // The object is decoded and handed to the manager by ref, and whatever the manager
                // leaves in o is encoded back. A null result becomes the JSON null.
                object o = StringToObject(noahEngineDataObject);
                ServerManager.NoahServerSideManager.HandleNoahEngineDataObject(ref o);
                return Request.CreateResponse(HttpStatusCode.OK, ObjectToString(o));
            });
        }

        /// <summary>
        /// Returns handled NoahDataObjectWrapper
        /// </summary>
        [Route("handle-noah-data-object-wrapper")]
        [ResponseType(typeof(string))]
        [HttpPost]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage HandleNoahDataObjectWrapper([FromBody] String noahDataObjectWrapper, Guid? connectionGuid = null)
        {
            return TryHandle(() =>
            {
                object o = StringToObject(noahDataObjectWrapper);
                ServerManager.NoahServerSideManager.HandleNoahDataWrapper(ref o, connectionGuid ?? Guid.Empty);
                return Request.CreateResponse(HttpStatusCode.OK, ObjectToString(o));
            });
        }

        /// <summary>
        /// Returns handled NoahDataObjectWrapper with objects modified in Db
        /// </summary>
        [Route("handle-noah-data-object-wrapper-in-db")]
        [ResponseType(typeof(string))]
        [HttpPost]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage HandleNoahDataObjectWrapperInDb(String noahDataObjectWrapper, Guid? connectionGuid = null)
        {
            return TryHandle(() =>
            {
                // Without FromBody, the string is bound from the query string here, unlike the two
                // handlers above, which read the body.
                object o = StringToObject(noahDataObjectWrapper);
                ServerManager.NoahServerSideManager.HandleNoahDataObjectWrapperInDb(ref o, connectionGuid ?? Guid.Empty);
                return Request.CreateResponse(HttpStatusCode.OK, ObjectToString(o));
            });
        }

        [Route("action-categories")]
        [ResponseType(typeof(List<ActionCategory>))]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage GetActionCategories()
        {
            // The list is mapped element by element through the static mapper configured above.
            // The three actions below work the same way.
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK, mapper.Map<List<ActionCategory>>(ServerManager.GlobalObjectsManager.ActionCategories)));
        }

        [Route("module-categories")]
        [ResponseType(typeof(List<ModuleCategory>))]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage GetModuleCategories()
        {
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK, mapper.Map<List<ModuleCategory>>(ServerManager.GlobalObjectsManager.ModuleCategories)));
        }

        [Route("protocols")]
        [ResponseType(typeof(List<Protocol>))]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage GetProtocols()
        {
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK, mapper.Map<List<Protocol>>(ServerManager.GlobalObjectsManager.Protocols)));
        }

        [Route("data-types")]
        [ResponseType(typeof(List<DataType>))]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage GetDataTypes()
        {
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK, mapper.Map<List<DataType>>(ServerManager.GlobalObjectsManager.DataTypes)));
        }

        [Route("globob-version")]
        [ResponseType(typeof(int))]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage GetGlobobVersion()
        {
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK, ServerManager.GlobalObjectsManager.GlobobVersion));
        }

        [Route("server-time")]
        [ResponseType(typeof(DateTime))]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage GetServerTime()
        {
            // The server's local time from DateTime.Now, not UTC.
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK, DateTime.Now));
        }


        [Route("connected-clients/count")]
        [ResponseType(typeof(int))]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage GetConnectedClientsCount()
        {
            // The length of the same array that GetConnectedClientsInfo maps.
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK, ServerManager.ConnectionManager.ConnectedClients.Length));
        }

        [Route("connected-clients")]
        [ResponseType(typeof(RestApiClientInfo[]))]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage GetConnectedClientsInfo()
        {
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK, mapper.Map<RestApiClientInfo[]>(ServerManager.ConnectionManager.ConnectedClients)));
        }

        [Route("update-global-objects-storage")]
        [ResponseType(typeof(bool))]
        [HttpPost]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage PostGlobalObjectsStorage([FromBody] string file)
        {
            // The file content arrives as a string body: the storage file in base64.
            return TryHandle(() =>
            {
                // GetTempFileName creates an empty file and returns its path, and the decoded
                // bytes overwrite that file.
                string stgFileName = Path.GetTempFileName();
                try
                {
                    File.WriteAllBytes(stgFileName, Convert.FromBase64String(file));
                    // The storage is handed over as a read-only stream on the temp file. The
                    // stream is closed before the finally deletes the file.
                    using (var stgFileStream = new FileStream(stgFileName, FileMode.Open, FileAccess.Read))
                        ServerManager.GlobalObjectsManager.PutNewStorage(stgFileStream);
                }
                finally
                {
                    // The temp file is deleted whether or not decoding or PutNewStorage threw.
                    File.Delete(stgFileName);
                }
                return Request.CreateResponse(HttpStatusCode.OK, true);
            });
        }

        [Route("send-event-to-all")]
        [ResponseType(typeof(bool))]
        [HttpPost]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage SendEventAllClients([FromUri] EventType eventType, string param4)
        {
            return TryHandle(() =>
            {
                // The enum is cast to its int code, which is the form NotifyEventArgs takes.
                ServerManager.NotificationManager.Notify(new NotifyEventArgs((int)eventType, param4));
                return Request.CreateResponse(HttpStatusCode.OK, true);
            });
        }


        [Route("update-schema-validation-files")]
        [ResponseType(typeof(bool))]
        [HttpPut]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage PutSchemaValidationFiles(string zipFile)
        {
            // zipFile has no FromBody, so it is bound from the query string, which limits its size
            // to what fits in a URL. It is the zip of the schema files in base64.
            return TryHandle(() =>
            {
                // A base64 error throws before the manager is called.
                ServerManager.NoahServerSideManager.UpdateSchemaValidationFiles(Convert.FromBase64String(zipFile));
                return Request.CreateResponse(HttpStatusCode.OK, true);
            });
        }

        [Route("database-interface-path")]
        [ResponseType(typeof(string))]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage GetDatabaseInterfacePath()
        {
            // The configured path text is returned as is.
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK,
                CoreUtil.ServerSettings.Instance.ManagedDatabaseInterface));
        }

        [Route("dataaccessnologin")]
        [ResponseType(typeof(string))]
        [HttpPost]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage DataAccessNoLogin([FromBody] string obj)
        {
            // The same base64 round trip as the handlers above, except that the manager's return
            // value, not a ref argument, is encoded back.
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK, ObjectToString(ServerManager.NoahServerSideManager.DataAccessNoLogin(StringToObject(obj)))));
        }

        [Route("restcommenabled")]
        [ResponseType(typeof(bool))]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage RESTCommEnabled()
        {
            // The settings' RESTCommunication flag, which GetServerProperties also returns.
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK,
                CoreUtil.ServerSettings.Instance.RESTCommunication));
        }
        #endregion

    }
}
