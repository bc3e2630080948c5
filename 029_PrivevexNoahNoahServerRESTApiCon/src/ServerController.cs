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
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Web.Http;
using System.Web.Http.Description;
using RestApiClientInfo = Privevex.Noah.NoahServerRESTModel.ConnectedClientInfo;

namespace Privevex.Noah.NoahServerRESTApi.Controllers
{
    /// <summary>
    /// The filter and the InternalServerError response on this class apply to every action below.
    /// </summary>
    [RoutePrefix("api/server")]
    [SwaggerResponse(HttpStatusCode.InternalServerError, type: typeof(ExceptionResponce))]
    [NoahMobileExceptionFilter]
    public class ServerController : BaseController
    {
        /// <summary>
        /// Web API creates a controller per request, so values stored in these fields never carry
        /// over between requests.
        /// </summary>
        private string rootCertFilename;
        private string folderPath;

        /// <summary>
        /// The server's global objects and clients as the REST models carry them.
        /// </summary>
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<NoahGlobalObjects.ActionCategory, ActionCategory>();
            cfg.CreateMap<NoahGlobalObjects.ModuleCategory, ModuleCategory>();
            cfg.CreateMap<NoahGlobalObjects.Protocol, Protocol>();
            cfg.CreateMap<NoahGlobalObjects.DataType, DataType>();
            cfg.CreateMap<NoahServerLib.ConnectedClientInfo, RestApiClientInfo>();
        }).CreateMapper();

        /// <summary>
        /// The managers of the server core that the server started.
        /// </summary>
        private static IServerManager ServerManager
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                NoahServerCore.ServerCore core = NoahServerCore.ServerCore.Current;
                if (core == null)
                    throw new InvalidOperationException("The server core is not initialized.");
                return core.ServerManager;
            }
        }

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
            // The ResponseType records the base64 string shape for Swagger, because the raw
            // HttpResponseMessage carries no type.
            return TryHandle(() =>
            {
                folderPath = Path.GetFullPath(CoreUtil.ServerSettings.Instance.SettingsPath);
                rootCertFilename = Path.Combine(folderPath, PrivateCAFiles.RootFilename);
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
            // Both state routes are parameterless GETs, so they are distinguished only by path.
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
            // This POST takes no body and no query parameters.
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
            // locked is a required query value with no default, while lockReason is read from the
            // body. GET and POST share the "locked" route and are told apart by verb.
            return TryHandle(() =>
            {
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
            // This returns GetServerLockResponse rather than the bool that the POST takes.
            return TryHandle(() =>
            {
                ILockPatientManager lockPatientManager = ServerManager.LockPatientManager;
                return Request.CreateResponse(HttpStatusCode.OK, new GetServerLockResponse { Locked = lockPatientManager.IsServerLocked, LockReason = lockPatientManager.ServerLockReason });
            });
        }


        /// <summary>
        /// Web API exposes only public methods as actions. This private method and the ones below
        /// are never routed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetVersion(string clientVersion)
        {
            return null;
        }

        /// <summary>
        /// All eight parameters are simple types with no defaults and are bound from the query
        /// string. Action selection needs every one of them present, including enableUserLimit and
        /// remoteProcessId.
        /// </summary>
        [Route("connect")]
        [ResponseType(typeof(Boolean))]
        [HttpPut]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage PutConnect(string clientIP, string computerName, int userId, string userName, bool enableUserLimit, int remoteProcessId, Guid connectionGuid, string clientVersion)
        {
            return TryHandle(() =>
            {
                bool connected = ServerManager.ConnectionManager.Connect(new NoahServerLib.ConnectedClientInfo
                {
                    ConnectionGuid = connectionGuid,
                    ClientIP = clientIP,
                    ComputerName = computerName,
                    UserId = userId,
                    UserName = userName,
                    RemoteProcessId = remoteProcessId,
                    ClientVersion = clientVersion
                }, null);
                if (connected)
                {
                    lock (Clients)
                        Clients[connectionGuid] = new ClientData { ConnectionGuid = connectionGuid, ClientIP = GetClientIP() };
                }
                return Request.CreateResponse(HttpStatusCode.OK, connected);
            });
        }
        
        /// <summary>
        /// Disconnect takes no connectionGuid, unlike ping and connect.
        /// </summary>
        [Route("disconnect")]
        [ResponseType(typeof(bool))]
        [HttpPut]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage PutDisconnect()
        {
            // The caller's connections are the ones it connected from its address.
            return TryHandle(() =>
            {
                string callerIP = GetClientIP();
                bool disconnected = false;
                lock (Clients)
                {
                    foreach (ClientData clientData in Clients.Values.Where(c => c.ClientIP == callerIP).ToList())
                    {
                        disconnected |= ServerManager.ConnectionManager.Disconnect(clientData.ConnectionGuid);
                        Clients.Remove(clientData.ConnectionGuid);
                    }
                }
                return Request.CreateResponse(HttpStatusCode.OK, disconnected);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EventThread(ClientData clientData)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Notify(NotifyEventArgs args, INoahClient noahClient)
        {
        }

        [Route("version")]
        [ResponseType(typeof(ServerVersion))]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage GetServerVersion()
        {
            return TryHandle(() =>
            {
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

        /// <summary>
        /// connectionGuid is required. Ping is a PUT, not a GET.
        /// </summary>
        [Route("ping")]
        [ResponseType(typeof(bool))]
        [HttpPut]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage PutPing(Guid connectionGuid)
        {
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
            // The data object arrives as a raw string body.
            return null;
        }

        /// <summary>
        /// Returns handled NoahDataObjectWrapper
        /// </summary>
        [Route("handle-noah-data-object-wrapper")]
        [ResponseType(typeof(string))]
        [HttpPost]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage HandleNoahDataObjectWrapper([FromBody] String noahDataObjectWrapper, Guid? connectionGuid)
        {
            // connectionGuid is nullable, so it is optional for action selection.
            return null;
        }

        /// <summary>
        /// Returns handled NoahDataObjectWrapper with objects modified in Db
        /// </summary>
        [Route("handle-noah-data-object-wrapper-in-db")]
        [ResponseType(typeof(string))]
        [HttpPost]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage HandleNoahDataObjectWrapperInDb(String noahDataObjectWrapper, Guid? connectionGuid)
        {
            // This action has no FromBody, so the string is bound from the query string as a
            // simple type, unlike the sibling handler above. Large payloads are then limited by
            // URL length.
            return null;
        }

        [Route("action-categories")]
        [ResponseType(typeof(List<ActionCategory>))]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage GetActionCategories()
        {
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
            // The route is spelled "globob", matching the action name. Clients must use that exact
            // segment.
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK, ServerManager.GlobalObjectsManager.GlobobVersion));
        }

        [Route("server-time")]
        [ResponseType(typeof(DateTime))]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage GetServerTime()
        {
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK, DateTime.Now));
        }


        [Route("connected-clients/count")]
        [ResponseType(typeof(int))]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage GetConnectedClientsCount()
        {
            // The count route is matched as a literal before the longer "connected-clients" path
            // could interfere, since both segments are fixed.
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK, ServerManager.ConnectionManager.ConnectedClients.Length));
        }

        [Route("connected-clients")]
        [ResponseType(typeof(RestApiClientInfo[]))]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage GetConnectedClientsInfo()
        {
            // The list is typed as NoahServerRESTModel.ConnectedClientInfo through the
            // RestApiClientInfo alias.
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
                string stgFileName = Path.GetTempFileName();
                try
                {
                    File.WriteAllBytes(stgFileName, Convert.FromBase64String(file));
                    using (var stgFileStream = new FileStream(stgFileName, FileMode.Open, FileAccess.Read))
                        ServerManager.GlobalObjectsManager.PutNewStorage(stgFileStream);
                }
                finally
                {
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
            // eventType is bound from the URI, and param4 is a required query string value.
            return TryHandle(() =>
            {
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
            // to what fits in a URL.
            return null;
        }

        [Route("database-interface-path")]
        [ResponseType(typeof(string))]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage GetDatabaseInterfacePath()
        {
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK,
                CoreUtil.ServerSettings.Instance.ManagedDatabaseInterface));
        }

        [Route("dataaccessnologin")]
        [ResponseType(typeof(string))]
        [HttpPost]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage DataAccessNoLogin([FromBody] string obj)
        {
            // The object arrives as a raw string body on this POST.
            return null;
        }

        [Route("restcommenabled")]
        [ResponseType(typeof(bool))]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage RESTCommEnabled()
        {
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK,
                CoreUtil.ServerSettings.Instance.RESTCommunication));
        }
        #endregion

    }
}
