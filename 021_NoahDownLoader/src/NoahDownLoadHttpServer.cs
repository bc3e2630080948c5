/*
 * Serves files over HTTP from one folder on a background thread. The URL path is unescaped,
 * stripped of its leading slash and resolved below the root path, and the whole file is sent. A
 * missing file gets 404, and a failure while reading or writing gets 500. Start must run before
 * requests are answered; Stop closes the listener, which ends the loop.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace NoahDownLoader
{
    /// <summary>
    /// Local HTTP server that hands out the downloaded files: a GET of /product/build/file answers with
    /// that file below the shared folder.
    /// </summary>
    public class NoahDownLoadHttpServer
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string rootPath;
        private Thread listenThread;

        public NoahDownLoadHttpServer(string prefix, string httpPath)
        {
            listener.Prefixes.Add(prefix);
            // Resolved once to an absolute path, so a relative folder does not follow later
            // changes of the current directory.
            rootPath = Path.GetFullPath(httpPath);
        }

        public bool Start()
        {
            listener.Start();
            listenThread = new Thread(Listen);
            // A background thread does not keep the process alive after the rest of the program
            // ends.
            listenThread.IsBackground = true;
            listenThread.Start();
            return true;
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    // GetContext throws once Stop has closed the listener, and returning here ends
                    // the thread.
                    return;
                }
                try
                {
                    // Example: with root C:\share, the path /prod/12/a%20b.zip resolves to
                    // C:\share\prod\12\a b.zip.
                    string fileName = Path.GetFullPath(Path.Combine(rootPath, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/')));
                    if (File.Exists(fileName))
                    {
                        byte[] content = File.ReadAllBytes(fileName);
                        context.Response.ContentLength64 = content.Length;
                        context.Response.OutputStream.Write(content, 0, content.Length);
                    }
                    else
                    {
                        context.Response.StatusCode = 404;
                    }
                }
                catch (Exception ex)
                {
                    log4net.l.log.Error("Local HTTP server request failed", ex);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }
    }
}
