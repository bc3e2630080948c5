/*
 * Serves the provisioning HTTP calls the relay host makes, and starts the local Service Bus server
 * that the answers point to, both on free loopback ports. A background thread takes one request at
 * a time. A POST registers a new remote host id under the name in its JSON body. Any other request
 * whose path has three segments gets the connection keys for the id in the last segment. Tests
 * poll RemoteHosts, which that thread fills, through WaitFor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.ServiceBus;
using Newtonsoft.Json;

namespace NoahServerCore.Tests
{
    /// <summary>
    /// What the cloud Web API's provisioning (006's api/Provisioning) answers the relay
    /// host, until 006 serves it: a new remote host for a POST, its keys (the Service Bus
    /// stand-in started here, queue "q-{id}") for a GET. Also starts that stand-in.
    /// </summary>
    public class TestProvisioning : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly ServiceBusServer ServiceBus = new ServiceBusServer();
        public readonly string ServiceBusNamespace;
        public readonly string Address;
        /// <summary>
        /// The serving thread appends to it under a lock on the list itself, in the order of
        /// registration.
        /// </summary>
        public readonly List<Guid> RemoteHosts = new List<Guid>();

        public TestProvisioning()
        {
            ServiceBusNamespace = "127.0.0.1:" + FreePort();
            ServiceBus.Start( "http://" + ServiceBusNamespace + "/" );
            Address = "http://127.0.0.1:" + FreePort() + "/";
            listener.Prefixes.Add( Address );
            listener.Start();
            new Thread( Serve ) { IsBackground = true }.Start();
        }

        public static int FreePort()
        {
            // Port 0 lets the system choose; the listener is stopped before returning so that the
            // caller can bind the port.
            var l = new TcpListener( IPAddress.Loopback, 0 );
            l.Start();
            int port = ( (IPEndPoint)l.LocalEndpoint ).Port;
            l.Stop();
            return port;
        }

        public string QueueOf( Guid remoteHost )
        {
            return "q-" + remoteHost;
        }

        /// <summary>
        /// Whether the Service Bus stand-in holds the queue.
        /// </summary>
        public bool HasQueue( string name )
        {
            return new NamespaceManager( new Uri( "sb://" + ServiceBusNamespace + "/" ), null ).QueueExists( name );
        }

        public static bool WaitFor( Func<bool> condition, int ms = 15000 )
        {
            // Polls every 50 ms until the deadline and checks once more after it, so a condition
            // that turns true right at the end still counts.
            for( DateTime until = DateTime.UtcNow.AddMilliseconds( ms ); DateTime.UtcNow < until; Thread.Sleep( 50 ) )
                if( condition() )
                    return true;
            return condition();
        }

        void Serve()
        {
            while( listener.IsListening )
            {
                HttpListenerContext context;
                // GetContext throws once Dispose closes the listener, and that ends the thread.
                try { context = listener.GetContext(); }
                catch( Exception ) { return; }
                string answer = null;
                // For a GET of api/Provisioning/{id} the split gives three parts, the third being
                // the remote host id.
                string[] path = context.Request.Url.AbsolutePath.Trim( '/' ).Split( '/' );
                if( context.Request.HttpMethod == "POST" )
                {
                    // The POST body must be JSON with a Name, which is echoed back with the new
                    // id.
                    string name = (string)JsonConvert.DeserializeObject<dynamic>( new StreamReader( context.Request.InputStream ).ReadToEnd() ).Name;
                    var id = Guid.NewGuid();
                    lock( RemoteHosts )
                        RemoteHosts.Add( id );
                    answer = JsonConvert.SerializeObject( new { RemoteHostID = id, Name = name } );
                }
                else if( path.Length == 3 )
                    answer = JsonConvert.SerializeObject( new { RemoteHostID = Guid.Parse( path[2] ), SbName = ServiceBusNamespace, SbQueueName = "listen", QueueKey = "key", QueueName = QueueOf( Guid.Parse( path[2] ) ) } );
                byte[] bytes = Encoding.UTF8.GetBytes( answer ?? "" );
                // A request that matched neither case gets 404 with an empty body.
                context.Response.StatusCode = answer == null ? 404 : 200;
                context.Response.OutputStream.Write( bytes, 0, bytes.Length );
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            // Closing the listener first ends the serving thread before the Service Bus server is
            // disposed.
            listener.Close();
            ServiceBus.Dispose();
        }
    }
}
