using System.Net.NetworkInformation;

using System.Net.Sockets;
using PRIVEVEX.Noah.CommonUtil.Log4Net;

namespace NoahNetworkTool
{
	partial class PingHost
	{
	}
}
