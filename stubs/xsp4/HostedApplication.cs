// Stand-in for the application host of Mono's xsp4 (Mono.WebServer.XSPApplicationHost): lives in the
// application's AppDomain and runs each request through HttpRuntime.ProcessRequest.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace Mono.WebServer.XSP
{
    public class HostedApplication : MarshalByRefObject
    {
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public byte[] Process( string verb, string path, string query, string remoteAddress, string[] headers, byte[] body,
            out int status, out string reason, out string[] responseHeaders )
        {
            var workerRequest = new WorkerRequest( path.TrimStart( '/' ), query, verb, remoteAddress, headers, body );
            HttpRuntime.ProcessRequest( workerRequest );
            workerRequest.Done.WaitOne();
            status = workerRequest.Status;
            reason = workerRequest.Reason;
            responseHeaders = workerRequest.ResponseHeaders.ToArray();
            return workerRequest.Output.ToArray();
        }

        class WorkerRequest : SimpleWorkerRequest
        {
            readonly string verb, remoteAddress;
            readonly string[] headers;
            readonly byte[] body;
            public readonly ManualResetEvent Done = new ManualResetEvent( false );
            public readonly List<string> ResponseHeaders = new List<string>();
            public readonly MemoryStream Output = new MemoryStream();
            public int Status = 200;
            public string Reason = "OK";

            public WorkerRequest( string page, string query, string verb, string remoteAddress, string[] headers, byte[] body )
                : base( page, query, TextWriter.Null )
            {
                this.verb = verb;
                this.remoteAddress = remoteAddress;
                this.headers = headers;
                this.body = body;
            }

            string Header( string name )
            {
                for( int i = 0; i < headers.Length; i += 2 )
                    if( string.Equals( headers[i], name, StringComparison.OrdinalIgnoreCase ) )
                        return headers[i + 1];
                return null;
            }

            public override string GetHttpVerbName() { return verb; }
            public override string GetRemoteAddress() { return remoteAddress; }
            public override string GetKnownRequestHeader( int index ) { return Header( GetKnownRequestHeaderName( index ) ); }
            public override string GetUnknownRequestHeader( string name ) { return Header( name ); }

            public override string[][] GetUnknownRequestHeaders()
            {
                var unknown = new List<string[]>();
                for( int i = 0; i < headers.Length; i += 2 )
                    if( GetKnownRequestHeaderIndex( headers[i] ) < 0 )
                        unknown.Add( new[] { headers[i], headers[i + 1] } );
                return unknown.ToArray();
            }

            public override byte[] GetPreloadedEntityBody() { return body; }
            public override bool IsEntireEntityBodyIsPreloaded() { return true; }
            public override int ReadEntityBody( byte[] buffer, int size ) { return 0; }
            public override void SendStatus( int statusCode, string statusDescription ) { Status = statusCode; Reason = statusDescription; }
            public override void SendKnownResponseHeader( int index, string value ) { ResponseHeaders.Add( GetKnownResponseHeaderName( index ) ); ResponseHeaders.Add( value ); }
            public override void SendUnknownResponseHeader( string name, string value ) { ResponseHeaders.Add( name ); ResponseHeaders.Add( value ); }
            public override void SendResponseFromMemory( byte[] data, int length ) { Output.Write( data, 0, length ); }
            public override void EndOfRequest() { Done.Set(); }
        }
    }
}
