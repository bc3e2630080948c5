// Stand-in for the OwinHttpListener server of Microsoft.Owin.Host.HttpListener (not served): each
// request becomes an OWIN environment for the app; the response is buffered and then sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Owin.Hosting
{
    using AppFunc = Func<IDictionary<string, object>, Task>;

    class HttpListenerServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly AppFunc app;
        readonly CancellationTokenSource appDisposing;
        readonly string pathBase;

        public HttpListenerServer( string url, AppFunc app, CancellationTokenSource appDisposing )
        {
            this.app = app;
            this.appDisposing = appDisposing;

            string prefix = url.EndsWith( "/" ) ? url : url + "/";
            pathBase = new Uri( prefix.Replace( "://+", "://localhost" ).Replace( "://*", "://localhost" ) ).AbsolutePath.TrimEnd( '/' );
            listener.Prefixes.Add( prefix );
            listener.Start();
            Task.Run( AcceptLoop );
        }

        async Task AcceptLoop()
        {
            while( listener.IsListening )
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync().ConfigureAwait( false );
                }
                catch( Exception )
                {
                    // The listener was stopped.
                    return;
                }
                var ignored = Task.Run( () => ProcessRequest( context ) );
            }
        }

        async Task ProcessRequest( HttpListenerContext context )
        {
            HttpListenerRequest request = context.Request;
            HttpListenerResponse response = context.Response;
            try
            {
                var requestHeaders = new Dictionary<string, string[]>( StringComparer.OrdinalIgnoreCase );
                foreach( string name in request.Headers.AllKeys )
                    requestHeaders[name] = request.Headers.GetValues( name ) ?? new string[0];
                var responseHeaders = new Dictionary<string, string[]>( StringComparer.OrdinalIgnoreCase );
                // The whole body is held in memory and sent after the app finishes, while the
                // library's listener streams the body as the app writes it.
                var responseBody = new MemoryStream();

                string path = Uri.UnescapeDataString( request.Url.AbsolutePath );
                // There is no server.OnSendingHeaders entry. owin.CallCancelled is the host-wide
                // disposal token, not a token cancelled when this client disconnects as the
                // library provides.
                var environment = new Dictionary<string, object>( StringComparer.Ordinal )
                {
                    { "owin.Version", "1.0" },
                    { "owin.CallCancelled", appDisposing.Token },
                    { "owin.RequestProtocol", "HTTP/" + request.ProtocolVersion.ToString( 2 ) },
                    { "owin.RequestMethod", request.HttpMethod },
                    { "owin.RequestScheme", request.Url.Scheme },
                    { "owin.RequestPathBase", pathBase },
                    { "owin.RequestPath", path.Substring( Math.Min( pathBase.Length, path.Length ) ) },
                    { "owin.RequestQueryString", request.Url.Query.TrimStart( '?' ) },
                    { "owin.RequestHeaders", requestHeaders },
                    { "owin.RequestBody", request.InputStream },
                    { "owin.ResponseHeaders", responseHeaders },
                    { "owin.ResponseBody", responseBody },
                    { "server.RemoteIpAddress", request.RemoteEndPoint.Address.ToString() },
                    { "server.RemotePort", request.RemoteEndPoint.Port.ToString() },
                    { "server.LocalIpAddress", request.LocalEndPoint.Address.ToString() },
                    { "server.LocalPort", request.LocalEndPoint.Port.ToString() },
                    { "server.IsLocal", request.IsLocal },
                };

                await app( environment ).ConfigureAwait( false );

                object status;
                response.StatusCode = environment.TryGetValue( "owin.ResponseStatusCode", out status ) ? (int)status : 200;
                object reasonPhrase;
                if( environment.TryGetValue( "owin.ResponseReasonPhrase", out reasonPhrase ) && reasonPhrase != null )
                    response.StatusDescription = (string)reasonPhrase;
                foreach( var header in responseHeaders )
                {
                    if( string.Equals( header.Key, "Content-Length", StringComparison.OrdinalIgnoreCase ) )
                        continue;
                    if( string.Equals( header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase ) )
                        response.ContentType = string.Join( ", ", header.Value );
                    else
                        foreach( string value in header.Value )
                            response.AppendHeader( header.Key, value );
                }
                response.ContentLength64 = responseBody.Length;
                responseBody.Position = 0;
                await responseBody.CopyToAsync( response.OutputStream ).ConfigureAwait( false );
            }
            catch( Exception ex )
            {
                System.Diagnostics.Trace.WriteLine( ex );
                try
                {
                    response.StatusCode = 500;
                }
                catch( Exception )
                {
                }
            }
            finally
            {
                try
                {
                    response.Close();
                }
                catch( Exception )
                {
                }
            }
        }

        public void Dispose()
        {
            appDisposing.Cancel();
            listener.Stop();
            listener.Close();
        }
    }
}
