using System;

namespace NoahServerPublic.Model
{
  /// <summary>
  /// The configuration of the remote (relay) host of the mobile services: the id and name under
  /// which the provisioning service knows this server.
  /// </summary>
  public class RemoteHostConfig
  {
    public Guid RemoteHostID { get; set; }

    public string Name { get; set; }
  }
}
