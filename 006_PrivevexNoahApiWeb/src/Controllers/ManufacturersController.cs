/*
 * Lists every manufacturer through GET api/manufacturers. The class has no Authorize attribute and
 * no exception filter.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Net.Http;
using System.Web.Http;
using Privevex.Noah.Common;
using Privevex.Noah.Public.Model;
using Privevex.Noah.Interface;

namespace Privevex.Noah.Api.Web.Controllers
{
    public class ManufacturersController : ApiController
    {
        private readonly IBusinessManager _businessManager;

        public ManufacturersController(IBusinessManager businessManager)
        {
            _businessManager = businessManager;
        }

        [FctVersion(Version = "1.0")]
        [HttpGet]
        [Route("api/manufacturers")]
        public List<Manufacturer> Get()
        {
            // The list comes straight from the business manager without being copied or filtered.
            return _businessManager.GetAllManufacturers();
        }
    }
}
