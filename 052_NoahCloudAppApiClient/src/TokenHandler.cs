/*
 * Puts a bearer token on each request and passes it to the inner handler. The token is cached with
 * an expiry time. Only one caller at a time may read or renew it, so callers that arrive together
 * wait for a single fetch. After a 401 on a request with no body, a new token is forced and the
 * request is sent once more.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Noah.Cloud.App.ApiClient.Exceptions;

namespace Noah.Cloud.App.ApiClient
{
    /// <summary>
    /// Signs in at the token endpoint (OAuth2 client credentials or refresh token grant) and puts
    /// the access token on every request. A new token is fetched when the old one has expired or
    /// the API answers 401.
    /// </summary>
    internal class TokenHandler : DelegatingHandler
    {
        private readonly string tokenEndpointUrl;
        /// <summary>
        /// The grant fields posted as the form body. The dictionary is changed in place when the
        /// endpoint returns a new refresh token.
        /// </summary>
        private readonly Dictionary<string, string> grant;
        /// <summary>
        /// Has one slot, so reading and renewing the cached token never overlap.
        /// </summary>
        private readonly SemaphoreSlim tokenLock = new SemaphoreSlim(1, 1);
        private string accessToken;
        private DateTime expiresAt;

        internal TokenHandler(string tokenEndpointUrl, Dictionary<string, string> grant)
        {
            this.tokenEndpointUrl = tokenEndpointUrl;
            this.grant = grant;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", await GetTokenAsync(false, cancellationToken));
            HttpResponseMessage response = await base.SendAsync(request, cancellationToken);
            // Only a request with no body is sent a second time; a request with a body gets its
            // 401 returned as it is.
            if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized && request.Content == null)
            {
                response.Dispose();
                // Passing true skips the cache, so a new token is fetched even if the cached one
                // has not reached its expiry.
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", await GetTokenAsync(true, cancellationToken));
                response = await base.SendAsync(request, cancellationToken);
            }
            return response;
        }

        private async Task<string> GetTokenAsync(bool renew, CancellationToken cancellationToken)
        {
            await tokenLock.WaitAsync(cancellationToken);
            try
            {
                if (!renew && accessToken != null && DateTime.UtcNow < expiresAt)
                {
                    return accessToken;
                }
                // base.SendAsync sends the token request straight to the inner handler, so it
                // carries no bearer header and does not come back into this method.
                using (var tokenRequest = new HttpRequestMessage(HttpMethod.Post, tokenEndpointUrl) { Content = new FormUrlEncodedContent(grant) })
                using (HttpResponseMessage response = await base.SendAsync(tokenRequest, cancellationToken))
                {
                    string body = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new NoahHttpException(response.StatusCode, body);
                    }
                    JObject token = JObject.Parse(body);
                    accessToken = (string)token["access_token"];
                    // A token is renewed a little before it runs out.
                    expiresAt = DateTime.UtcNow.AddSeconds(((int?)token["expires_in"] ?? 3600) - 30);
                    // A returned refresh token replaces the stored one only for a refresh token
                    // grant, so the next renewal posts the newest one.
                    if (token["refresh_token"] != null && grant.ContainsKey("refresh_token"))
                    {
                        grant["refresh_token"] = (string)token["refresh_token"];
                    }
                    return accessToken;
                }
            }
            finally
            {
                // Released in finally, so a failed or cancelled fetch does not block later
                // callers.
                tokenLock.Release();
            }
        }
    }
}
