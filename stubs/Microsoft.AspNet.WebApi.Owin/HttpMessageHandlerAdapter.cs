// Stand-in for System.Web.Http.Owin.HttpMessageHandlerAdapter of Microsoft.AspNet.WebApi.Owin (not
// served): turns the OWIN environment into an HttpRequestMessage for the handler and writes the
// HttpResponseMessage back. The environment stays in request.Properties["MS_OwinEnvironment"].
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Hosting;

namespace System.Web.Http.Owin
{
    public class HttpMessageHandlerAdapter
    {
        readonly HttpMessageInvoker invoker;

        public HttpMessageHandlerAdapter( HttpMessageHandler messageHandler )
        {
            invoker = new HttpMessageInvoker( messageHandler, false );
        }

        /// <summary>
        /// This never calls a later middleware and sets no request principal from the OWIN user.
        /// The library's adapter passes unmatched routes on and gives the request the user as its
        /// principal.
        /// </summary>
        public async Task Invoke( IDictionary<string, object> environment )
        {
            var requestHeaders = (IDictionary<string, string[]>)environment["owin.RequestHeaders"];
            string[] host;
            string uri = (string)environment["owin.RequestScheme"] + "://" +
                ( requestHeaders.TryGetValue( "Host", out host ) ? host[0] : "localhost" ) +
                Uri.EscapeUriString( (string)environment["owin.RequestPathBase"] + (string)environment["owin.RequestPath"] );
            string query = (string)environment["owin.RequestQueryString"];
            if( !string.IsNullOrEmpty( query ) )
                uri += "?" + query;

            using( var request = new HttpRequestMessage( new HttpMethod( (string)environment["owin.RequestMethod"] ), uri ) )
            {
                request.Content = new StreamContent( (Stream)environment["owin.RequestBody"] );
                foreach( var header in requestHeaders )
                {
                    if( !request.Headers.TryAddWithoutValidation( header.Key, header.Value ) )
                        request.Content.Headers.TryAddWithoutValidation( header.Key, header.Value );
                }
                request.Properties["MS_OwinEnvironment"] = environment;
                object isLocal;
                if( environment.TryGetValue( "server.IsLocal", out isLocal ) )
                    request.Properties[HttpPropertyKeys.IsLocalKey] = new Lazy<bool>( () => (bool)isLocal );

                object callCancelled;
                environment.TryGetValue( "owin.CallCancelled", out callCancelled );
                // A handler exception escapes Invoke here, while the library turns it into an
                // error response.
                using( HttpResponseMessage response = await invoker.SendAsync( request, callCancelled is CancellationToken ? (CancellationToken)callCancelled : CancellationToken.None ).ConfigureAwait( false ) )
                {
                    environment["owin.ResponseStatusCode"] = (int)response.StatusCode;
                    environment["owin.ResponseReasonPhrase"] = response.ReasonPhrase;
                    var responseHeaders = (IDictionary<string, string[]>)environment["owin.ResponseHeaders"];
                    foreach( var header in response.Headers )
                        responseHeaders[header.Key] = new List<string>( header.Value ).ToArray();
                    if( response.Content != null )
                    {
                        foreach( var header in response.Content.Headers )
                            responseHeaders[header.Key] = new List<string>( header.Value ).ToArray();
                        await response.Content.CopyToAsync( (Stream)environment["owin.ResponseBody"] ).ConfigureAwait( false );
                    }
                }
            }
        }
    }
}
