/*
 * Stores and returns data chunks for authenticated callers. A POST saves a chunk together with the
 * caller's user name. A GET returns the stored string; when it is longer than one mebi-character
 * it is gzipped and sent as Base64 instead.
 */
using System;
using System.Data.Entity;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using Privevex.Noah.Common;
using Privevex.Noah.Public.Model;
using Privevex.Noah.Interface;

namespace Privevex.Noah.Api.Web.Controllers
{
    [Authorize]
    public class DataChunkController : ApiController
    {
        private readonly IBusinessManager _businessManager;

        [FctVersion(Version = "1.0")]
        public DataChunkController(IBusinessManager businessManager)
        {
            _businessManager = businessManager;
        }

        [FctVersion(Version = "1.0")]
        public HttpResponseMessage Post(DataChunk dataChunk)
        {
            // If there is no HTTP context or no user, the chunk is saved with an empty name, never
            // null.
            string identity = string.Empty;

            if (HttpContext.Current != null && HttpContext.Current.User != null)
            {
                identity = HttpContext.Current.User.Identity.Name != null ? HttpContext.Current.User.Identity.Name : identity;
            }

            _businessManager.SaveDataChunk(dataChunk, identity);
            return Request.CreateResponse(HttpStatusCode.OK);
        }

        [FctVersion(Version = "1.0")]
        public string Get(Guid id)
        {
            // The limit is compared to data.Length, which counts characters, not bytes.
            const int MB = 1024 * 1024;

            string data = _businessManager.GetDataChunk(id);

            // For example, a 2,000,000-character string is over 1,048,576 and is compressed, while
            // a 1,000,000-character string is sent back as plain text.
            if (data.Length > MB)
            {
                var sb = new MemoryStream();
                using (var stream = new MemoryStream())
                {
                    // The writer and the gzip stream must be disposed before the bytes are read,
                    // because disposal flushes the last compressed block; MemoryStream.ToArray
                    // still works after the stream has been closed.
                    using (var zip = new GZipStream(sb, CompressionMode.Compress))
                    using (var writer = new StreamWriter(zip))
                    {
                        writer.Write(data);
                    }

                    var bytes = sb.ToArray();
                    stream.Write(bytes, 0, bytes.Length);
                    stream.Position = 0;

                    byte[] streamAsArray = stream.ToArray();
                    // The compressed result reaches the caller as Base64 text, with nothing in the
                    // response to mark it as compressed.
                    data = Convert.ToBase64String(streamAsArray);
                }
            }

            return data;
        }

    }
}
