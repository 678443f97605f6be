// Example of part 3: flashes an image file to the first device found on a face, printing progress and the result.
//   Flash.exe udp|usb|ftdi IMAGE
//   Flash.exe uart PORT IMAGE
using System;
using System.IO;
using System.Linq;
using System.Threading;
using ZennoRix.Communication;
using ZennoRix.Devices;
using ZennoRix.Flashers;

namespace ZennoRix.Examples
{
	class Flash
	{
		static int Main(string[] args)
		{
			DevDescr device;
			// Any first argument other than udp, uart or usb searches the FTDI ports, so "ftdi"
			// and a mistyped word both end up there.
			switch (args[0])
			{
				case "udp": device = DiscoveryUDP.Search().FirstOrDefault(); break;
				// Only the uart face takes a port, in args[1]; the other faces take the first
				// device their search returns.
				case "uart": device = DiscoveryUART.Search(DevFamily.Any, args[1]); break;
				case "usb": device = DiscoveryUSB.Search(0x0403, 0x8961, DevFamily.Any).FirstOrDefault(); break;
				default: device = DiscoveryFTDI.Search(new CommFTDI().GetPorts(), 0).FirstOrDefault(); break;
			}
			if (device == null)
			{
				Console.WriteLine("no device found on " + args[0]);
				return 1;
			}
			Console.WriteLine("flashing " + device);

			IFlasher flasher = new FlasherFactory().CreateFlasher(device);
			if (flasher == null)
			{
				Console.WriteLine("no flasher for " + device);
				return 1;
			}
			bool ok = false;
			// Main blocks on this event until OnCompeleted has run, so ok holds the handler's
			// result before the exit code is chosen.
			ManualResetEvent done = new ManualResetEvent(false);
			flasher.OnProgress += (total, left) => Console.WriteLine("progress: {0} of {1} bytes left", left, total);
			flasher.OnCompeleted += (d, success, message) =>
			{
				Console.WriteLine(success ? "done: " + d : "failed: " + message);
				ok = success;
				done.Set();
			};
			// The image is always the last argument, so it is found both in "udp IMAGE" and in
			// "uart PORT IMAGE".
			flasher.Program(File.ReadAllBytes(args[args.Length - 1]));
			done.WaitOne();
			// The exit code is 1 for no device, no flasher or a failed flash, and 0 only when the
			// flasher reported success.
			return ok ? 0 : 1;
		}
	}
}
