using System.IO;

namespace CoreUtil
{
  /// <summary>
  /// The database folder of a client-only installation: a folder under the user's temp folder.
  /// </summary>
  public class ClientTempFolder
  {
    public static string GetFolder()
    {
      string folder = Path.Combine(Path.GetTempPath(), "NoahClientData");
      Directory.CreateDirectory(folder);
      return folder;
    }
  }
}
