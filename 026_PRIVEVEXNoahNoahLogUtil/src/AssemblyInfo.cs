using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("NoahLogUtil Plugin for NOAH Console")]
[assembly: AssemblyDescription("NoahLogUtil")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("PRIVEVEX")]
[assembly: AssemblyProduct("NoahLogUtil Plugin")]
[assembly: AssemblyCulture("")]
[assembly: ComVisible(false)]
[assembly: Guid("cb2dd2c6-712f-48a1-9adb-d66c169d9c80")]
[assembly: AssemblyVersion("2.0.0.0")]
