// Stand-in for the maker's update web service: hosts the SOAP service at <base>NoahWebUpdate and
// the build files at <base>files/ on the given (loopback) base address.
using System;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.Threading;

namespace WebUpdateService
{
    public class UpdateServiceHost : IDisposable
    {
        private readonly ServiceHost serviceHost;
        private readonly HttpListener fileListener = new HttpListener();
        private readonly string updateFolder;

        public UpdateServiceHost(string updateFolder, string baseUrl)
        {
            this.updateFolder = Path.GetFullPath(updateFolder);
            serviceHost = new ServiceHost(new UpdateService(this.updateFolder, baseUrl + "files/"), new Uri(baseUrl + "NoahWebUpdate"));
            // Exact: listen on the address given, not on every interface.
            serviceHost.AddServiceEndpoint(typeof(IWebUpdate), new BasicHttpBinding { HostNameComparisonMode = HostNameComparisonMode.Exact }, "");
            fileListener.Prefixes.Add(baseUrl + "files/");
        }

        public void Open()
        {
            serviceHost.Open();
            fileListener.Start();
            new Thread(ServeFiles) { IsBackground = true }.Start();
        }

        private void ServeFiles()
        {
            while (fileListener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = fileListener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                // /files/<ModuleId>/<BuildNumber>/<file>
                string relative = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).Substring("/files/".Length);
                string fileName = Path.Combine(updateFolder, relative);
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
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            fileListener.Close();
            serviceHost.Close();
        }
    }
}
