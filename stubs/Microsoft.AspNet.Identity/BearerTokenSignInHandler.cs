// Stand-in for the bearer-token sign-in that Microsoft.AspNet.Identity.Owin and
// Microsoft.Owin.Security.OAuth (UseOAuthBearerTokens: token endpoint and bearer authentication; not
// served) give a Web API app, as a Web API message handler. A POST to TokenEndpoint (the handler of
// the app's token route) with grant_type=password, username and password asks the app's sign-in
// function for the user's identity and answers {access_token, token_type, expires_in, userName}; a
// request with "Authorization: Bearer <token>" then runs as that identity. Tokens live in memory
// until they expire.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;

namespace Microsoft.AspNet.Identity.Owin
{
    public class BearerTokenSignInHandler : DelegatingHandler
    {
        public const string AuthenticationType = "Bearer";

        readonly TimeSpan accessTokenExpireTimeSpan;
        readonly Func<string, string, Task<ClaimsIdentity>> signIn;
        /// <summary>
        /// Unlike the OWIN OAuth server, whose access tokens are protected tickets it decrypts on
        /// each request, a token here is only a key into this dictionary, so tokens end with this
        /// handler instance and are never known to another one.
        /// </summary>
        readonly ConcurrentDictionary<string, Tuple<ClaimsIdentity, DateTime>> tokens = new ConcurrentDictionary<string, Tuple<ClaimsIdentity, DateTime>>();

        /// <param name="signIn">Returns the identity of the user with that name and password, or null.</param>
        public BearerTokenSignInHandler( TimeSpan accessTokenExpireTimeSpan, Func<string, string, Task<ClaimsIdentity>> signIn )
        {
            this.accessTokenExpireTimeSpan = accessTokenExpireTimeSpan;
            this.signIn = signIn;
            TokenEndpoint = new TokenEndpointHandler( this );
        }

        /// <summary>
        /// The handler of the route that issues tokens.
        /// </summary>
        public HttpMessageHandler TokenEndpoint { get; private set; }

        protected override async Task<HttpResponseMessage> SendAsync( HttpRequestMessage request, CancellationToken cancellationToken )
        {
            AuthenticationHeaderValue authorization = request.Headers.Authorization;
            if( authorization != null && string.Equals( authorization.Scheme, AuthenticationType, StringComparison.OrdinalIgnoreCase ) && authorization.Parameter != null )
            {
                Tuple<ClaimsIdentity, DateTime> ticket;
                if( tokens.TryGetValue( authorization.Parameter, out ticket ) )
                {
                    if( ticket.Item2 > DateTime.UtcNow )
                        request.GetRequestContext().Principal = new ClaimsPrincipal( ticket.Item1 );
                    else
                        tokens.TryRemove( authorization.Parameter, out ticket );
                }
            }

            HttpResponseMessage response = await base.SendAsync( request, cancellationToken ).ConfigureAwait( false );
            if( response.StatusCode == HttpStatusCode.Unauthorized && !response.Headers.WwwAuthenticate.Any() )
                response.Headers.WwwAuthenticate.Add( new AuthenticationHeaderValue( AuthenticationType ) );
            return response;
        }

        async Task<HttpResponseMessage> GrantToken( HttpRequestMessage request )
        {
            var form = request.Content == null ? null : await request.Content.ReadAsFormDataAsync().ConfigureAwait( false );
            // Unlike the OWIN authorization server, which serves its token endpoint only over
            // HTTPS unless AllowInsecureHttp is set and asks its provider to validate the client
            // first, this stub grants tokens over any scheme with no client check.
            if( form == null || form["grant_type"] != "password" )
                return Error( request, "unsupported_grant_type", null );

            ClaimsIdentity identity = await signIn( form["username"], form["password"] ).ConfigureAwait( false );
            if( identity == null )
                return Error( request, "invalid_grant", "The user name or password is incorrect." );

            var bytes = new byte[32];
            using( var random = RandomNumberGenerator.Create() )
                random.GetBytes( bytes );
            string token = Convert.ToBase64String( bytes ).TrimEnd( '=' ).Replace( '+', '-' ).Replace( '/', '_' );
            tokens[token] = Tuple.Create( identity, DateTime.UtcNow + accessTokenExpireTimeSpan );

            var body = new Dictionary<string, object>
            {
                { "access_token", token },
                { "token_type", "bearer" },
                { "expires_in", (long)accessTokenExpireTimeSpan.TotalSeconds },
                { "userName", identity.Name }
            };
            HttpResponseMessage response = request.CreateResponse( HttpStatusCode.OK, body );
            response.Headers.CacheControl = new CacheControlHeaderValue() { NoCache = true };
            return response;
        }

        static HttpResponseMessage Error( HttpRequestMessage request, string error, string description )
        {
            var body = new Dictionary<string, string> { { "error", error } };
            if( description != null )
                body["error_description"] = description;
            return request.CreateResponse( HttpStatusCode.BadRequest, body );
        }

        class TokenEndpointHandler : HttpMessageHandler
        {
            readonly BearerTokenSignInHandler owner;

            public TokenEndpointHandler( BearerTokenSignInHandler owner )
            {
                this.owner = owner;
            }

            protected override Task<HttpResponseMessage> SendAsync( HttpRequestMessage request, CancellationToken cancellationToken )
            {
                if( request.Method != HttpMethod.Post )
                    return Task.FromResult( request.CreateResponse( HttpStatusCode.MethodNotAllowed ) );
                return owner.GrantToken( request );
            }
        }
    }
}
