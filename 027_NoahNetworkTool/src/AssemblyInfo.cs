using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using log4net;

// アセンブリに関する全般的な情報は以下の属性セットをとおして制御されています。
// アセンブリに関連付けられている情報を変更するには、
// これらの属性値を変更します。
[assembly: AssemblyTitle("NoahNetworkTool")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Northwind Software")]
[assembly: AssemblyProduct("NOAH")]
[assembly: AssemblyCopyright("Copyright © Northwind Software 2017")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// ComVisible を false に設定すると、その型はこのアセンブリ内で COM コンポーネントから 
// 参照不能になります。COM からこのアセンブリ内の型にアクセスする場合は、
// その型の ComVisible 属性を true に設定してください。
[assembly: ComVisible(false)]

// 次の GUID は、このプロジェクトが COM に公開される場合の、typelib の ID です
[assembly: Guid("f8479ed4-29b1-4c24-97fd-2a28e436d602")]

// アセンブリのバージョン情報は以下の 4 つの値で構成されています:
[assembly: AssemblyVersion("2.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
[assembly: NeutralResourcesLanguage("ja")]

//Log4Net用アトリビュート
[assembly: log4net.Config.Repository()]
