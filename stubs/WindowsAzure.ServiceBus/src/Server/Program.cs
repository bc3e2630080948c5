// Stands in for the Service Bus namespace (a cloud service): the console that serves it.
// Usage: Microsoft.ServiceBus.exe [--prefix http://127.0.0.1:18091/] [--entity <topic or queue>]...
using System;

namespace Microsoft.ServiceBus
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string prefix = "http://127.0.0.1:18091/";
            var server = new ServiceBusServer();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--prefix")
                    prefix = args[i + 1];
                else if (args[i] == "--entity")
                    server.CreateEntity(args[i + 1]);
            }
            if (args.Length % 2 != 0)
            {
                Console.WriteLine("Usage: Microsoft.ServiceBus.exe [--prefix http://127.0.0.1:18091/] [--entity <topic or queue>]...");
                return 1;
            }
            server.Start(prefix);
            Console.WriteLine("Service Bus namespace on {0}. Enter ends it.", prefix);
            Console.ReadLine();
            server.Dispose();
            return 0;
        }
    }
}
