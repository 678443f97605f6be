/*
 * Runs whole flashing sessions. A device found by discovery gets a flasher from FlasherFactory, a
 * fixed pseudo-random image is programmed, and the file the device process writes is compared with
 * it byte for byte. Flash turns the flasher's events into a blocking wait. Further tests cover a
 * rejected packet, a silent device on the FTDI pty with a count of open descriptors, forged
 * answers through an in-memory transport, and raw exchanges with CommUSB and CommFTDI.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Xunit;
using ZennoRix.Communication;
using ZennoRix.Devices;
using ZennoRix.Flashers;
using ZennoRix.Tools;

namespace ZennoRix.Tests
{
	public class FlashingTests
	{
		/// <summary>
		/// The flashing theory passes this path through image= and deletes it before each run, so
		/// an older image cannot pass the comparison.
		/// </summary>
		private static readonly string m_Out = Path.Combine(Path.GetTempPath(), "zennorix-image.bin");

		// more than one 1024-byte block, a short last block, a whole number of 8-byte groups (FTDI)
		private static byte[] Image()
		{
			// The 2248 bytes make two full 1024-byte blocks and a 200-byte last one, or 281 groups
			// of 8. Seed 7 makes each call return the same bytes, which the final comparison
			// relies on.
			byte[] image = new byte[2248];
			new Random(7).NextBytes(image);
			return image;
		}

		private static DevDescr Find(string a_face)
		{
			switch (a_face)
			{
				case "udp": return DiscoveryUDP.Search().Single();
				case "uart": return DiscoveryUART.Search(DevFamily.Any, Lab.Pty("uart0"));
				case "usb": return DiscoveryUSB.Search(0x0403, 0x8961, DevFamily.Any).Single();
				default: return DiscoveryFTDI.Search(new CommFTDI().GetPorts(), 0x01000000).Single();
			}
		}

		internal class Outcome
		{
			public DevDescr Device;
			public bool Success;
			public string Message;
			public List<int> Left = new List<int>();
		}

		internal static Outcome Flash(IFlasher a_flasher, byte[] a_image)
		{
			Outcome outcome = new Outcome();
			ManualResetEvent done = new ManualResetEvent(false);
			// Both handlers are attached before Program, so no progress or completion raised
			// during it is lost.
			a_flasher.OnProgress += (total, left) => outcome.Left.Add(left);
			a_flasher.OnCompeleted += (device, success, message) =>
			{
				outcome.Device = device;
				outcome.Success = success;
				outcome.Message = message;
				done.Set();
			};
			a_flasher.Program(a_image);
			// Completion must arrive within 60 seconds, or the test fails instead of hanging.
			Assert.True(done.WaitOne(60000));
			return outcome;
		}

		[Theory]
		[InlineData("udp", "udp PLD880_G2 123456 3.1.7 2.0.0 boot addr=127.0.0.2")]
		[InlineData("udp", "udp THC_THC1 00A1B2 3.1.7 3.0.0 boot addr=127.0.0.2")]
		[InlineData("uart", "uart PLD545_G4 00BEEF 1.2.3 3.0.0 boot")]
		[InlineData("usb", "usb PLCME1 0000AB 3.3.3 2.0.0 boot usb=7021")]
		[InlineData("usb", "usb PLCME3 00ABCD 3.3.3 3.0.0 boot usb=7021")]
		[InlineData("ftdi", "ftdi PLCM4x PLCM4X77 1.0.0 1.0.0 boot")]
		public void FlasherFactory_flashes_a_device_found_by_discovery(string a_face, string a_device)
		{
			Environment.SetEnvironmentVariable("ZENNORIX_USB_DEVICES", "127.0.0.1:7021");
			Environment.SetEnvironmentVariable("ZENNORIX_FTDI_PORT", Lab.Pty("ftdi"));
			Environment.SetEnvironmentVariable("ZENNORIX_FTDI_SERIAL", "PLCM4X77");
			File.Delete(m_Out);
			// Only uart and ftdi devices sit behind a pty; udp and usb devices run as plain
			// processes.
			string pty = a_face == "uart" ? Lab.Pty("uart0") : a_face == "ftdi" ? Lab.Pty("ftdi") : null;
			using (new Lab().Start(a_device + " image=" + m_Out, pty))
			{
				DevDescr device = Find(a_face);
				Outcome outcome = Flash(new FlasherFactory().CreateFlasher(device), Image());
				Assert.True(outcome.Success, outcome.Message);
				Assert.Null(outcome.Message);
				Assert.Equal(device, outcome.Device);
				// At least one progress report must show nothing left.
				Assert.Contains(0, outcome.Left);
				// The file may appear only after completion is reported, so this polls up to 50
				// times 100 ms, five seconds, before comparing.
				for (int i = 0; i < 50 && !File.Exists(m_Out); i++)
					Thread.Sleep(100);
				Assert.Equal(Image(), File.ReadAllBytes(m_Out));
			}
		}

		[Fact]
		public void A_device_that_rejects_a_packet_ends_the_flashing_with_its_message()
		{
			using (new Lab().Start("udp THC_THC1 00A1B2 3.1.7 3.0.0 boot addr=127.0.0.2 flash=1500"))
			{
				DevDescr device = Find("udp");
				Outcome outcome = Flash(new FlasherFactory().CreateFlasher(device), Image());
				Assert.False(outcome.Success);
				Assert.Equal(device, outcome.Device);
				Assert.Contains("ERR_NOT_FIT", outcome.Message);
			}
		}

		[DllImport("libc")]
		private static extern long readlink(string a_path, byte[] a_buf, long a_size);

		// how many of this process's open files are the file that a_link points at
		private static int OpenFiles(string a_link)
		{
			// readlink writes no terminating zero. So only the first n bytes of the pty link's
			// target are compared with each descriptor's target under /proc/self/fd.
			byte[] target = new byte[256], fd = new byte[256];
			long n = readlink(a_link, target, target.Length);
			return Directory.GetFiles("/proc/self/fd").Count(f => readlink(f, fd, fd.Length) == n && fd.Take((int)n).SequenceEqual(target.Take((int)n)));
		}

		[Fact]
		public void FTDI_flashing_reports_a_rejected_block_and_leaves_no_handle_open_when_the_device_is_silent()
		{
			Environment.SetEnvironmentVariable("ZENNORIX_FTDI_PORT", Lab.Pty("ftdi"));
			Environment.SetEnvironmentVariable("ZENNORIX_FTDI_SERIAL", "PLCM4X77");
			using (new Lab().Start("ftdi PLCM4x PLCM4X77 1.0.0 1.0.0 boot flash=1500", Lab.Pty("ftdi")))
			{
				Assert.False(Flash(new FlasherFactory().CreateFlasher(Find("ftdi")), Image()).Success);
			}
			// a device that does not answer the boot-loader query
			using (new Lab().Start("uart GC1 00C0DE 4.5.6 3.0.0", Lab.Pty("ftdi")))
			{
				// CreateFlasher fails against a device that ignores the boot-loader query. The
				// port it opened must be closed again, so no descriptor of this process may still
				// point at the pty.
				Assert.ThrowsAny<Exception>(() => new FlasherFactory().CreateFlasher(Find("ftdi")));
				Assert.Equal(0, OpenFiles(Lab.Pty("ftdi")));
			}
		}

		// a link whose boot-loader computes its answer to each packet
		private class Answering : TransportBase
		{
			private readonly Func<byte[], byte[]> m_Answer;
			private byte[] m_Written;
			public Answering(Func<byte[], byte[]> a_answer) { m_Answer = a_answer; }
			public override bool TryOpen() { return true; }
			public override void Close() { }
			public override void Write(byte[] data) { m_Written = data; }
			/// <summary>
			/// The timeout is ignored; each read answers the packet written last.
			/// </summary>
			public override byte[] ReadPacket(int timeout) { return m_Answer(m_Written); }
		}

		[Fact]
		public void An_answer_for_another_command_or_from_another_device_is_not_success()
		{
			DevDescr device = new DevDescr(DevTypes.THC_THC1, DevMediaType.UDP, new FlashVer("3.0.0"), 0xA1B2u, true);
			Func<byte[], byte[]> otherCommand = p =>
			{
				byte[] a = new byte[16];
				// The first word is (p[0] + 1) % 4, which never equals p[0]: 2 gives 3, 3 gives 0,
				// and any value from 4 up gives something below 4.
				Convertor.UInt32ToArray((p[0] + 1u) % 4, a, 0);
				return a;
			};
			Assert.False(Flash(new Flashing.FlasherDriver(device, new Answering(otherCommand), new FlasherCommands.FlasherCommandBuilder()), Image()).Success);

			// protocol 3: the right answer to each packet, but with another serial
			Func<byte[], byte[]> otherDevice = p =>
			{
				byte[] a = new byte[12];
				// Serial 0xA1B3 is one off the device's 0xA1B2.
				Convertor.UInt32ToArray(0xA1B3u, a, 0);
				a[3] = (byte)DevTypes.THC_THC1;
				a[5] = p[6];
				if (p.Length > 12)
					Convertor.UInt32ToArray((Convertor.ToUInt32(p, 8) & 0xFFFFFF) + (uint)(p[4] | p[5] << 8) - 12, a, 8);
				return a;
			};
			Assert.False(Flash(new Flashing.FlasherDriver(device, new Answering(otherDevice), new FlasherClient.FlashProtocol()), Image()).Success);
		}

		[Fact]
		public void CommUSB_and_CommFTDI_exchange_packets_with_a_device()
		{
			Environment.SetEnvironmentVariable("ZENNORIX_USB_DEVICES", "127.0.0.1:7021");
			Environment.SetEnvironmentVariable("ZENNORIX_FTDI_PORT", Lab.Pty("ftdi"));
			Environment.SetEnvironmentVariable("ZENNORIX_FTDI_SERIAL", "PLCM4X77");
			using (new Lab().Start("usb PLCME1 0000AB 3.3.3 2.0.0 boot usb=7021").Start("ftdi PLCM4x PLCM4X77 1.0.0 1.4.2 boot", Lab.Pty("ftdi")))
			{
				CommUSB usb = new CommUSB();
				Assert.True(usb.open(0x0403, 0x8961, "0000AB"));
				usb.set_read_timeout(2000);
				// Four zero bytes sent to the boot-loader come back as its greeting, with the
				// 2.0.0 given in the spec.
				Assert.Equal("BOOTLOADER v2.0.0", Encoding.ASCII.GetString(usb.send_and_read(new byte[4])));
				usb.close();
				Assert.False(usb.open(0x0403, 0x8961, "0000AC"));

				CommFTDI ftdi = new CommFTDI();
				Assert.True(ftdi.open("PLCM4X77"));
				ftdi.send(Encoding.ASCII.GetBytes("?\n"));
				// The pause lets the device answer before read asks for exactly 25 bytes: 11 for
				// "BOOTLOADER\n" and 14 for the type and version line.
				Thread.Sleep(500);
				Assert.Equal("BOOTLOADER\nPLCM4x v1.4.2\n", Encoding.ASCII.GetString(ftdi.read(25)));
				Assert.Null(ftdi.read(1));
				ftdi.close();
				Assert.False(new CommFTDI().open("PLCM4X78"));
			}
		}
	}
}
