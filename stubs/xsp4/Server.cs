// Stand-in for Mono's xsp4 (Mono.WebServer.XSP.Server; Debian's build does not start on Mono 6.8):
// serves one ASP.NET application from --root on --address:--port over HttpListener. The application
// runs in its own AppDomain made by System.Web.Hosting.ApplicationHost, as under xsp4; this assembly
// is copied to the application's bin folder so that domain can load it. Options: --root, --port,
// --address, --nonstop (else Return stops it).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace Mono.WebServer.XSP
{
    public static class Server
    {
        public static int Main( string[] args )
        {
            string root = ".", address = "0.0.0.0";
            int port = 8080;
            bool nonstop = false;
            for( int i = 0; i < args.Length; i++ )
            {
                switch( args[i] )
                {
                    case "--root": root = args[++i]; break;
                    case "--port": port = int.Parse( args[++i] ); break;
                    case "--address": address = args[++i]; break;
                    case "--nonstop": nonstop = true; break;
                    // Only these four options are read here; xsp4 itself also takes others, such
                    // as --applications and --verbose, which this stub rejects as unknown with
                    // exit code 1.
                    default:
                        Console.Error.WriteLine( "Unknown option " + args[i] );
                        return 1;
                }
            }
            root = Path.GetFullPath( root );
            File.Copy( typeof( Server ).Assembly.Location, Path.Combine( root, "bin", "xsp4.exe" ), true );
            var host = (HostedApplication)System.Web.Hosting.ApplicationHost.CreateApplicationHost( typeof( HostedApplication ), "/", root );

            var listener = new HttpListener();
            listener.Prefixes.Add( "http://" + ( address == "0.0.0.0" ? "+" : address ) + ":" + port + "/" );
            listener.Start();
            Console.WriteLine( "xsp4" );
            Console.WriteLine( "Listening on address: " + address );
            Console.WriteLine( "Root directory: " + root );
            Console.WriteLine( "Listening on port: " + port );
            listener.BeginGetContext( OnContext, Tuple.Create( listener, host ) );
            if( nonstop )
                System.Threading.Thread.Sleep( System.Threading.Timeout.Infinite );
            Console.WriteLine( "Hit Return to stop the server." );
            Console.ReadLine();
            listener.Close();
            return 0;
        }

        static void OnContext( IAsyncResult result )
        {
            var state = (Tuple<HttpListener, HostedApplication>)result.AsyncState;
            HttpListenerContext context;
            try
            {
                context = state.Item1.EndGetContext( result );
            }
            catch( Exception )
            {
                return;
            }
            state.Item1.BeginGetContext( OnContext, state );

            HttpListenerRequest request = context.Request;
            HttpListenerResponse response = context.Response;
            try
            {
                var headers = new List<string>();
                foreach( string name in request.Headers.AllKeys )
                {
                    headers.Add( name );
                    headers.Add( request.Headers[name] );
                }
                var body = new MemoryStream();
                request.InputStream.CopyTo( body );
                int status;
                string reason;
                string[] responseHeaders;
                byte[] output = state.Item2.Process( request.HttpMethod, request.Url.AbsolutePath, request.Url.Query.TrimStart( '?' ), request.RemoteEndPoint.Address.ToString(),
                    headers.ToArray(), body.ToArray(), out status, out reason, out responseHeaders );
                response.StatusCode = status;
                response.StatusDescription = reason;
                for( int i = 0; i < responseHeaders.Length; i += 2 )
                {
                    switch( responseHeaders[i] )
                    {
                        case "Content-Length": case "Transfer-Encoding": case "Connection": case "Keep-Alive": case "Server": case "Date": break;
                        case "Content-Type": response.ContentType = responseHeaders[i + 1]; break;
                        default: response.Headers.Add( responseHeaders[i], responseHeaders[i + 1] ); break;
                    }
                }
                response.OutputStream.Write( output, 0, output.Length );
            }
            catch( Exception e )
            {
                Console.Error.WriteLine( e );
                response.StatusCode = 500;
            }
            response.Close();
        }
    }
}
