using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http;
using System.ServiceModel;
using System.Web.Http;
using System.Web.Http.Description;
using Privevex.Noah.NoahServerRESTApi.Infrastructure;
using Privevex.Noah.NoahServerRESTApi.Infrastructure.AppPermissions;
using Privevex.Noah.NoahServerRESTApi.Infrastructure.DataRequirements;
using Privevex.Noah.NoahServerRESTApi.Packages;
using Privevex.Noah.NoahServerRESTModel;
using Privevex.Noah.NoahServerRESTModel.Exceptions;
using Privevex.Noah.NoahServerRESTModel.Infrastructure;
using Privevex.Noah.NoahServerRESTModel.Requests;
using Privevex.Noah.NoahServerRESTModel.Responses;
using Common.MobileApp;
using Swashbuckle.Swagger.Annotations;

namespace Privevex.Noah.NoahServerRESTApi.Controllers
{
    /// <summary>
    /// The agreement class.
    /// </summary>
    [RoutePrefix("api/noah-mobile")]
    [SwaggerResponse(HttpStatusCode.InternalServerError, Type = typeof(ExceptionResponce))]
    [NoahMobileExceptionFilter]
    public class NoahMobileController : BaseController
    {
        /// <summary>
        /// Accepts the agreement.
        /// </summary>
        /// <param name="agreement">The agreement.</param>
        [Route("agreement")]
        [ResponseType(typeof(Boolean))]
        [HttpPut]
        public HttpResponseMessage AcceptAgreement([FromBody] AcceptDataProcessingAgreement agreement) =>
            TryHandle(() =>
            {
                // The agreement action reports whether errors occurred, so true here means failure
                // and is inverted for the response.
                var hasErrors = AcceptAgreementAction(
                    agreement.AgreementId,
                    agreement.AuthorId);

                if (hasErrors)
                {
                    // Failure still answers 200 with false, so callers must read the body and not
                    // only the status.
                    return Request.CreateResponse(HttpStatusCode.OK, false);
                }

                return Request.CreateResponse(HttpStatusCode.OK, true);
            });

        /// <summary>
        /// Revokes the agreement.
        /// </summary>
        /// <returns></returns>
        [Route("agreement")]
        [ResponseType(typeof(Boolean))]
        [HttpDelete]
        public HttpResponseMessage RevokeAgreement() =>
            TryHandle(() =>
            {
                // Revoking reuses the accept action with empty GUIDs for agreement and author; no
                // other revoke path appears here.
                var hasErrors = AcceptAgreementAction(Guid.Empty, Guid.Empty);
                if (hasErrors)
                {
                    return Request.CreateResponse(HttpStatusCode.OK, false);
                }

                return Request.CreateResponse(HttpStatusCode.OK, true);
            });

        /// <summary>
        /// Gets a list of apps with metadata that present on the server and can be accepted by the user.
        /// </summary>
        /// <returns></returns>
        [Route("apps")]
        [ResponseType(typeof(System.Collections.Generic.List<MobileApp>))]
        [HttpGet]
        public HttpResponseMessage GetApps() => TryHandle(() =>
        {
            var manager = new AppPermissionsManager();
            var apps = manager.GetApps();
            return Request.CreateResponse(HttpStatusCode.OK, apps);
        });

        /// <summary>
        /// Accepts the app permissions (It means application will be executed without future confirmations).
        /// </summary>
        /// <param name="permissionsRequest">The permissions request.</param>
        /// <returns></returns>
        [Route("app-permissions")]
        [ResponseType(typeof(System.Boolean))]
        [HttpPut]
        public HttpResponseMessage PutAppPermissions([FromBody] PutAppPermissionsRequest permissionsRequest) => TryHandle(() =>
        {
            var manager = new AppPermissionsManager();
            manager.PutAppPermissions(
                permissionsRequest.ModuleId,
                permissionsRequest.UserHash?.ToLower(),
                permissionsRequest.PermissionId,
                permissionsRequest.StateId);
            return Request.CreateResponse(HttpStatusCode.OK, true);
        });

        /// <summary>
        /// Gets the state of permissions of application and specified user.
        /// </summary>
        /// <returns></returns>
        [Route("app-permissions")]
        [ResponseType(typeof(System.Collections.Generic.List<AppPermission>))]
        [HttpGet]
        public HttpResponseMessage GetAppPermissions() => TryHandle(() =>
        {
            var manager = new AppPermissionsManager();
            var perms = manager.GetAppPermissions();
            // A null result becomes an empty list, so clients always get a JSON array.
            return Request.CreateResponse(HttpStatusCode.OK, perms ?? new List<AppPermission>());
        });

