using System;
using System.Net;

namespace Noah.Cloud.App.ApiClient.Exceptions
{
    /// <summary>
    /// Thrown when the cloud API answers a request with a status other than success.
    /// </summary>
    public class NoahHttpException : Exception
    {
        public NoahHttpException(HttpStatusCode statusCode, string response)
            : base($"The cloud API answered {(int)statusCode} ({statusCode}): {response}")
        {
            StatusCode = statusCode;
            Response = response;
        }

        public HttpStatusCode StatusCode { get; }

        public string Response { get; }
    }
}
