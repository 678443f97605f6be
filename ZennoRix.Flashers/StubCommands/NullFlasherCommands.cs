/*
 * Provides a flasher whose build and parse methods all return null, so it sends no packets and
 * yields no response objects.
 */
using System;
using ZennoRix.Tools;
using ZennoRix.Devices;
using ZennoRix.Flashers;

namespace StubCommands
{
	class NullFlasherCommands : FlasherBase
	{
		public NullFlasherCommands()
		{
		}

		public override byte[] BuildStartPacket(DevDescr device)
		{
			return null;
		}

		public override byte[] BuildWritePreparePacket(DevDescr device)
		{
			return null;
		}

		public byte[] BuildVersionPacket(DevDescr device)
		{
			return null;
		}

		public override byte[] BuildDataPacket(DevDescr device, byte[] data, uint address, int length, bool isLast)
		{
			return null;
		}

		/// <summary>
		/// Callers get null for every reply, including Write, where FlasherCommandBuilder returns a
		/// ResultWrite.
		/// </summary>
		public override Object ParseResponse(DevDescr device, FlashCommand command, byte[] response)
		{
			return null;
		}
	}
}
