// Stand-in for the maker's cloud app REST API: the console that runs it.
// Usage: NoahCloudAppApi.exe [--prefix http://127.0.0.1:18443/] [--client id:secret:userName[:role]]...
//        [--manufacturer code:name]... [--fastview typeId:true|false]... [--modulegroup moduleId:group]...
//        [--globallist list:code:name[:format,...]]... [--globalfile type:version:path]... [--portal name:url]...
//        [--blobsize bytes:transfersPerMonth] [--password userName:password]... [--configuration key:{json}]...
using System;

namespace NoahCloudAppApi
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string prefix = "http://127.0.0.1:18443/";
            var server = new CloudApiServer();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string[] v = args[i + 1].Split(':');
                switch (args[i])
                {
                    case "--prefix": prefix = args[i + 1]; break;
                    case "--client": server.AddClient(v[0], v[1], v.Length > 2 ? v[2] : v[0], v.Length > 3 ? int.Parse(v[3]) : 1); break;
                    case "--manufacturer": server.AddManufacturer(int.Parse(v[0]), v[1]); break;
                    case "--fastview": server.SetFastView(int.Parse(v[0]), bool.Parse(v[1])); break;
                    case "--modulegroup": server.SetModuleGroup(int.Parse(v[0]), int.Parse(v[1])); break;
                    case "--globallist": server.AddGlobalListItem(v[0], int.Parse(v[1]), v[2], v.Length > 3 ? Array.ConvertAll(v[3].Split(','), int.Parse) : new int[0]); break;
                    case "--globalfile": server.AddGlobalFile(int.Parse(v[0]), int.Parse(v[1]), System.IO.File.ReadAllBytes(string.Join(":", v, 2, v.Length - 2))); break;
                    // The key may hold colons ("Configuration Data:5"); the values start at ":{".
                    case "--configuration": server.AddConfiguration(args[i + 1].Substring(0, args[i + 1].IndexOf(":{")), args[i + 1].Substring(args[i + 1].IndexOf(":{") + 1)); break;
                    case "--portal": server.AddPortal(v[0], string.Join(":", v, 1, v.Length - 1)); break;
                    case "--blobsize": server.SetBlobSizeLimits(long.Parse(v[0]), int.Parse(v[1])); break;
                    case "--password": server.SetPassword(v[0], string.Join(":", v, 1, v.Length - 1)); break;
                    default: Console.WriteLine("Unknown option " + args[i]); return 1;
                }
            }
            server.Start(prefix);
            Console.WriteLine("Cloud API on {0}, token endpoint {0}connect/token. Enter ends it.", prefix);
            Console.ReadLine();
            server.Dispose();
            return 0;
        }
    }
}
