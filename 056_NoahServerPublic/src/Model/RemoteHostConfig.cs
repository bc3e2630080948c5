namespace NoahServerPublic.Model
{
  /// <summary>
  /// The configuration of the remote (relay) host of the mobile services.
  /// </summary>
  public class RemoteHostConfig
  {
  }
}
