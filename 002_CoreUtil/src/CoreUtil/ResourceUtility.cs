using System;
using System.Reflection;
using log4net;

namespace CoreUtil
{
  public class ResourceUtility
  {
    /// <summary>
    /// The text of an embedded resource of the assembly, or null when it has no such resource.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static String GetFromResources(String resourceName, Assembly assem)
    {
      using (System.IO.Stream stream = assem.GetManifestResourceStream(resourceName))
      {
        if (stream == null)
          return null;
        using (var reader = new System.IO.StreamReader(stream))
          return reader.ReadToEnd();
      }
    }
  }
}
