using System;
using IaiG6L4RE2FAch86NI;
using ZennoRix.Tools;
using ZennoRix.Devices;
using ZennoRix.Flashers;
using cb7QEuMmDGS5Ie7Tvf;
using yIJVyJbQXUHefhfT4w;

namespace StubCommands
{
	class NullFlasherCommands : FlasherBase
	{
		public NullFlasherCommands()
		{
		}

		public byte[] GetStartCommand(DevDescr device)
		{
			return null;
		}

		public byte[] GetWritePrepareCommand(DevDescr device)
		{
			return null;
		}

		public byte[] GetVersionCommand(DevDescr device)
		{
			return null;
		}

		public byte[] BuildWriteCommand(DevDescr device, byte[] data, uint address, int length, bool isLast)
		{
			return null;
		}

		public Object ParseResponse(DevDescr device, FlashCommand command, byte[] response)
		{
			return null;
		}
	}
}
