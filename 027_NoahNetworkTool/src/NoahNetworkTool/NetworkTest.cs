using System.Net.Sockets;

using Privevex.Noah.ClientIF;
using Privevex.Noah.ClientIF.NoahCommunications;
using Privevex.Noah.ClientIF.NoahInternalTransmit.BalloonTipRequest;
using Privevex.Noah.ClientIF.NoahInternalTransmit.GeneralRequest;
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
	}
}
