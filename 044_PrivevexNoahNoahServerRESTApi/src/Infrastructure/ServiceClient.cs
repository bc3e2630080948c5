/*
 * Wraps one HttpClient bound to a base address with a 30-second timeout. Get deserializes the JSON
 * answer, and Send discards it. Both block on the async calls and pass every response through
 * Read, which throws on a status other than success. One instance serves calls until it is
 * disposed.
 */
using System;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;

namespace Privevex.Noah.NoahServerRESTApi.Infrastructure
{
    /// <summary>
    /// JSON over HTTP to one of the services the REST API calls; an answer other than success
    /// throws with the service's status and text.
    /// </summary>
    internal sealed class ServiceClient : IDisposable
    {
        private readonly HttpClient client;

        public ServiceClient(Uri baseAddress)
        {
            client = new HttpClient { BaseAddress = baseAddress, Timeout = TimeSpan.FromSeconds(30) };
        }

        public T Get<T>(string path)
        {
            using (var response = client.GetAsync(path).Result)
                return JsonConvert.DeserializeObject<T>(Read(response));
        }

        public void Send(HttpMethod method, string path, object body)
        {
            var request = new HttpRequestMessage(method, path);
            // A null body sends no content, as the rule Delete does.
            if (body != null)
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            using (request)
            using (var response = client.SendAsync(request).Result)
                Read(response);
        }

        private string Read(HttpResponseMessage response)
        {
            string text = response.Content.ReadAsStringAsync().Result;
            // The text is read before the check, so the error message holds the service's reply:
            // the base address joined to the path without its leading slash, the numeric status
            // and the text.
            if (!response.IsSuccessStatusCode)
                throw new InvalidOperationException(string.Format("{0}{1} answered {2}: {3}", client.BaseAddress, response.RequestMessage.RequestUri.PathAndQuery.TrimStart('/'), (int)response.StatusCode, text));
            return text;
        }

        public void Dispose()
        {
            client.Dispose();
        }
    }
}
