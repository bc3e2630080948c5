// Stand-in for the maker's micro services and file service: the console that runs them.
// Usage: NoahMicroServices.exe [--prefix http://127.0.0.1:18087/]
using System;

namespace NoahMicroServices
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string prefix = "http://127.0.0.1:18087/";
            if (args.Length == 2 && args[0] == "--prefix")
                prefix = args[1];
            else if (args.Length != 0)
            {
                Console.WriteLine("Usage: NoahMicroServices.exe [--prefix http://127.0.0.1:18087/]");
                return 1;
            }
            var server = new MicroServicesServer();
            server.Start(prefix);
            Console.WriteLine("Micro services and file service on {0}. Enter ends it.", prefix);
            Console.ReadLine();
            server.Dispose();
            return 0;
        }
    }
}
