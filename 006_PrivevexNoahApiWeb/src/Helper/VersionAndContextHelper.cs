/*
 * Checks that a mobile client sent a version header, a remote host ID header and a version high
 * enough, and throws a plain Exception that names the calling function when any check fails.
 * CheckVersionGetContext runs the same checks and returns the IdentityContext built by the base
 * class. Both CheckVersion overloads end in the one that takes the ID.
 */
using System;
using System.Globalization;
using System.Net.Http;
using System.Web;
using Privevex.Noah.Public.Model;
using Privevex.Noah.Common;
using Privevex.Noah.Interface;
using System.Data.Entity;

namespace Privevex.Noah.Api.Web.Helper
{
    public class VersionAndContextHelper : IdentityContextHelper
    {
        /// <summary>
        /// Adds the version header only if it is absent, so a version sent by the client is never
        /// replaced.
        /// </summary>
        private static void AddAPIVersionHeader(HttpRequestMessage request, string remoteHostAPIVersion)
        {
            if (!request.Headers.Contains(VersionHeader))
                request.Headers.Add(VersionHeader, remoteHostAPIVersion);
        }

        public static IdentityContext CheckVersionGetContext(HttpRequestMessage request, string userName, string callingFct)
        {
            // The context is built before the version check, so a request without an ID header
            // still gets a context built with Guid.Empty, and the check below then rejects it.
            var result = GetContext(request, userName);
            CheckVersion(request, result.RemoteHostID, callingFct);
            return (result);
        }

        public static void CheckVersion(HttpRequestMessage request, string callingFct)
        {
            Guid remoteHostID = GetRemoteHostID(request);
            CheckVersion(request, remoteHostID, callingFct);
        }

        public static void CheckVersion(HttpRequestMessage request, Guid remoteHostID, string callingFct)
        {
            // The checks run in a fixed order: header present, ID present, then version compared.
            // The first failure is the one reported.
            string remoteHostVersion = GetHeaderValue(request, VersionHeader);

            if (string.IsNullOrEmpty(remoteHostVersion))
            {
                throw new Exception($"{callingFct}: No '{VersionHeader}' header provided. Please update your NOAH Mobile");
            }
            if (remoteHostID == Guid.Empty)
            {
                throw new Exception($"{callingFct}: No '{Constant.RemoteHostIDHeader}' header provided. Please update your NOAH Mobile");
            }

            // Versions are compared as invariant-culture floats, so "1.10" reads as 1.1 and ranks
            // below 1.2. A value that is not a number makes float.Parse throw FormatException
            // instead of the update message.
            if (float.Parse(remoteHostVersion, CultureInfo.InvariantCulture) < float.Parse(Constant.RequiredRemoteHostVersion, CultureInfo.InvariantCulture))
            {
                throw new Exception($"{callingFct}: Mobile version '{remoteHostVersion}'. Please update your NOAH Mobile");
            }

        }
    }
}
