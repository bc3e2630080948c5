namespace Privevex.Noah.ClientService
{
    using System;
    using System.ServiceProcess;
    using System.Threading;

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
        { }

        private static int RunAsConsoleProgram(string[] args)
        {
            return 0;
        }

        public static Mutex MutexSessionIndepend(
           bool InitialOwned,
           string MutexName,
           out bool CreatedNew
        )
        {
            CreatedNew = false;
            return null;
        }

        private static bool IsNoahClientRunning()
        {
            return true;
        }

        private static void Cleanup()
        { }

        internal static void LogInfo(string s)
        {
        }

        internal static void LogError(string s)
        {
        }

        internal static void LogError(string s, Exception err)
        {
        }

        internal static void LoadConfigFile()
        {
        }

        /// <summary>
        /// Process entry point; its return value becomes the process exit code.
        /// </summary>
        static int Main(string[] args)
        {
            return Main2(args);
        }
        private static int Main2(string[] args)
        {
            return 0;
        }
    }
}
