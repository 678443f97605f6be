// Example of part 1: sends one packet (hex) to a device and prints the answer.
//   Send.exe udp ADDRESS PORT HEX
//   Send.exe usb VID PID SERIAL HEX      (VID, PID hex)
//   Send.exe ftdi SERIAL HEX
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using ZennoRix.Communication;

namespace ZennoRix.Examples
{
	class Send
	{
		static void Main(string[] args)
		{
			string hex = args[args.Length - 1];
			// Every two hex digits of the last argument make one byte, so "0A1F" gives {0x0A,
			// 0x1F}. An odd last digit is dropped because Length / 2 rounds down ("ABC" gives
			// {0xAB}). A non-hex digit throws FormatException, which the CommException handler
			// below does not catch.
			byte[] packet = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(2 * i, 2), 16)).ToArray();
			byte[] answer;
			try
			{
				switch (args[0])
				{
					case "udp":
						CommUDP udp = new CommUDP();
						udp.open(args[1], ushort.Parse(args[2]));
						udp.set_read_timeout(2000);
						answer = udp.send_and_read(packet);
						udp.close();
						break;
					case "usb":
						CommUSB usb = new CommUSB();
						// VID and PID are read as hex, so "0403" becomes 0x0403, matching the
						// values the Discover and Flash examples search for.
						if (!usb.open(Convert.ToUInt16(args[1], 16), Convert.ToUInt16(args[2], 16), args[3]))
							throw new CommException("no USB device " + args[1] + ":" + args[2] + " " + args[3]);
						usb.set_read_timeout(2000);
						answer = usb.send_and_read(packet);
						usb.close();
						break;
					default:
						CommFTDI ftdi = new CommFTDI();
						if (!ftdi.open(args[1]))
							throw new CommException("no FTDI device " + args[1]);
						ftdi.send(packet);
						// The FTDI path has no send_and_read. It waits 500 ms for the answer and
						// then collects it one byte at a time until read(1) returns null.
						Thread.Sleep(500);
						List<byte> received = new List<byte>();
						byte[] one;
						while ((one = ftdi.read(1)) != null)
							received.AddRange(one);
						ftdi.close();
						answer = received.ToArray();
						break;
				}
			}
			catch (CommException e)
			{
				// Only CommException is handled here; any other exception from the faces ends the
				// program.
				Console.WriteLine("failed: " + e.GetType().Name + " " + e.Message);
				return;
			}
			Console.WriteLine("answer: " + BitConverter.ToString(answer));
			// Bytes outside 0x20 to 0x7E print as '.', so 0x41 0x0D shows as "A.".
			Console.WriteLine("text:   " + Encoding.ASCII.GetString(answer.Select(b => b < 0x20 || b > 0x7E ? (byte)'.' : b).ToArray()));
		}
	}
}
