/*
 * Lets clients use files on the server's file system, both by path and by handle. fileopen opens a
 * FileStream and answers a new guid under which the stream stays in a static table; filewrite and
 * fileread use that handle, and fileclose removes the stream and disposes it. Calls must follow
 * that order: a handle used before open or after close makes GetOpenFile throw NoahException,
 * which the filter reports with the reason NoahException. Every lookup and change of the table
 * takes its lock, and each stream is locked during its own reads and writes, so two requests on
 * one handle do not interleave.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Web.Http;
using System.Web.Http.Description;
using Privevex.Noah.NoahServerRESTModel;
using Privevex.Noah.NoahServerRESTModel.Exceptions;
using Privevex.Noah.NoahServerRESTModel.Infrastructure;
using Swashbuckle.Swagger.Annotations;

namespace Privevex.Noah.NoahServerRESTApi.Controllers
{
    [RoutePrefix("api/files")]
    [NoahMobileExceptionFilter]
    [SwaggerResponse(HttpStatusCode.InternalServerError, Type = typeof(ExceptionResponce))]
    public class FilesController : BaseController
    {
        /// <summary>
        /// The files opened by fileopen, by the handle it answered; shared by all requests until
        /// fileclose.
        /// </summary>
        private static readonly Dictionary<Guid, FileStream> openFiles = new Dictionary<Guid, FileStream>();

        /// <summary>
        /// The open file of a handle; a handle that is not open is a NoahException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static FileStream GetOpenFile(Guid fileHandle)
        {
            FileStream file;
            lock (openFiles)
            {
                if (!openFiles.TryGetValue(fileHandle, out file))
                    throw new NoahException("The file handle " + fileHandle + " is not open.");
            }
            return file;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("fileopen")]
        [HttpGet]
        [ResponseType(typeof(Guid))]
        public HttpResponseMessage GetFileOpen([FromUri]string path, string mode, string access)
        {
            // mode and access are the names of FileMode and FileAccess members, e.g. OpenOrCreate
            // and ReadWrite.
            return TryHandle(() =>
            {
                // Enum.Parse ignores case, so openorcreate also works, and it also accepts numeric
                // strings; an unknown name throws ArgumentException before any file is opened.
                var file = new FileStream(path, (FileMode)Enum.Parse(typeof(FileMode), mode, true),
                    (FileAccess)Enum.Parse(typeof(FileAccess), access, true));
                // The handle is a fresh guid and has no link to the path, so opening the same path
                // twice, if the sharing allows it, gives two independent handles.
                Guid fileHandle = Guid.NewGuid();
                lock (openFiles)
                    openFiles[fileHandle] = file;
                return Request.CreateResponse(HttpStatusCode.OK, fileHandle);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("fileclose")]
        [HttpPut]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage PutFileClose([FromUri]Guid fileHandle)
        {
            return TryHandle(() =>
            {
                // The lookup comes first, so an unknown handle throws before anything is removed.
                FileStream file = GetOpenFile(fileHandle);
                lock (openFiles)
                    openFiles.Remove(fileHandle);
                // The stream leaves the table before it is disposed, so later calls with this
                // handle fail in GetOpenFile rather than on a closed stream.
                file.Dispose();
                return Request.CreateResponse(HttpStatusCode.OK, true);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("filewrite")]
        [HttpPut]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage PutFileWrite(Guid fileHandle, [FromBody]byte[] data)
        {
            // Writes at the file's position, which moves on past the data.
            return TryHandle(() =>
            {
                FileStream file = GetOpenFile(fileHandle);
                lock (file)
                {
                    // Writes the whole body, and Flush moves the bytes out of the stream's buffer
                    // before the answer is sent.
                    file.Write(data, 0, data.Length);
                    file.Flush();
                }
                return Request.CreateResponse(HttpStatusCode.OK, true);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("fileread")]
        [HttpGet]
        [ResponseType(typeof(byte[]))]
        public HttpResponseMessage GetFileRead(Guid fileHandle, int count)
        {
            // Reads up to count bytes from the file's position; fewer at the end of the file.
            return TryHandle(() =>
            {
                FileStream file = GetOpenFile(fileHandle);
                // The buffer is sized from count up front: a negative count throws
                // OverflowException, and a large one allocates that much memory even if the file
                // is short.
                var buffer = new byte[count];
                int read = 0;
                lock (file)
                {
                    int n;
                    // Read may return fewer bytes than asked, so the loop runs until count is
                    // reached or Read returns 0 at end of file; with count 10 and 4 bytes left,
                    // one read returns 4, the next returns 0, and read ends at 4.
                    while (read < count && (n = file.Read(buffer, read, count - read)) > 0)
                        read += n;
                }
                // Trims the buffer to the bytes actually read, so that example answers 4 bytes,
                // and a read at end of file answers an empty array.
                Array.Resize(ref buffer, read);
                return Request.CreateResponse(HttpStatusCode.OK, buffer);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("filedelete")]
        [HttpPut]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage PutFileDelete(string path)
        {
            return TryHandle(() =>
            {
                // File.Delete does not throw when the file does not exist, so deleting twice still
                // answers true.
                File.Delete(path);
                return Request.CreateResponse(HttpStatusCode.OK, true);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("filecopy")]
        [HttpPut]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage PutFileCopy(string sourcePath, string destinationPath)
        {
            return TryHandle(() =>
            {
                // Without the overwrite flag, File.Copy throws IOException when the destination
                // exists.
                File.Copy(sourcePath, destinationPath);
                return Request.CreateResponse(HttpStatusCode.OK, true);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("filemove")]
        [HttpPut]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage PutFileMove(string sourcePath, string destinationPath)
        {
            return TryHandle(() =>
            {
                // File.Move also fails when the destination exists, and leaves the source where it
                // was.
                File.Move(sourcePath, destinationPath);
                return Request.CreateResponse(HttpStatusCode.OK, true);
            });
        }
    }
}
