namespace NoahServerCloudProvisioning
{
  /// <summary>
  /// The service bus names and keys the provisioning service gives a remote host.
  /// </summary>
  public class ConnectionKeys
  {
  }
}
