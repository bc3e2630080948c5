using System;

namespace NoahNetworkTool
{
    /// <summary>
    /// ICMP packet information
    /// </summary>
    public class IcmpPacket
    {
        /// <summary>
        /// Type of packet
        /// </summary>
        public byte Type = 0x00;

        /// <summary>
        /// Subtype of packet
        /// </summary>
        public byte SubCode = 0x00;

        /// <summary>
        /// Sum of the packet
        /// </summary>
        public UInt16 CheckSum = 0;

        /// <summary>
        /// Identifier of the packet
        /// </summary>
        public UInt16 Identifier = 0;

        /// <summary>
        /// Packet Number
        /// </summary>
        public UInt16 SequenceNumber = 0;

        /// <summary>
        /// Data of the packet
        /// </summary>
        public byte[] Data;
    }
}
