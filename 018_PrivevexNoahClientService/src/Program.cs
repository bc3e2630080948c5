namespace Privevex.Noah.ClientService
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.ServiceProcess;
    using System.Threading;
    using log4net;
    using log4net.Config;

    internal static class Program
    {
        /// <summary>
        /// Name of a named mutex; the value must stay the same across builds so every instance
        /// finds the same object.
        /// </summary>
        static string NoahClientMutexName = "29D744F7-D7A6-4083-A6B4-727A9F700A17";
        static bool Locked = false;
        static Mutex mutex = null;

        private static void CtrlCHandler(object sender, ConsoleCancelEventArgs args)
        {
            // The process ends after this handler; the system releases the mutex (the next start
            // takes it over as abandoned).
            LogInfo("NoahClient - Ctrl+C");
        }

        /// <summary>
        /// Runs the service's own start and stop in this process; Return (or the end of the input)
        /// stops it.
        /// </summary>
        private static int RunAsConsoleProgram(string[] args)
        {
            Console.CancelKeyPress += new ConsoleCancelEventHandler(CtrlCHandler);

            NCService service = new NCService();
            try
            {
                typeof(NCService).GetMethod("OnStart", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, new object[] { args });
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException.Message);
                return 1;
            }

            Console.WriteLine("NoahClient is running; press Return to stop.");
            Console.ReadLine();

            typeof(NCService).GetMethod("OnStop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, null);
            return 0;
        }

        public static Mutex MutexSessionIndepend(
           bool InitialOwned,
           string MutexName,
           out bool CreatedNew
        )
        {
            // "Global\" puts the name in the namespace of all sessions, and everyone may wait on
            // it, so programs in a user's session find the mutex of the service in session 0.
            MutexSecurity security = new MutexSecurity();
            security.AddAccessRule(new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                MutexRights.Synchronize | MutexRights.Modify, AccessControlType.Allow));
            return new Mutex(InitialOwned, "Global\\" + MutexName, out CreatedNew, security);
        }

        private static bool IsNoahClientRunning()
        {
            bool createdNew;
            mutex = MutexSessionIndepend(false, NoahClientMutexName, out createdNew);
            try
            {
                Locked = mutex.WaitOne(0, false);
            }
            catch (AbandonedMutexException)
            {
                // The owner ended without releasing it; the wait took it over.
                Locked = true;
            }
            return !Locked;
        }

        private static void Cleanup()
        {
            if (mutex == null) return;
            if (Locked) mutex.ReleaseMutex();
            Locked = false;
            mutex.Close();
            mutex = null;
        }

        internal static void LogInfo(string s)
        {
            log4net.l.log.Info(s);
        }

        internal static void LogError(string s)
        {
            log4net.l.log.Error(s);
        }

        internal static void LogError(string s, Exception err)
        {
            log4net.l.log.Error(s, err);
        }

        /// <summary>
        /// Configures log4net from the program's own .config file.
        /// </summary>
        internal static void LoadConfigFile()
        {
            try
            {
                FileInfo config = new FileInfo(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
                if (config.Exists) XmlConfigurator.Configure(LogManager.GetRepository(typeof(log4net.l).Assembly), config);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
            }
        }

        /// <summary>
        /// Process entry point; its return value becomes the process exit code.
        /// </summary>
        static int Main(string[] args)
        {
            return Main2(args);
        }
        /// <summary>
        /// Any argument runs the engine in this console; none runs it as the service. One engine at
        /// a time: 1 when another holds the mutex or the console start fails.
        /// </summary>
        private static int Main2(string[] args)
        {
            LoadConfigFile();
            try
            {
                if (IsNoahClientRunning())
                {
                    LogError("NoahClient is already running.");
                    return 1;
                }

                if (args.Length != 0)
                    return RunAsConsoleProgram(args);

                ServiceBase.Run(new ServiceBase[] { new NCService() });
                return 0;
            }
            finally
            {
                Cleanup();
            }
        }
    }
}
