using System;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Description;
using Privevex.Noah.NoahServerRESTApi.Infrastructure;
using Privevex.Noah.NoahServerRESTModel;
using Privevex.Noah.NoahServerRESTModel.Infrastructure;
using Swashbuckle.Swagger.Annotations;

namespace Privevex.Noah.NoahServerRESTApi.Controllers
{
    /// <summary>
    /// Returns list of manufacturers the Noah supports
    /// </summary>
    [RoutePrefix("api/manufacturers")]
    [SwaggerResponse(HttpStatusCode.InternalServerError, Type = typeof(ExceptionResponce))]
    [NoahMobileExceptionFilter]
    public class ManufacturersController : BaseController
    {
        /// <summary>
        /// Gets the list of manufactures supported by Noah
        /// </summary>
        /// <returns>The manufacturer setups</returns>
        [Route("manufacturers")]
        [ResponseType(typeof(System.Collections.Generic.List<Manufacturer>))]
        [HttpGet]
        public HttpResponseMessage GetManufacturers() => TryHandle(() =>
        {
            var actions = new SupportActions();
            // Whatever list the support actions return is sent as it is, with no filtering here.
            var manufacturers = actions.GetManufactures();
            var response = Request.CreateResponse(HttpStatusCode.OK, manufacturers);
            return response;
        });

        /// <summary>
        /// Sets a list of manufacturer setups, that allow manufacturers to communicate with Noah.
        /// If parameter manufacturers is NULL, call returns all manufacturer setups, if connectionGuid isn't empty, 
        /// returns only setups for the given instance.
        /// </summary>
        /// <param name="setups">The setups.</param>
        /// <param name="connectionGuid">The connection GUID.</param>
        [Route("manufacturers/setup")]
        [ResponseType(typeof(Boolean))]
        [HttpPut]
        public HttpResponseMessage PutManufacturerSetups([FromBody] ManufacturerSetup[] setups, Guid connectionGuid) => TryHandle(() =>
        {
            var actions = new SupportActions();
            // Both the setup array and the connection GUID go through unchanged; what a null array
            // or an empty GUID means is left to the support actions.
            actions.SetupManufacturers(setups, connectionGuid);
            return Request.CreateResponse(HttpStatusCode.OK, true);
        });

        /// <summary>
        /// Gets list of setup items based on manufacturers, and a list of setup keys
        /// </summary>
        /// <param name="manufacturerId">The manufacturer id.</param>
        /// <param name="keys">The keys retrieved from GET method manufacturers/{manufacturerId}/setup-keys (parameter manufacturerId)</param>
        [Route("manufacturers/{manufacturerId}/setup")]
        [ResponseType(typeof(System.Collections.Generic.List<ManufacturerSetup>))]
        [HttpGet]
        public HttpResponseMessage GetManufacturerSetup([FromUri] int manufacturerId, [FromUri]string[] keys) =>
            TryHandle(() =>
                {
                    var actions = new SupportActions();
                    // The keys narrow the returned setups; the setup-keys endpoint supplies valid
                    // values for them.
                    var setups = actions.GetManufacturerSetup(manufacturerId, keys);
                    return Request.CreateResponse(HttpStatusCode.OK, setups);
                });

        /// <summary>
        /// Returns list of available setup keys for given manufacturer.
        /// </summary>
        /// <remarks>The result of this method can be provided as parameter in the GET method manufacturers/{manufacturerId}/setup.
        /// This can reduce the set of setups returned by that method call.</remarks>
        /// <param name="manufacturerId">The manufacturer id.</param>
        /// <returns></returns>
        [Route("manufacturers/{manufacturerId}/setup-keys")]
        [HttpGet]
        [ResponseType(typeof(string[]))]
        public HttpResponseMessage GetManufacturerSetupKeys([FromUri] int manufacturerId) => TryHandle(() =>
        {
            var actions = new SupportActions();
            // This list is meant to be passed back as the keys of the manufacturer setup GET call.
            var setupKeys = actions.GetManufacturerSettingsKeys(manufacturerId);
            return Request.CreateResponse(HttpStatusCode.OK, setupKeys);
        });
    }
}
