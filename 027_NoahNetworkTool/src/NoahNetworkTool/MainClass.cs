/*
 * Runs the command-line network tool: Main parses the options, then either registers or
 * unregisters the tool with Noah through RegisterApp or runs a NetworkTest, and returns its
 * ExitCode as the process exit code. The language and logging are set up first. A named mutex is
 * taken before the options are parsed, so a second instance exits with 4 without doing either.
 * Parsing stops at the first option error, which becomes the result without anything being run.
 */
using System;
using System.Threading;
using Privevex.Noah.ClientIF;
using Privevex.Noah.ClientIF.NoahCommunications;
using PRIVEVEX.Noah.CommonUtil;
using PRIVEVEX.Noah.CommonUtil.Log4Net;
using PRIVEVEX.Noah.CommonUtil.Config;
using System.Reflection;
using System.IO;

namespace NoahNetworkTool
{
	partial class MainClass
	{
		public static int Main(string[] argv)
		{
			bool createdNew = default(bool);
			bool quiet = false;
			int? port = null;
			string server = null;
			bool connectionTestOnly = false;
			// Help is only recognised as the first argument; it prints the usage and returns 0
			// before logging is configured or the mutex is taken.
			if (argv.Length != 0 && (argv[0] == "--help" || argv[0] == "-h" || argv[0] == "-?"))
			{
				MainClass.Usage();
				return 0;
			}
			ExitCode exitCode = ExitCode.Ok;
			PRIVEVEX.Noah.CommonUtil.Text.SetLanguage(System.Globalization.CultureInfo.CurrentCulture.LCID);
			MainClass.LoadConfigFile();
			log4net.l.log.Info("");
			log4net.l.log.Debug("");
			log4net.l.log.DebugFormat("", new object[]
			{
				Environment.CommandLine
			});
			Mutex mutex = new Mutex();
			try
			{
				// When createdNew comes back false the mutex already existed and the tool returns
				// 4; a failure to get the mutex ends the same way.
				mutex = Privevex.Noah.ClientIF.Common.MutexSessionIndepend(false, "NoahNetworkTool", ref createdNew);
				if (!createdNew)
				{
					log4net.l.log.Info("");
					if (mutex != null)
					{
						mutex.Close();
					}
					mutex = null;
					return 4;
				}
			}
			catch (Exception ex)
			{
				if (mutex != null)
				{
					mutex.Close();
				}
				mutex = null;
				log4net.l.log.Debug("" + ex.Message);
				return 4;
			}
			string exeDirectory = null;
			string registerOption = null;
			bool runTest = true;
			Privevex.Noah.ClientIF.Common.NetPerfReason? netPerfReason = null;
			for (int i = 0; i < argv.Length; i++)
			{
				// Once an option has failed, the remaining arguments are not looked at.
				if (exitCode != ExitCode.Ok)
				{
					break;
				}
				// Register mode turns off the test. The argument after it says what to do:
				// "--install" (or "-i") registers, "--uninstall" unregisters.
				if (argv[i].ToLower() == "--register" || argv[i].ToLower() == "-r")
				{
					// The next argument is taken whatever it is; when none follows, registerOption
					// stays null, neither action matches and Main returns 0 having done nothing.
					runTest = false;
					registerOption = i + 1 < argv.Length ? argv[++i].ToLower() : null;
					exeDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				}
				else if (argv[i].StartsWith("--npr"))
				{
					// The number is joined to the option and matched case-sensitively: --npr2
					// gives reason 2.
					netPerfReason = new Privevex.Noah.ClientIF.Common.NetPerfReason?((Privevex.Noah.ClientIF.Common.NetPerfReason)Convert.ToInt32(argv[i].Substring("--npr".Length)));
				}
				else
				{
					string option = argv[i].ToLower();
					if (option == "--quiet")
					{
						// Quiet only silences messages for options that come after it: in "--bad
						// --quiet" the unknown-option message is still printed.
						quiet = true;
					}
					else if (option == "--port")
					{
						if ((exitCode = MainClass.CheckArg(i, argv, "", quiet)) == ExitCode.Ok)
						{
							port = new int?(Convert.ToInt32(argv[++i]));
						}
					}
					else if (option == "--server")
					{
						// CheckArg only checks that another argument follows, so in "--server
						// --quiet" the name becomes "--quiet" and quiet stays off.
						if ((exitCode = MainClass.CheckArg(i, argv, "", quiet)) == ExitCode.Ok)
						{
							server = argv[++i];
						}
					}
					else if (option == "-q")
					{
						connectionTestOnly = true;
					}
					else
					{
						string message = string.Format("", argv[i]);
						if (!quiet)
						{
							Console.WriteLine(message);
						}
						log4net.l.log.ErrorFormat("", new object[]
						{
							message
						});
						exitCode = ExitCode.OptionError;
					}
				}
			}
			if (exitCode == ExitCode.Ok)
			{
				if (!runTest)
				{
					if (registerOption == "--install" || registerOption == "-i" || registerOption == "--uninstall")
					{
						RegisterApp registerApp = new RegisterApp();
						try
						{
							registerApp.Connect();
							if (registerOption == "--install" || registerOption == "-i")
							{
								registerApp.Install(exeDirectory);
							}
							if (registerOption == "--uninstall")
							{
								registerApp.Uninstall();
							}
						}
						catch (Exception ex2)
						{
							// A registration failure is only logged; the exit code stays Ok, so
							// the process still returns 0.
							log4net.l.log.ErrorFormat("" + ex2.Message, new object[0]);
						}
						finally
						{
							// Disconnect runs even when Connect threw; it skips the client call
							// when no connection object was made.
							registerApp.Disconnect();
						}
					}
				}
				else
				{
					NetworkTest networkTest = new NetworkTest();
					if (connectionTestOnly)
					{
						exitCode = networkTest.ConnectionTest(server, port, quiet);
					}
					else
					{
						exitCode = networkTest.PerformTest(netPerfReason, server, port, quiet);
					}
				}
			}
			// The mutex is closed after the work; if closing throws, 4 replaces whatever the test
			// returned.
			try
			{
				if (mutex != null)
				{
					mutex.Close();
				}
				mutex = null;
				log4net.l.log.Info("");
			}
			catch (Exception ex3)
			{
				log4net.l.log.Error("" + ex3.Message);
				return 4;
			}
			return (int)exitCode;
		}

