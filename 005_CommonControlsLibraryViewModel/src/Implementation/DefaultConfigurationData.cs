using System.Reflection;
using WPFLocalizeExtension.Extensions;

namespace CommonControlsLibrary.Implementation
{
  /// <summary>
  /// Texts of the controls, looked up in this library's resource dictionaries.
  /// </summary>
  public static class DefaultConfigurationData
  {
    /// <summary>
    /// name is "Dictionary:Key", e.g. "MiscRes:txtManageCategories". Null when the dictionary or
    /// the key is not there.
    /// </summary>
    public static string GetResourceByName(string name)
    {
      string[] parts = name.Split(':');
      LocTextExtension locText = new LocTextExtension(parts[parts.Length - 1])
      {
        Assembly = Assembly.GetExecutingAssembly().GetName().Name,
        Dict = parts.Length > 1 ? parts[0] : null
      };
      string value;
      locText.ResolveLocalizedValue(out value);
      return value;
    }
  }
}