        /// <summary>
        /// Deletes the accepted permissions (It means application will be able to ask for future confirmations).
        /// </summary>
        /// <returns></returns>
        [Route("app-permissions")]
        [ResponseType(typeof(System.Boolean))]
        [HttpDelete]
        public HttpResponseMessage DeleteAppPermissions([FromBody] DeleteAppPermissionsRequest permissionsRequest) => TryHandle(() =>
        {
            var manager = new AppPermissionsManager();
            manager.RemoveAppPermissions(
                permissionsRequest.ModuleId,
                permissionsRequest.UserHash?.ToLower());
            return Request.CreateResponse(HttpStatusCode.OK, true);
        });

        /// <summary>
        /// Stores the mobile application (Call might not be supported by some server instances)
        /// </summary>
        /// <param name="moduleId">The application module id.</param>
        /// <param name="permissionIds">Mobile permission done by settings in the bob file of application. The user can either accept or deny the permission. Once accepted neither permission nor application are asked again.</param>
        [Route("apps/{moduleId}/permissions")]
        [ResponseType(typeof(Boolean))]
        [HttpPut]
        public HttpResponseMessage PutMobileAppPermissions([FromUri] Int32 moduleId, [FromBody] int[] permissionIds) => TryHandle(() =>
        {
            // The package manager reports whether errors occurred, so the response sends back its
            // negation as success.
            var hasErrors = Privevex.Noah.NoahServerRESTApi.Infrastructure.MobilePackageManager.PutMobileAppPermissions(moduleId, permissionIds );

            return Request.CreateResponse(HttpStatusCode.OK, !hasErrors);
        });

        /// <summary>
        /// Returns mobile app permissions from the bob package
        /// </summary>
        /// <param name="moduleId">The application module id.</param>
        [Route("apps/{moduleId}/permissions")]
        [ResponseType(typeof(GetMobileAppPermissionsResult))]
        [HttpGet]
        public HttpResponseMessage GetMobileAppPermissions([FromUri] Int32 moduleId) => TryHandle(() =>
        {
            var manager = new AppPermissionsManager();
            // The IDs are wrapped in a result object rather than sent as a bare array, matching
            // the declared response type.
            int[] perms = manager.GetMobileAppPermissions(moduleId);
            return Request.CreateResponse(HttpStatusCode.OK, new GetMobileAppPermissionsResult()
            {
                PermissionIds = perms
            });
        });

        /// <summary>
        /// Removes all the previously accepted permissions of the user
        /// </summary>
        /// <param name="moduleId"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        [Route("apps/{moduleId}/permissions")]
        [ResponseType(typeof(Boolean))]
        [HttpDelete]
        public HttpResponseMessage DeleteMobileAppPermissions([FromUri] Int32 moduleId, [FromBody] DeleteMobileAppPermissionsRequest request) => TryHandle(() =>
        {
            var manager = new AppPermissionsManager();
            // Only the user SID from the body is used to pick whose accepted permissions are
            // removed for this module.
            manager.DeleteMobileAppPermissions(moduleId, request.AppUserSid);
            return Request.CreateResponse(HttpStatusCode.OK, true);
        });

        /// <summary>
        /// Modifies one data parameter of mobile app (Call might not be supported by some server instances)
        /// </summary>
        /// <param name="moduleId">The application module id.</param>
        /// <param name="requirements">The data requirement.</param>
        [Route("apps/{moduleId}/data-requirements")]
        [ResponseType(typeof(Boolean))]
        [HttpPut]
        public HttpResponseMessage PutServiceAppDataRequirements([FromUri] Int32 moduleId, [FromBody]
            AppDataRequirements requirements) => TryHandle(
            () =>
            {
                var service = new MobilePackageActions();
                // One requirements object is applied per call for the given module.
                service.PutAppDataRequirements(moduleId, requirements);

                return Request.CreateResponse(HttpStatusCode.OK, true);
            });

        /// <summary>
        /// Returns judgement whether specified hostname can be used on the server
        /// </summary>
        [Route("is-hostname-available")]
        [ResponseType(typeof(Boolean))]
        [HttpPost]
        public HttpResponseMessage IsHostNameAvailable([FromUri] string hostname) => TryHandle(
            () =>
            {
                var service = new MobilePackageActions();
                // The check result is returned as it is with 200; an unavailable name is not an
                // error status.
                var response = service.IsHostNameAvailable(hostname);

                return Request.CreateResponse(HttpStatusCode.OK, response);
            });

