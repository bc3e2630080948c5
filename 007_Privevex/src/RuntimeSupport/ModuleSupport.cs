/*
 * Holds an empty Initialize entry point and empty constructors, so calling Initialize only makes
 * the runtime load this type and run its empty static constructor.
 */
namespace RuntimeSupport { using System; using System.Collections.Generic; using System.IO; using System.Data; using System.Diagnostics; using System.Diagnostics.CodeAnalysis; using System.Linq; using System.Text; using System.Security.Cryptography; internal class ModuleSupport {
  private static bool initialized;
  
  /// <summary>
  /// NoInlining keeps every call to this empty method as a real call.
  /// </summary>
  [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  internal static void Initialize() { }
  
  [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public ModuleSupport() { }
  
  [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  static ModuleSupport() { }
} }
