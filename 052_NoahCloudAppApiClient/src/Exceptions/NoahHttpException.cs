using System;
using System.Net;
using System.Runtime.Serialization;

namespace Noah.Cloud.App.ApiClient.Exceptions
{
    /// <summary>
    /// Thrown when the cloud API answers a request with a status other than success. Serializable,
    /// so that it reaches a remoting client of the server's data manager as it was thrown.
    /// </summary>
    [Serializable]
    public class NoahHttpException : Exception
    {
        public NoahHttpException(HttpStatusCode statusCode, string response)
            : base($"The cloud API answered {(int)statusCode} ({statusCode}): {response}")
        {
            StatusCode = statusCode;
            Response = response;
        }

        protected NoahHttpException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            StatusCode = (HttpStatusCode)info.GetInt32(nameof(StatusCode));
            Response = info.GetString(nameof(Response));
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(nameof(StatusCode), (int)StatusCode);
            info.AddValue(nameof(Response), Response);
        }

        public HttpStatusCode StatusCode { get; }

        public string Response { get; }
    }
}
