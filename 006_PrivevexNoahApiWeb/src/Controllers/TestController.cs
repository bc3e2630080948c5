/*
 * Web API controller whose actions follow the verb-named convention and do no work. Both Get
 * actions return null, and Post, Put and Delete ignore their arguments. None of them carries a
 * Route attribute, so they are reached through convention-based routing.
 */
using Privevex.Noah.Common;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;

namespace Privevex.Noah.Api.Web.Controllers
{
    public class TestController : ApiController
    {
        [FctVersion(Version = "1.0")]
        public IEnumerable<string> Get()
        {
            return null;
        }

        [FctVersion(Version="1.0")]
        public string Get(int id)
        {
            return null;
        }

        [FctVersion(Version="1.0")]
        public void Post([FromBody]string value)
        {
        }

        [FctVersion(Version="1.0")]
        public void Put(int id, [FromBody]string value)
        {
        }

        [FctVersion(Version="1.0")]
        public void Delete(int id)
        {
        }
    }
}
