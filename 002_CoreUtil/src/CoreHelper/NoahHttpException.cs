/*
 * Carries a failed HTTP call as an exception. The constructor keeps the status code, the full
 * response body and the headers as properties. The exception message adds the status and at most
 * the first 512 characters of the response. The generic subclass adds a typed result to the same
 * data.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Runtime.Serialization;

namespace CoreHelper
{
    [Serializable]
    public class NoahHttpException : Exception
    {
        public int StatusCode { get; private set; }

        public string Response { get; private set; }

        public Dictionary<string, IEnumerable<string>> Headers { get; private set; }

        /// <summary>
        /// A 2000-character response puts only its first 512 characters into Message, while the
        /// Response property keeps all 2000.
        /// </summary>
        public NoahHttpException(string message, int statusCode, string response,
                                 Dictionary<string, IEnumerable<string>> headers, Exception innerException)
            : base(message + "\n\nStatus: " + statusCode + "\n\nResponse: \n" +
                (response.Length > 512 ? response.Substring(0, 512) : response), innerException)
        {
            if (message == null) throw new ArgumentNullException("message");
            if (response == null) throw new ArgumentNullException("response");
            if (headers == null) throw new ArgumentNullException("headers");

            StatusCode = statusCode;
            Response = response;
            Headers = headers;
        }

        /// <summary>
        /// Restores only what the base Exception reads back, so StatusCode stays 0 and Response and
        /// Headers stay null.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        protected NoahHttpException(SerializationInfo info, StreamingContext context)
           : base(info, context)
        {
            // do nothing
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }

        /// <summary>
        /// Adds the whole response, unlike Message, which holds at most 512 characters of it.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + ", Message: " + Message + ", StatusCode: " + StatusCode +
                ", Response: " + Response;
        }
    }

    [Serializable]
    public class NoahHttpException<TResult> : NoahHttpException
    {
        public TResult Result { get; private set; }

        /// <summary>
        /// The result is stored as given, and the other arguments follow the base constructor's
        /// checks.
        /// </summary>
        public NoahHttpException(string message, int statusCode, string response,
                                 Dictionary<string, IEnumerable<string>> headers, TResult result, Exception innerException)
            : base(message, statusCode, response, headers, innerException)
        {
            Result = result;
        }
    }

}
