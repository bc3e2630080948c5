namespace NoahServerCloudProvisioning
{
  /// <summary>
  /// The client of the cloud provisioning service that registers a remote host.
  /// </summary>
  public class ProvisioningClient
  {
  }
}
