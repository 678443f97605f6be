/*
 * Passes only incoming packets that match one device's serial and type, and sends outgoing packets
 * out unchanged.
 */
using System;
using ZennoRix.Communication;
using ZennoRix.Tools;
using ZennoRix.Devices;

namespace PacketParsing
{
	class PacketChecker : IPacketChecker
	{
		DevDescr device;

		public PacketChecker(DevDescr descr)
		{
			device = descr;
		}

		public byte[] prepare(byte[] packet)
		{
			return packet;
		}

		public byte[] parse(byte[] packet)
		{
			if (packet.Length < 8)
				return null;

			// The low 24 bits of the first word are the serial, and byte 3 is the device type.
			uint serial = Convertor.ToUInt32(packet, 0) & 0x00FFFFFF;
			DevTypes type = (DevTypes)packet[3];

			if ((serial != (device.Serial & 0x00FFFFFF)) || (type != device.Type))
				return null;
			return packet;
		}
	}
}
