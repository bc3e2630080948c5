using System.Runtime.CompilerServices;

// The project writes no assembly info of its own (AssemblyInfo.cs has it), so the csproj's
// InternalsVisibleTo item would not be emitted; the attribute stands here instead.
[assembly: InternalsVisibleTo("NoahNetworkTool.Tests")]