        /// <summary>
        /// Adds the name to the remote-host, this will allow the host to access the server under this name until the server is restarted
        /// </summary>
        [Route("remote-hostnames")]
        [ResponseType(typeof(Boolean))]
        [HttpPut]
        public HttpResponseMessage AddNameToRemoteHost([FromBody] AddNameToRemoteHostRequest request) => TryHandle(
            () =>
            {
                var service = new MobilePackageActions();
                // Names added here last only until the server restarts.
                service.AddNameToRemoteHost(request.Hostname);

                return Request.CreateResponse(HttpStatusCode.OK, true);
            });

        /// <summary>
        /// Removes the specified hostname from remote-host names
        /// </summary>
        [Route("remote-hostnames")]
        [ResponseType(typeof(Boolean))]
        [HttpDelete]
        public HttpResponseMessage DeleteNameForRemoteHost([FromBody] DeleteNameForRemoteHostRequest request) => TryHandle(
            () =>
            {
                var service = new MobilePackageActions();
                service.DeleteNameForRemoteHost(request.Hostname);

                return Request.CreateResponse(HttpStatusCode.OK, true);
            });

        /// <summary>
        /// Returns list of hostnames that this remote-host instance will place under control
        /// </summary>
        [Route("remote-hostnames")]
        [ResponseType(typeof(System.Collections.Generic.List<string>))]
        [HttpGet]
        public HttpResponseMessage GetNamesForRemoteHost() => TryHandle(
            () =>
            {
                var service = new MobilePackageActions();
                var hostnames = service.GetNamesForRemoteHost();

                return Request.CreateResponse(HttpStatusCode.OK, hostnames);
            });

        /// <summary>
        /// Information about speculative (for all local services) host name availability check
        /// </summary>
        /// <param name="ownershipKey">The ownership key.</param>
        [Route("claim-remote-hostnames/{ownershipKey}")]
        [HttpGet]
        [ResponseType(typeof(List<string>))]
        public HttpResponseMessage ClaimRemoteHostNames([FromUri] string ownershipKey) => TryHandle(
            () =>
            {
                var service = new MobilePackageActions();
                // The ownership key is passed through unchanged; the claimed names come back as a
                // list.
                var hostnames = service.ClaimRemoteHostNames(ownershipKey);

                return Request.CreateResponse(HttpStatusCode.OK, hostnames);
            });

        /// <summary>
        /// Modifies accept states of applications in bulk from one packet
        /// </summary>
        /// <param name="appsAcceptStates">The app permission states.</param>
        /// <returns></returns>
        [Route("apps/accept-states")]
        [ResponseType(typeof(System.Boolean))]
        [HttpPut]
        public HttpResponseMessage PutAppsAcceptStates(AppAcceptState[] appsAcceptStates) => TryHandle(() =>
        {
            var manager = new AppPermissionsManager();

            // All accept states in the array are handed over in a single call, not one request per
            // app.
            manager.PutAppsAcceptStates(appsAcceptStates);
            return Request.CreateResponse(HttpStatusCode.OK, true);
        });

        /// <summary>
        /// Restarts services
        /// </summary>
        /// <param name="internetService">The internet service flag.</param>
        /// <param name="localService">The local service flag.</param>
        [Route("restart-services")]
        [ResponseType(typeof(Boolean))]
        [HttpPost]
        public HttpResponseMessage RestartMobileServices(Boolean internetService, Boolean localService) => TryHandle(() =>
            {
                var service = new MobilePackageActions();
                // The two flags choose which services restart; when both are false the action gets
                // that choice as given.
                service.RestartMobileServices(internetService, localService);

                return Request.CreateResponse(HttpStatusCode.OK, true);
            });

        /// <summary>
        /// Sets the mobile services state
        /// </summary>
        /// <param name="runInternetService">The internet service state.</param>
        /// <param name="runLocalService">The local service state.</param>
        [Route("services-states")]
        [ResponseType(typeof(Boolean))]
        [HttpPut]
        public HttpResponseMessage PutServicesStates(Boolean? runInternetService = null,
            Boolean? runLocalService = null) => TryHandle(() =>
            {
                var service = new MobilePackageActions();
                service.PutMobileServicesStates(runInternetService, runLocalService);

                return Request.CreateResponse(HttpStatusCode.OK, true);
            });

        /// <summary>
        /// Gets a value indicating whether mobile services should be run
        /// </summary>
        [Route("services-states")]
        [ResponseType(typeof(GetMobileServiceStatesResponse))]
        [HttpGet]
        public HttpResponseMessage GetServicesStates() => TryHandle(
            () =>
            {
                var service = new MobilePackageActions();

                // This returns whether each mobile service should run, as stored by the put call,
                // which is not always its live process state.
                var response = service.GetMobileServicesStates();
                return Request.CreateResponse(HttpStatusCode.OK, response);
            });
    }
}
