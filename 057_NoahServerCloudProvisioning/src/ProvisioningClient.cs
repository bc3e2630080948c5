using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NoahServerPublic.Model;

namespace NoahServerCloudProvisioning
{
  /// <summary>
  /// The client of the cloud provisioning service that registers a remote host: the cloud Web
  /// API's api/Provisioning (POST a new remote host, GET its configuration with its keys). The
  /// service answers signed-in users only: with a user name, the client first signs in at Token.
  /// </summary>
  public class ProvisioningClient : IDisposable
  {
    const string ApiVersion = "1.0";
    readonly HttpClient client;
    readonly string userName, password;

    public ProvisioningClient(Uri baseAddress, string userName, string password)
    {
      client = new HttpClient { BaseAddress = baseAddress, Timeout = TimeSpan.FromSeconds(30) };
      client.DefaultRequestHeaders.Add("api-version", ApiVersion);
      this.userName = userName;
      this.password = password;
    }

    void SignIn()
    {
      if (string.IsNullOrEmpty(userName) || client.DefaultRequestHeaders.Authorization != null)
        return;
      var form = new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("grant_type", "password"), new KeyValuePair<string, string>("username", userName), new KeyValuePair<string, string>("password", password ?? "") });
      using (HttpResponseMessage response = client.PostAsync("Token", form).Result)
      {
        response.EnsureSuccessStatusCode();
        string token = (string)JObject.Parse(response.Content.ReadAsStringAsync().Result)["access_token"];
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
      }
    }

    /// <summary>
    /// Registers a new remote host under the name; its configuration.
    /// </summary>
    public RemoteHostConfig NewRemoteHostConfig(string name)
    {
      SignIn();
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
      SignIn();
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
