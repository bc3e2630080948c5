// Stand-in for the maker's update web service: the console that runs it.
// Usage: WebUpdateService.exe <update folder> [base address, default http://127.0.0.1:8731/]
using System;

namespace WebUpdateService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("Usage: WebUpdateService.exe <update folder> [http://127.0.0.1:8731/]");
                return 1;
            }
            string baseUrl = args.Length > 1 ? args[1] : "http://127.0.0.1:8731/";
            using (UpdateServiceHost host = new UpdateServiceHost(args[0], baseUrl))
            {
                host.Open();
                Console.WriteLine("Update service on {0}NoahWebUpdate, files on {0}files/, from {1}. Enter ends it.", baseUrl, args[0]);
                Console.ReadLine();
            }
            return 0;
        }
    }
}
