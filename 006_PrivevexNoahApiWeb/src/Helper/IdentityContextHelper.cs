/*
 * Base helper that builds an IdentityContext from a request. It reads the remote host ID header
 * and the client IP address and combines them with a user name given by the caller. Its protected
 * members are meant for subclasses such as VersionAndContextHelper.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using Privevex.Noah.Public.Model;

namespace Privevex.Noah.Api.Web.Helper
{
    public class IdentityContextHelper
    {
        /// <summary>
        /// VersionHeader names the request header that carries the client's API version.
        /// </summary>
        protected const string VersionHeader = "api-version";

        /// <summary>
        /// Returns the first value of the named header, or an empty string if the header is
        /// missing; any further values are ignored.
        /// </summary>
        protected static string GetHeaderValue(HttpRequestMessage request, string header)
        {
            string headerValue = string.Empty;
            if (request.Headers.Contains(header))
            {
                headerValue = request.Headers.GetValues(header).First();
            }
            return headerValue;
        }

        protected static Guid GetRemoteHostID(HttpRequestMessage request)
        {
            string headerValue = GetHeaderValue(request, Constant.RemoteHostIDHeader);
            // A missing or empty header gives Guid.Empty, but a value that is not a valid GUID
            // makes Guid.Parse throw FormatException.
            return ((string.IsNullOrEmpty(headerValue)) ? Guid.Empty : Guid.Parse(headerValue));
        }

        protected static IdentityContext GetContext(HttpRequestMessage request, string userName)
        {
            Guid remoteHostID = GetRemoteHostID(request);

            IPAddress clientIp = GetClientIp(request);
            return new IdentityContext() { RemoteHostID = remoteHostID, UserName = userName, ClientAddress = clientIp };
        }

        /// <summary>
        /// Returns IPAddress.None when there is no request or when the request has no
        /// MS_HttpContext property.
        /// </summary>
        private static IPAddress GetClientIp(HttpRequestMessage request = null)
        {
            if (request == null)
                return IPAddress.None;

            const string httpContext = "MS_HttpContext";

            const string clientIp = @"REMOTE_ADDR";

            if (request.Properties.ContainsKey(httpContext))
            {
                // The property key only confirms that the request is hosted in ASP.NET, and the
                // address itself is then read from HttpContext.Current.
                var ctx = HttpContext.Current;
                // IPAddress.Parse throws if REMOTE_ADDR is missing or not a valid address.
                return IPAddress.Parse(ctx.Request.ServerVariables[clientIp]);
            }

            return IPAddress.None;
        }
    }
}
