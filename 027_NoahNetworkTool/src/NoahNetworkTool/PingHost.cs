using System;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;

using System.Net.Sockets;
using PRIVEVEX.Noah.CommonUtil.Log4Net;

namespace NoahNetworkTool
{
	partial class PingHost
	{
		private const byte ICMP_ECHO_REPLY = 0;
		private const byte ICMP_ECHO = 8;
		private const int DataSize = 32;

		private static UInt16 SequenceNumber = 0;

		/// <summary>
		/// Sends one ICMP echo request to the host's IPv4 address over a raw socket (which needs
		/// administrator rights) and waits up to timeout milliseconds for its reply.
		/// </summary>
		public IPStatus Send(string hostName, int timeout, out long roundtripTime)
		{
			roundtripTime = 0;
			IPAddress address = Array.Find(Dns.GetHostAddresses(hostName), a => a.AddressFamily == AddressFamily.InterNetwork);
			if (address == null)
			{
				return IPStatus.BadDestination;
			}

			IcmpPacket packet = new IcmpPacket();
			packet.Type = ICMP_ECHO;
			packet.SubCode = 0;
			packet.Identifier = (UInt16)Process.GetCurrentProcess().Id;
			packet.SequenceNumber = ++SequenceNumber;
			packet.Data = new byte[DataSize];
			for (int i = 0; i < DataSize; i++)
			{
				packet.Data[i] = (byte)('a' + i % 26);
			}
			packet.CheckSum = CheckSum(Serialize(packet));
			byte[] request = Serialize(packet);

			using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Raw, ProtocolType.Icmp))
			{
				Stopwatch watch = Stopwatch.StartNew();
				socket.SendTo(request, new IPEndPoint(address, 0));
				byte[] reply = new byte[1024];
				while (true)
				{
					int left = timeout - (int)watch.ElapsedMilliseconds;
					if (left <= 0)
					{
						return IPStatus.TimedOut;
					}
					socket.ReceiveTimeout = left;
					EndPoint from = new IPEndPoint(IPAddress.Any, 0);
					int length;
					try
					{
						length = socket.ReceiveFrom(reply, ref from);
					}
					catch (SocketException ex)
					{
						if (ex.SocketErrorCode == SocketError.TimedOut || ex.SocketErrorCode == SocketError.WouldBlock)
						{
							return IPStatus.TimedOut;
						}
						throw;
					}
					// A raw socket hands over the IP header too; its length, in 32-bit words, is
					// in the low 4 bits of the first byte. Other ICMP packets (on loopback the
					// request itself) are skipped.
					int offset = (reply[0] & 0x0F) * 4;
					if (length >= offset + 8 &&
						reply[offset] == ICMP_ECHO_REPLY &&
						BitConverter.ToUInt16(reply, offset + 4) == packet.Identifier &&
						BitConverter.ToUInt16(reply, offset + 6) == packet.SequenceNumber)
					{
						roundtripTime = watch.ElapsedMilliseconds;
						return IPStatus.Success;
					}
				}
			}
		}

		private static byte[] Serialize(IcmpPacket packet)
		{
			byte[] buffer = new byte[8 + packet.Data.Length];
			buffer[0] = packet.Type;
			buffer[1] = packet.SubCode;
			Array.Copy(BitConverter.GetBytes(packet.CheckSum), 0, buffer, 2, 2);
			Array.Copy(BitConverter.GetBytes(packet.Identifier), 0, buffer, 4, 2);
			Array.Copy(BitConverter.GetBytes(packet.SequenceNumber), 0, buffer, 6, 2);
			Array.Copy(packet.Data, 0, buffer, 8, packet.Data.Length);
			return buffer;
		}

		/// <summary>
		/// The Internet checksum: the one's complement of the one's complement sum of the 16-bit
		/// words (the checksum field zero).
		/// </summary>
		private static UInt16 CheckSum(byte[] buffer)
		{
			int sum = 0;
			for (int i = 0; i + 1 < buffer.Length; i += 2)
			{
				sum += BitConverter.ToUInt16(buffer, i);
			}
			if (buffer.Length % 2 != 0)
			{
				sum += buffer[buffer.Length - 1];
			}
			sum = (sum >> 16) + (sum & 0xFFFF);
			sum += sum >> 16;
			return (UInt16)~sum;
		}
	}
}
