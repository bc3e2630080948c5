using System;
using System.Collections.Generic;
using System.Net.Http;
using Microsoft.Extensions.Http;

namespace Noah.Cloud.App.ApiClient
{
    /// <summary>
    /// The API client as an application uses it: signed in through the token endpoint, with the
    /// given Polly handlers between the client and the network.
    /// </summary>
    public class DefaultNoahCloudAppApiClient : NoahCloudAppApiClient
    {
        /// <summary>
        /// Client credentials sign-in.
        /// </summary>
        public DefaultNoahCloudAppApiClient(string baseUrl, string tokenEndpointUrl, string clientId, string clientSecret, string clientScope, PolicyHttpMessageHandler[] handlers)
            : base(CreateHttpClient(baseUrl, tokenEndpointUrl, new Dictionary<string, string>
            {
                ["grant_type"] = "client_credentials",
                ["client_id"] = clientId,
                ["client_secret"] = clientSecret,
                ["scope"] = clientScope
            }, handlers))
        {
        }

        private DefaultNoahCloudAppApiClient(HttpClient httpClient)
            : base(httpClient)
        {
        }

        /// <summary>
        /// Refresh token sign-in (no client secret).
        /// </summary>
        public static DefaultNoahCloudAppApiClient FromRefreshToken(string baseUrl, string tokenEndpointUrl, string clientId, string clientScope, string refreshToken, PolicyHttpMessageHandler[] handlers)
        {
            return new DefaultNoahCloudAppApiClient(CreateHttpClient(baseUrl, tokenEndpointUrl, new Dictionary<string, string>
            {
                ["grant_type"] = "refresh_token",
                ["client_id"] = clientId,
                ["refresh_token"] = refreshToken,
                ["scope"] = clientScope
            }, handlers));
        }

        private static HttpClient CreateHttpClient(string baseUrl, string tokenEndpointUrl, Dictionary<string, string> grant, PolicyHttpMessageHandler[] handlers)
        {
            HttpMessageHandler inner = new HttpClientHandler();
            // The policies sit nearest to the network, so a retry also repeats the sign-in header.
            for (int i = handlers.Length - 1; i >= 0; i--)
            {
                handlers[i].InnerHandler = inner;
                inner = handlers[i];
            }
            var tokenHandler = new TokenHandler(tokenEndpointUrl, grant) { InnerHandler = inner };
            return new HttpClient(tokenHandler) { BaseAddress = new Uri(baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/") };
        }
    }
}
