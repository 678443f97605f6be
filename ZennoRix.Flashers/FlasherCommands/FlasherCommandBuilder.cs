/*
 * Builds the byte packets sent to a flash loader and decodes its replies. Data packets carry a
 * 12-byte header of command, address and CRC32 before the payload, and replies of any length other
 * than 16 are read as version text.
 */
using System;
using System.Linq;
using System.Text;
using ZennoRix.Tools;
using ZennoRix.Devices;
using ZennoRix.Flashers;

namespace FlasherCommands
{
	class FlasherCommandBuilder : FlasherBase
	{
		CRCTool crcTool;

		public FlasherCommandBuilder()
		{
			crcTool = new CRCTool();
			// This CRC32 setup is chosen once here, and every BuildDataPacket call reuses it.
			crcTool.Init(CRCTool.CRCCode.CRC32);
		}

		private byte[] BuildCommandPacket(FlashCommand command)
		{
			byte[] packet = new byte[4];
			packet[0] = (byte)command;
			return packet;
		}

		public override byte[] BuildStartPacket(DevDescr device)
		{
			return BuildCommandPacket(FlashCommand.Start);
		}

		public override byte[] BuildWritePreparePacket(DevDescr device)
		{
			return BuildCommandPacket(FlashCommand.WritePrepare);
		}

		public byte[] BuildVersionPacket(DevDescr device)
		{
			return BuildCommandPacket(FlashCommand.Version);
		}

		public override byte[] BuildDataPacket(DevDescr device, byte[] data, uint address, int length, bool isLast)
		{
			int headerSize = 12;

			// A 256-byte payload gives a 268-byte packet, with the command at 0, the address at 4,
			// the CRC at 8 and the data from 12.
			byte[] packet = new byte[headerSize + length];

			Convertor.UInt32ToArray((uint)FlashCommand.Write, packet, 0);
			Convertor.UInt32ToArray(address, packet, 4);
			Array.Copy(data, address, packet, headerSize, length);

			uint crc = (uint)crcTool.crctablefast(packet, headerSize, length);
			// The top bit flags the final packet, so a CRC of 0x1234ABCD is sent as 0x9234ABCD.
			if (isLast)
				crc |= 0x80000000;

			Convertor.UInt32ToArray(crc, packet, 8);
			return packet;
		}

		public override Object ParseResponse(DevDescr device, FlashCommand command, byte[] response)
		{
			FlashResult result;
			ResultWrite resultWrite;
			uint value;
			ResultVersion resultVersion;
			FlashCommand responseCommand;
			String versionText;
			String[] message;

			// Replies that are not 16 bytes go to FlashVer.Find, and a VerInt of 0 means no known
			// version matched.
			if (response.Length != 16)
			{
				versionText = Encoding.ASCII.GetString(response, 0, response.Length);

				resultVersion = new ResultVersion();
				resultVersion.version = FlashVer.Find(versionText);

				if (resultVersion.version.VerInt == 0)
				{
					throw new FlasherException("Unknown flash version \"" + versionText + "\"");
				}

				return resultVersion;
			}

			responseCommand = (FlashCommand)Convertor.ToUInt32(response, 0);
			result = (FlashResult)Convertor.ToUInt32(response, 4);
			value = Convertor.ToUInt32(response, 8);

			// A reply for a different command comes back as a FlashResult value rather than an
			// exception.
			if (responseCommand != command)
				return FlashResult.FE_WRONG_CMD_RESPONSE;

			if (result != FlashResult.FE_OK)
			{
				message=new String[7];

				message[0]="VersionResult: flags 0x";

				message[1]=responseCommand.ToString();

				message[2]=", version=";

				message[3]=result.ToString();

				message[4]=", crc_ok=";

				message[5]=value.ToString();

				message[6]=".";

				throw new FlasherException(String.Concat(message));
			}

			// Start and WritePrepare carry no payload, Write reads the next offset from bytes 12
			// to 15, and any other command throws.
			switch (responseCommand)
			{
				case FlashCommand.Start:
					return null;
				case FlashCommand.WritePrepare:
					return null;
				case FlashCommand.Write:
					resultWrite = new ResultWrite();

					resultWrite.next_offset=Convertor.ToUInt32(response, 12);

					return resultWrite;
				default:
					throw new FlasherException("VersionResult: wrong size!");
			}
		}
	}
}
