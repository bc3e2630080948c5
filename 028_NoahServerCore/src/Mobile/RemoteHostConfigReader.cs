using System;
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
    }

    private RemoteHostConfig Get(string filePath)
    {
	    return null;
    }

    public void SaveRemoteHostConfig(RemoteHostConfig hostConfig, string filePath)
    {
    }

    public RemoteHostConfig GetRemoteHostConfig(string filePath)
    {
	    return null;
    }
  }
}
