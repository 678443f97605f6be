using ZennoRix.Communication;
using ZennoRix.Devices;

namespace PacketHandling
{
	internal class PacketChecker : IPacketChecker
	{
		private DevDescr the_device;

		//приводит команды в формат необходимый для данной прошивалки
		public byte[] prepare(byte[] data)
		{
			// Commands are sent unchanged; the device descriptor is not consulted.
			return data;
		}
		//проверяет, сколько нужно принимать байт
		public byte[] parse(byte[] data)
		{
			// Replies shorter than eight bytes are rejected with null, which callers treat as no
			// answer.
			if (data.Length < 8)
			{
				return null;
			}
			return data;
		}
		public PacketChecker(DevDescr a_device)
		{
			the_device = a_device;
		}
	};
}
