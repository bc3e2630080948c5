using System;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Net.Sockets;

using Privevex.Noah.ClientIF;
using Privevex.Noah.ClientIF.NoahCommunications;
using PRIVEVEX.Noah.CommonUtil;
using System.Windows;

using PRIVEVEX.Noah.CommonUtil.Log4Net;


namespace NoahNetworkTool
{
	/// <summary>
	/// Instance for communication test
	/// </summary>
	public partial class NetworkTest
	{
		/// <summary>
		/// State for one test run; the connection, client and core members are shared across its
		/// steps.
		/// </summary>
		private int InstanceID;

		private long TimeStamp;

		/// <summary>
		/// Tick rate paired with TimeStamp to turn a tick difference into TimeInSeconds.
		/// </summary>
		private long Frequency;

		private NoahClientConnect NCConnect;

		private INoahClient NoahClient;

		private IClientCore icc;

		private double TimeInSeconds;

		string serverName;

		bool Quiet;

		public NetworkTest()
		{
			Frequency = Stopwatch.Frequency;
		}

		/// <summary>
		/// Tests only the connection to the Noah server: NoahError when it is not reached.
		/// </summary>
		internal ExitCode ConnectionTest(string server, int? port, bool quiet)
		{
			Quiet = quiet;
			try
			{
				Connect(server);
				return TestServer(port);
			}
			catch (Exception ex)
			{
				log4net.l.log.Error("NetworkTest.ConnectionTest", ex);
				WriteLine(ex.Message);
				return ExitCode.InternalError;
			}
			finally
			{
				Disconnect();
			}
		}

		/// <summary>
		/// The full test: pings the server (PingError when it does not answer), then tests the
		/// connection to the Noah server on it.
		/// </summary>
		internal ExitCode PerformTest(Common.NetPerfReason? reason, string server, int? port, bool quiet)
		{
			Quiet = quiet;
			try
			{
				Connect(server);
				if (reason != null)
				{
					WriteLine(string.Format("Network test ({0}) of {1}", reason.Value, serverName));
				}
				ExitCode exitCode = TestPing();
				if (exitCode == ExitCode.Ok)
				{
					exitCode = TestServer(port);
				}
				return exitCode;
			}
			catch (Exception ex)
			{
				log4net.l.log.Error("NetworkTest.PerformTest", ex);
				WriteLine(ex.Message);
				return ExitCode.InternalError;
			}
			finally
			{
				Disconnect();
			}
		}

		/// <summary>
		/// Connects to the Noah client; without a server name the one the client is set to is
		/// tested.
		/// </summary>
		private void Connect(string server)
		{
			NCConnect = new NoahClientConnect();
			NoahClient = NCConnect.Connect(out InstanceID);
			icc = NCConnect.GetClientCore(InstanceID);
			serverName = server ?? icc.ServerName;
		}

		private void Disconnect()
		{
			if (NCConnect != null)
			{
				NCConnect.Disconnect(InstanceID);
			}
			NoahClient = null;
			icc = null;
		}

		private ExitCode TestPing()
		{
			long roundtripTime;
			IPStatus status;
			try
			{
				status = new PingHost().Send(serverName, WaitTime(), out roundtripTime);
			}
			catch (Exception ex)
			{
				log4net.l.log.Error("NetworkTest.TestPing", ex);
				WriteLine(string.Format("Ping {0}: {1}", serverName, ex.Message));
				return ExitCode.PingError;
			}
			if (status != IPStatus.Success)
			{
				WriteLine(string.Format("Ping {0}: {1}", serverName, status));
				return ExitCode.PingError;
			}
			WriteLine(string.Format("Ping {0}: {1} ms", serverName, roundtripTime));
			return ExitCode.Ok;
		}

		/// <summary>
		/// Connects to the server's port (the one the client is set to when none is given) and
		/// times it.
		/// </summary>
		private ExitCode TestServer(int? port)
		{
			int serverPort = port ?? icc.ServerPort;
			TimeStamp = Stopwatch.GetTimestamp();
			try
			{
				icc.ConnectServer(serverName, serverPort, WaitTime());
			}
			catch (Exception ex)
			{
				log4net.l.log.Error("NetworkTest.TestServer", ex);
				WriteLine(string.Format("Noah server {0}:{1} not reached: {2}", serverName, serverPort, ex.Message));
				return ExitCode.NoahError;
			}
			TimeInSeconds = (double)(Stopwatch.GetTimestamp() - TimeStamp) / Frequency;
			WriteLine(string.Format("Noah server {0}:{1} reached in {2:0.000} s", serverName, serverPort, TimeInSeconds));
			return ExitCode.Ok;
		}

		/// <summary>
		/// Milliseconds to wait for an answer: WaitTime (seconds) of the network settings.
		/// </summary>
		private static int WaitTime()
		{
			return (int)new NetworkSettingCollections().WaitTime * 1000;
		}

		private void WriteLine(string text)
		{
			log4net.l.log.Info(text);
			if (!Quiet)
			{
				Console.WriteLine(text);
			}
		}
	}
}