		/// <summary>
		/// Prints the options.
		/// </summary>
		static void Usage()
		{
			Console.WriteLine("NoahNetworkTool [--server <name>] [--port <port>] [--npr<N>] [-q] [--quiet]");
			Console.WriteLine("NoahNetworkTool --register --install | --uninstall");
			Console.WriteLine();
			Console.WriteLine("  (none)           ping the Noah server, then test the connection to it");
			Console.WriteLine("  -q               test only the connection to the Noah server");
			Console.WriteLine("  --server <name>  the server to test instead of the one Noah is set to");
			Console.WriteLine("  --port <port>    the server's port instead of the one Noah is set to");
			Console.WriteLine("  --npr<N>         number of the reason the test was started (logged)");
			Console.WriteLine("  --quiet          print nothing; the exit code tells the result");
			Console.WriteLine("  --register --install    register the tool as a Noah utility");
			Console.WriteLine("  --register --uninstall  remove the registration");
			Console.WriteLine("  -h, -?, --help   this text");
			Console.WriteLine();
			Console.WriteLine("Exit codes: 0 ok, 1 ping failed, 2 Noah server not reached, 3 option error, 4 internal error");
		}

		/// <summary>
		/// Configures logging from the program's configuration file.
		/// </summary>
		static void LoadConfigFile()
		{
			try
			{
				// This runs before the options are parsed, so a failure is written to the error
				// stream even with --quiet, and the tool goes on.
				Log4NetConfig.Configure(ConfigFile.GetProgramConfigFile());
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine(ex.Message);
			}
		}

		/// <summary>
		/// An option at index i needs a value after it; prints and logs message (with the
		/// option as {0}) when there is none.
		/// </summary>
		static ExitCode CheckArg(int i, string[] argv, string message, bool quiet)
		{
			// A value exists when i is not the last index: for argv {"--port"}, i is 0 and 1 < 1
			// fails, giving OptionError.
			if (i + 1 < argv.Length)
			{
				return ExitCode.Ok;
			}
			message = string.Format(message, argv[i]);
			if (!quiet)
			{
				Console.WriteLine(message);
			}
			log4net.l.log.Error(message);
			return ExitCode.OptionError;
		}
	}
}
