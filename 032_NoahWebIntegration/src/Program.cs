using System;
using System.ServiceProcess;

namespace NoahWebIntegration
{
    /// <summary>
    /// Starts the web integration: with any argument in the console until Return is pressed,
    /// else as the service NOAHBSIntegHost (under mono-service too).
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            if (args.Length != 0)
            {
                Console.WriteLine("Starting as console web integration.");

                // The settings file, read by the same reader as the service's start.
                WebIntegrationSettings.UpdateWebConfigSettings();
                NOAHBSIntegHost host = new NOAHBSIntegHost();
                host.Open(WebIntegrationSettings.WebConfigSettings, WebIntegrationSettings.WebConfigSettings.PatientRecordTransfer);

                // Keep the hosts open until Return is pressed
                Console.ReadLine();
                host.Close();
            }
            else
            {
                ServiceBase.Run(new ServiceBase[] { new NOAHBSIntegHost() });
            }
        }
    }
}
