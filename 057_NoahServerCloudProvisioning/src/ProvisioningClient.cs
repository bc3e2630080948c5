using System;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using NoahServerPublic.Model;

namespace NoahServerCloudProvisioning
{
  /// <summary>
  /// The client of the cloud provisioning service that registers a remote host: the cloud Web
  /// API's api/Provisioning (POST a new remote host, GET its configuration with its keys).
  /// </summary>
  public class ProvisioningClient : IDisposable
  {
    const string ApiVersion = "1.0";
    readonly HttpClient client;

    public ProvisioningClient(Uri baseAddress)
    {
      client = new HttpClient { BaseAddress = baseAddress, Timeout = TimeSpan.FromSeconds(30) };
      client.DefaultRequestHeaders.Add("api-version", ApiVersion);
    }

    /// <summary>
    /// Registers a new remote host under the name; its configuration.
    /// </summary>
    public RemoteHostConfig NewRemoteHostConfig(string name)
    {
      string json = JsonConvert.SerializeObject(new { Name = name });
      using (HttpResponseMessage response = client.PostAsync("api/Provisioning", new StringContent(json, Encoding.UTF8, "application/json")).Result)
      {
        response.EnsureSuccessStatusCode();
        return JsonConvert.DeserializeObject<RemoteHostConfig>(response.Content.ReadAsStringAsync().Result);
      }
    }

    /// <summary>
    /// The names and keys of a registered remote host; null when the service does not know it.
    /// </summary>
    public ConnectionKeys GetConnectionKeys(Guid remoteHostId)
    {
      using (HttpResponseMessage response = client.GetAsync("api/Provisioning/" + remoteHostId).Result)
      {
        if (response.StatusCode == HttpStatusCode.NotFound || response.StatusCode == HttpStatusCode.NoContent)
          return null;
        response.EnsureSuccessStatusCode();
        return JsonConvert.DeserializeObject<ConnectionKeys>(response.Content.ReadAsStringAsync().Result);
      }
    }

    public void Dispose()
    {
      client.Dispose();
    }
  }
}
