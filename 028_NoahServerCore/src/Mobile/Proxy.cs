/*
 * Loads an assembly from a file path, in the domain holding this MarshalByRefObject.
 */
using System;
using System.Reflection;

namespace NoahServerCore.Mobile
{
  public class Proxy : MarshalByRefObject
  {
    public Assembly GetAssembly(string assemblyPath)
    {
      return Assembly.LoadFrom(assemblyPath);
    }
  }
}
