/*
 * Reports on local network interfaces: it logs interface tables, tells whether a usable IPv4 link
 * exists, and finds the local IPv4 address of the adapter Windows would route a fixed outside
 * address through. GetIPaddressesAndIndex is the shared helper that flattens one interface's
 * unicast addresses into comma-separated IPv4 and IPv6 strings plus the interface indexes.
 * GetIPv4Address gets an adapter index from the native GetBestInterface call and maps it back to
 * addresses through GetAddressfromAdapterIndex. It caches the result in two static fields, keyed
 * by the last endpoint name passed in.
 */
using System;
using System.Net.NetworkInformation;
using System.Net;
using Privevex.Log4Net;
using System.Runtime.InteropServices;

namespace PRIVEVEX.Noah.CommonUtil
{
	public static class Network
	{
		[DllImport("iphlpapi.dll", SetLastError = true)]
		static extern int GetBestInterface(UInt32 DestAddr, out UInt32 BestIfIndex);
		private static string EndPointDomainName = null;
		private static string IPEndPointDomainName = null;
		/// <summary>
		/// Success return value of GetBestInterface.
		/// </summary>
		public const int NO_ERROR = 0;

		private static void GetIPaddressesAndIndex(System.Net.NetworkInformation.IPInterfaceProperties properties,
			out string IPv4,
			out int IPv4Index,
			out string IPv6,
			out int IPv6Index)
		{
			IPv4 = "";
			IPv4Index = -1;
			IPv6 = "";
			IPv6Index = -1;

			foreach (UnicastIPAddressInformation ip in properties.UnicastAddresses)
			{
				switch (ip.Address.AddressFamily)
				{
					case System.Net.Sockets.AddressFamily.InterNetworkV6:
						IPv6 += ip.Address.ToString() + ", ";

						IPv6Index = -1;
						if (properties.GetIPv6Properties() != null)
						{
							IPv6Index = properties.GetIPv6Properties().Index;
						}

						break;
					case System.Net.Sockets.AddressFamily.InterNetwork:
						IPv4 += ip.Address.ToString() + ", ";

						IPv4Index = -1;
						if (properties.GetIPv4Properties() != null)
						{
							IPv4Index = properties.GetIPv4Properties().Index;
						}

						break;
					default:
						break;
				}
			}
			IPv4 = IPv4.TrimEnd(new char[] { ',', ' ' });
			IPv6 = IPv6.TrimEnd(new char[] { ',', ' ' });
		}

		public static void LogNetworkInterfaces()
		{
			System.Collections.Generic.List<string> str = new System.Collections.Generic.List<string>();
			IPInterfaceProperties properties;
			// The first pass lists every interface, and the second, after a "--" separator, lists
			// only those that are Up; both show only IPv4 addresses.
			foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
			{
				properties = ni.GetIPProperties();
				string addresses;
				int IPv4Index;
				GetIPaddressesAndIndex(properties,
					out addresses,
					out IPv4Index,
					out _,
					out _);

				// Negative widths left-align each column to a fixed width so the rows line up in
				// the log.
				str.Add($@"- {ni.Name,-21} - {ni.NetworkInterfaceType,-24} - {ni.OperationalStatus,-15} - {addresses,-28}");
			}
			str.Add("--");
			foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
			{
				properties = ni.GetIPProperties();
				string addresses;
				int IPv4Index;
				GetIPaddressesAndIndex(properties, out
					addresses, out IPv4Index, out _, out _);
				if (ni.OperationalStatus == OperationalStatus.Up)
				{
					str.Add($@"- {ni.Name,-21} - {ni.NetworkInterfaceType,-24} - {ni.OperationalStatus,-15} - {addresses,-28}");
				}
			}
			if (str.Count > 0)
				CLog.LogWarning(CommonText.Get(6015) + traceMessage(str));

			// Starts with a line break so the table begins below the log text, then ends every row
			// with "\n".
			string traceMessage(System.Collections.Generic.List<string> message)
			{
				string returnMessage = "\r\n";
				foreach (var line in message)
				{
					returnMessage = returnMessage + line + "\n";
				}
				return returnMessage;
			}
		}

		private static string GetAddressfromAdapterIndex(UInt32 adapterIndex)
		{
			// Get All Adapters
			foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
			{
				IPInterfaceProperties properties = ni.GetIPProperties();

				// Get IPs and Index
				string IPv4;
				int IPv4Index;
				string IPv6;
				int IPv6Index;

				GetIPaddressesAndIndex(
					properties,
					out IPv4,
					out IPv4Index,
					out IPv6,
					out IPv6Index);

				// The int indexes are widened to long for the comparison with the uint, so the -1
				// no-index value never matches an adapter index.
				if (IPv4Index == adapterIndex ||
					IPv6Index == adapterIndex)
				{
					// Only the first Up interface that has an IPv4 address qualifies; an empty
					// string comes back when none does.
					if (IPv4.Length > 0 &&
						ni.OperationalStatus == OperationalStatus.Up)
					{
						return IPv4;
					}
				}
			}

			return "";
		}

		/// <summary>
		/// The endpoint name is never resolved; it serves only as the cache key, and the result is
		/// the IPv4 address list of the best local adapter. When isDomainName is false, or the
		/// lookup fails or gives index 0, the input comes back unchanged.
		/// </summary>
		public static string GetIPv4Address(string endpointDomainNameOrIP, bool isDomainName = true)
		{
			if (isDomainName)
			{
				if (Network.EndPointDomainName == endpointDomainNameOrIP)
				{
					return Network.IPEndPointDomainName;
				}

				uint bestIfIndex = 0;
				// IPAddress.Address holds the four address bytes in network order; the int cast
				// and byte round trip pass those same 32 bits to GetBestInterface as a uint.
				int ret = GetBestInterface(BitConverter.ToUInt32(BitConverter.GetBytes((int)IPAddress.Parse("8.8.8.8").Address), 0), out bestIfIndex);

				if (ret == NO_ERROR)
				{
					if (bestIfIndex != 0)
					{
						// The cache is written even when GetAddressfromAdapterIndex returns an
						// empty string, so later calls with the same name return that empty string
						// too.
						Network.EndPointDomainName = endpointDomainNameOrIP;
						Network.IPEndPointDomainName = GetAddressfromAdapterIndex((UInt32)((long)bestIfIndex));
						return Network.IPEndPointDomainName;
					}
				}
			}

			return endpointDomainNameOrIP;
		}

		public static bool IsNetworkAvailable()
		{
			return IsNetworkAvailable(0);
		}

		/// <summary>
		/// True as soon as one Up, non-loopback interface has an IPv4 address and, when
		/// minimumSpeed is positive, reports a Speed of at least that many bits per second.
		/// </summary>
		public static bool IsNetworkAvailable(long minimumSpeed)
		{
			// Returns at once when the OS reports no network connectivity at all.
			if (!NetworkInterface.GetIsNetworkAvailable())
				return false;

			foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
			{
				if (ni.OperationalStatus == OperationalStatus.Up &&
					(ni.NetworkInterfaceType != NetworkInterfaceType.Loopback))
				{
					IPInterfaceProperties properties = ni.GetIPProperties();

					foreach (var x in properties.UnicastAddresses)
					{
						if (x.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
						{
							if (minimumSpeed <= 0 || ni.Speed >= minimumSpeed)
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}
	}
}
