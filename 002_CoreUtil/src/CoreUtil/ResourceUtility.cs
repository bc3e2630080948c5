using System;
using System.Reflection;
using log4net;

namespace CoreUtil
{
  public class ResourceUtility
  {
    /// <summary>
    /// Returns null for any resource name and assembly.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static String GetFromResources(String resourceName, Assembly assem)
    {
      return default(string);
    }
  }
}
