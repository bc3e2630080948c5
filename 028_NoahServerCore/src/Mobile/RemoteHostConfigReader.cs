/*
 * Stores a RemoteHostConfig as an XML file with XmlSerializer. A missing file reads as null, while
 * other file or format errors reach the caller.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using NoahServerPublic.Model;
using System.Xml.Schema;

namespace NoahServerCore.Mobile
{
  /// <summary>
  /// Exception Handling in higher level functions
  /// </summary>
  public class RemoteHostConfigReader
  {
    private void Save(RemoteHostConfig hostConfig, string filePath)
    {
      // FileMode.Create overwrites and truncates an existing file.
      using (var stream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
        new XmlSerializer(typeof(RemoteHostConfig)).Serialize(stream, hostConfig);
    }

    private RemoteHostConfig Get(string filePath)
    {
      using (var stream = File.OpenRead(filePath))
        return (RemoteHostConfig)new XmlSerializer(typeof(RemoteHostConfig)).Deserialize(stream);
    }

    public void SaveRemoteHostConfig(RemoteHostConfig hostConfig, string filePath)
    {
      Save(hostConfig, filePath);
    }

    public RemoteHostConfig GetRemoteHostConfig(string filePath)
    {
      // No file yet: the host has no configuration.
      if (!File.Exists(filePath))
        return null;
      return Get(filePath);
    }
  }
}
