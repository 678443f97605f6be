using System;
using ZennoRix.Devices;

namespace ZennoRix.Flashers
{
	/// <summary>
	/// End of flashing: device, success, message (null on success)
	/// </summary>
	public delegate void FlasherCompleted(DevDescr device, bool success, string message);

	/// <summary>
	/// Progress of flashing: bytes in all, bytes left
	/// </summary>
	public delegate void FlasherProgress(int total, int left);

	/// <summary>
	/// Program starts flashing and returns at once in FlasherDriver. The outcome arrives through
	/// OnCompeleted.
	/// </summary>
	public interface IFlasher
	{
		void Program(byte[] body);
		event FlasherCompleted OnCompeleted;
		event FlasherProgress OnProgress;
	}

	public interface IFlasherFactory
	{
		IFlasher CreateFlasher(DevDescr a_device);
	}

	public class FlasherException : Exception
	{
		public FlasherException()
		{
		}

		public FlasherException(string message)
			: base(message)
		{
		}
	}

	/// <summary>
	/// The device did not answer in time
	/// </summary>
	public class NoAnswerException : FlasherException
	{
	}

	/// <summary>
	/// These values go on the wire: as a byte in FlashProtocol and as a 32-bit word in
	/// FlasherCommandBuilder. Renumbering them breaks both protocols.
	/// </summary>
	public enum FlashCommand
	{
		Version = 0,
		Start = 1,
		Write = 2,
		WritePrepare = 3
	}

	/// <summary>
	/// FE_OK has the same value as FE_SUCCESS. FlasherCommandBuilder reads the device's result word
	/// into this type, so 0 must stay success.
	/// </summary>
	public enum FlashResult
	{
		FE_SUCCESS = 0,
		FE_OK = FE_SUCCESS,
		FE_NO_ANSWER,
		FE_UNKNOWN,
		FE_WRITE_PREP_FAILED,
		FE_WRONG_CMD_RESPONSE,
		FE_ANOTHER_DEVICE
	}

	/// <summary>
	/// Link to a boot-loader: one packet out, one packet back
	/// </summary>
	public abstract class TransportBase
	{
		/// <summary>
		/// ReadPacket is expected to throw NoAnswerException on a timeout, because FlasherDriver
		/// retries and reports on that exception.
		/// </summary>
		public abstract bool TryOpen();
		public abstract void Close();
		public abstract void Write(byte[] data);
		public abstract byte[] ReadPacket(int timeout);
	}

	/// <summary>
	/// Packets of a boot-loader protocol
	/// </summary>
	public abstract class FlasherBase
	{
		public abstract byte[] BuildWritePreparePacket(DevDescr descr);
		public abstract byte[] BuildStartPacket(DevDescr descr);
		public abstract byte[] BuildDataPacket(DevDescr descr, byte[] data, uint offset, int size, bool last);
		/// <summary>
		/// Returns a FlashResult for answers to skip or reject, otherwise null, a ResultWrite or a
		/// ResultVersion. Refusals by the device are thrown.
		/// </summary>
		public abstract object ParseResponse(DevDescr descr, FlashCommand cmd, byte[] data);
	}

	/// <summary>
	/// Pieces of messages, which FlashProtocol joins in order into one sentence.
	/// </summary>
	internal static class Strings
	{
		public const string FE_WRONG_ANSWER_FORMAT = "Wrong answer format: the answer is too short";
		public const string FE_WRONG_ANSWER_FORMAT_1 = "Wrong answer format: unknown command in the answer";
		public const string FE_WRONG_ANSWER_FORMAT_2 = ", extra ";
		public const string FE_WRONG_ANSWER_FORMAT_3 = "The device refused command ";
		public const string FE_WRONG_ANSWER_FORMAT_4 = ": error ";
		public const string FE_Error = ".";
	}
}

namespace ResourceLookup
{
	/// <summary>
	/// Strings of the flashers: messages and the FTDI boot-loader's dialogue
	/// </summary>
	public static class ResourceLookup
	{
		/// <summary>
		/// Strings are looked up by number from FtdiDevice and the flashers. A number missing from
		/// the table makes GetString throw KeyNotFoundException.
		/// </summary>
		private static readonly System.Collections.Generic.Dictionary<int, string> m_Strings = new System.Collections.Generic.Dictionary<int, string>
		{
			{ 0, "Device is not ready for writing firmware" },
			{ 84, "Writing the firmware failed" },
			{ 210, "Boot-loader not found: " },
			{ 680, "Cannot open the FTDI device" },
			{ 812, "?\n" },                 // query
			{ 820, "APP READY" },           // answer of the application
			{ 842, "BOOTLOADER\n" },        // command: enter the boot-loader
			{ 868, "BOOTLOADER" },          // answer of the boot-loader
			{ 892, "S\n" },                 // synchronize
			{ 900, "0" },                   // accepted
			{ 906, "G\n" },                 // end: start the firmware
			{ 914, "Error while writing the image: " },
			{ 970, "W " },                  // write address count
			{ 978, " " },
			{ 984, "\n" },
			{ 990, "RESEND" },
			{ 1006, "OK" },
			{ 1014, "No answer from the device (read timeout)" },
			{ 1124, "Device is not in boot-loader" },
			{ 1182, "Unexpected reply \"" },
			{ 1212, "\"" },
			{ 1218, "\r" },
			{ 1224, " (" },
			{ 1232, ")" },
			{ 1238, "FT_SetTimeouts failed" },
			{ 1290, "FT_Close failed" },
			{ 1334, "Device is not open" },
			{ 1388, "FT_GetQueueStatus failed" },
			{ 1432, "FT_Purge failed" },
			{ 1492, "Device is not open" },
			{ 1548, "FT_Read failed" },
			{ 1572, "Read timeout" },
			{ 1608, "Cannot read a line from the device" },
			{ 1700, "Device is not open" },
			{ 1752, "FT_Write failed" },
			{ 1812, "BOOT" }                // RunSequence: the boot-loader answers
		};

		public static string GetString(int id)
		{
			return m_Strings[id];
		}
	}
}
