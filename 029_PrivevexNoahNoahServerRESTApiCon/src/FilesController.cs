using System;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Web.Http;
using System.Web.Http.Description;
using Privevex.Noah.NoahServerRESTModel;
using Privevex.Noah.NoahServerRESTModel.Infrastructure;
using Swashbuckle.Swagger.Annotations;

namespace Privevex.Noah.NoahServerRESTApi.Controllers
{
    /// <summary>
    /// Routes under api/files all work on paths and handles on the server.
    /// </summary>
    [RoutePrefix("api/files")]
    [NoahMobileExceptionFilter]
    [SwaggerResponse(HttpStatusCode.InternalServerError, Type = typeof(ExceptionResponce))]
    public class FilesController : BaseController
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("fileopen")]
        [HttpGet]
        [ResponseType(typeof(Guid))]
        public HttpResponseMessage GetFileOpen([FromUri]string path, string mode, string access)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("fileclose")]
        [HttpPut]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage PutFileClose([FromUri]Guid fileHandle)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("filewrite")]
        [HttpPut]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage PutFileWrite(Guid fileHandle, [FromBody]byte[] data)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("fileread")]
        [HttpGet]
        [ResponseType(typeof(byte[]))]
        public HttpResponseMessage GetFileRead(Guid fileHandle, int count)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("filedelete")]
        [HttpPut]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage PutFileDelete(string path)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("filecopy")]
        [HttpPut]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage PutFileCopy(string sourcePath, string destinationPath)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("filemove")]
        [HttpPut]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage PutFileMove(string sourcePath, string destinationPath)
        {
            return null;
        }
    }
}
