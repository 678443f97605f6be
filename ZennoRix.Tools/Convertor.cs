using System.Net;

namespace ZennoRix.Tools
{
    /// <summary>
    /// Little-endian conversions of packet fields
    /// </summary>
    public static class Convertor
    {
        public static uint ToUInt32(byte[] aData, int aOffset)
        {
            return (uint)(aData[aOffset] | aData[aOffset + 1] << 8 | aData[aOffset + 2] << 16 | aData[aOffset + 3] << 24);
        }

        public static void UInt32ToArray(uint aValue, byte[] aData, int aOffset)
        {
            UInt16ToArray((ushort)aValue, aData, aOffset);
            UInt16ToArray((ushort)(aValue >> 16), aData, aOffset + 2);
        }

        public static void UInt16ToArray(ushort aValue, byte[] aData, int aOffset)
        {
            aData[aOffset] = (byte)aValue;
            aData[aOffset + 1] = (byte)(aValue >> 8);
        }

        /// <summary>
        /// IP address from a number read with ToUInt32: with aNetworkOrder the first octet is the low byte,
        /// else the top byte
        /// </summary>
        public static IPAddress LongToIPAddr(uint aAddr, bool aNetworkOrder)
        {
            byte[] octets = new byte[4];
            UInt32ToArray(aAddr, octets, 0);
            if (!aNetworkOrder)
                System.Array.Reverse(octets);
            return new IPAddress(octets);
        }
    }
}
