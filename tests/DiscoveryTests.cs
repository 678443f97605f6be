/*
 * Starts device processes through Lab and checks that each discovery class finds them. UDP search
 * runs over the loopback network, UART and PLC queries run on pty serial ports, USB goes through
 * the endpoints in ZENNORIX_USB_DEVICES, and the FTDI face uses ZENNORIX_FTDI_PORT and
 * ZENNORIX_FTDI_SERIAL. The tests also check the family filters, and that a port where no device
 * answers gives null.
 */
using System;
using System.Linq;
using System.Net;
using Xunit;
using ZennoRix.Communication;
using ZennoRix.Devices;

namespace ZennoRix.Tests
{
	public class DiscoveryTests
	{
		[Fact]
		public void DiscoveryUDP_finds_the_devices_and_filters_by_family()
		{
			using (new Lab().Start("udp THC_THC1 00A1B2 3.1.7 3.0.0 addr=127.0.0.2 mask=255.255.255.0")
				.Start("udp PLD880_G2 123456 2.4.0 2.0.1 boot addr=127.0.0.3"))
			{
				// No search order is relied on, so results are sorted by address before being
				// indexed.
				IPDevDescr[] found = DiscoveryUDP.Search().Cast<IPDevDescr>().OrderBy(d => d.Address.ToString()).ToArray();
				Assert.Equal(2, found.Length);
				Assert.Equal(DevTypes.THC_THC1, found[0].Type);
				Assert.Equal(0xA1B2u, found[0].Serial);
				// The reported version follows the mode. Out of the boot-loader it is the first
				// version in the spec, 3.1.7; in BLMode it is the second, as with 2.0.1 below.
				Assert.Equal("3.1.7", found[0].VerStr);
				Assert.False(found[0].BLMode);
				Assert.Equal(IPAddress.Parse("127.0.0.2"), found[0].Address);
				Assert.Equal(IPAddress.Parse("255.255.255.0"), found[0].DevSubnetMask);
				Assert.Equal(IPAddress.Parse("255.0.0.0"), found[0].InterfaceSubnetMask);
				Assert.Equal(DevMediaType.UDP, found[0].MediaType);
				Assert.Equal(DevTypes.PLD880_G2, found[1].Type);
				Assert.True(found[1].BLMode);
				Assert.Equal("2.0.1", found[1].VerStr);
				Assert.Equal(IPAddress.Parse("127.0.0.3"), found[1].Address);

				// The family filter drops the PLD880_G2 device.
				Assert.Equal(new[] { DevTypes.THC_THC1 }, DiscoveryUDP.Search(DevFamily.THC).Select(d => d.Type).ToArray());
			}
		}

		[Fact]
		public void DiscoveryUART_and_DiscoveryPLC_find_devices_on_serial_ports()
		{
			using (new Lab().Start("uart PLD545_G4 00BEEF 1.2.3 3.0.0 boot", Lab.Pty("uart0"))
				.Start("uart GC1 00C0DE 4.5.6 3.0.0", Lab.Pty("uart1")).Start("uart GC1 00C0DF 4.5.7 3.0.0 crlf", Lab.Pty("uart2")))
			{
				UARTDevDescr boot = DiscoveryUART.Search(DevFamily.Any, Lab.Pty("uart0"));
				Assert.Equal(DevTypes.PLD545_G4, boot.Type);
				Assert.True(boot.BLMode);
				// Only the low 24 bits are compared with the serial in the spec.
				Assert.Equal(0xBEEFu, boot.Serial & 0xFFFFFF);
				Assert.Equal("3.0.0", boot.VerStr);
				Assert.Equal(Lab.Pty("uart0"), boot.PortName);

				UARTDevDescr app = DiscoveryUART.Search(DevFamily.Gordeo, Lab.Pty("uart1"));
				Assert.Equal(DevTypes.GC1, app.Type);
				Assert.False(app.BLMode);
				Assert.Equal("4.5.6", app.VerStr);
				Assert.Null(DiscoveryUART.Search(DevFamily.PLD, Lab.Pty("uart1")));
				// The third device is started with crlf, and its answer still parses to 4.5.7.
				Assert.Equal("4.5.7", DiscoveryUART.Search(DevFamily.Gordeo, Lab.Pty("uart2")).VerStr);

				UARTDevDescr plc = DiscoveryPLC.Search(DevFamily.Any, Lab.Pty("uart1"));
				Assert.Equal(DevTypes.GC1, plc.Type);
				Assert.Equal(0xC0DEu, plc.Serial & 0xFFFFFF);
				Assert.Equal("4.5.6", plc.VerStr);
			}
		}

		[Fact]
		public void Discovery_on_a_port_where_no_device_answers_finds_none()
		{
			// a device of the FTDI face, out of its boot-loader, answers none of these queries
			using (new Lab().Start("ftdi PLCM4x PLCM4X77 1.0.0 1.0.0", Lab.Pty("uart2")))
			{
				Assert.Null(DiscoveryUART.Search(DevFamily.Any, Lab.Pty("uart2")));
				Assert.Null(DiscoveryPLC.Search(DevFamily.Any, Lab.Pty("uart2")));
			}
		}

		[Fact]
		public void DiscoveryUSB_finds_a_usb_device()
		{
			// Only port 7011 has a device behind it; 7012 has none, and Single shows that it adds
			// no result.
			Environment.SetEnvironmentVariable("ZENNORIX_USB_DEVICES", "127.0.0.1:7011;127.0.0.1:7012");
			using (new Lab().Start("usb PLCME1 0000AB 3.3.3 2.0.0 boot usb=7011"))
			{
				DevDescr d = Assert.Single(DiscoveryUSB.Search(0x0403, 0x8961, DevFamily.Any));
				USBDevDescr usb = Assert.IsType<USBDevDescr>(d);
				Assert.Equal(DevTypes.PLCME1, usb.Type);
				Assert.Equal(DevMediaType.USB, usb.MediaType);
				Assert.True(usb.BLMode);
				Assert.Equal("0000AB", usb.SerialStr);
				Assert.Equal(0x8961, usb.PID);
				// A THC filter excludes the PLCME1 device and gives an empty result, not null.
				Assert.Empty(DiscoveryUSB.Search(0x0403, 0x8961, DevFamily.THC));
			}
		}

		[Fact]
		public void DiscoveryFTDI_finds_the_ftdi_device()
		{
			Environment.SetEnvironmentVariable("ZENNORIX_FTDI_PORT", Lab.Pty("ftdi"));
			Environment.SetEnvironmentVariable("ZENNORIX_FTDI_SERIAL", "PLCM4X77");
			using (new Lab().Start("ftdi PLCM4x PLCM4X77 1.0.0 1.0.0", Lab.Pty("ftdi")))
			{
				DevDescr d = Assert.Single(DiscoveryFTDI.Search(new CommFTDI().GetPorts(), 0x01000000));
				Assert.IsType<FTDIDevDescr>(d);
				Assert.Equal(DevTypes.PLCM4x, d.Type);
				Assert.Equal(DevMediaType.Backup_USB, d.MediaType);
				Assert.Equal("PLCM4X77", d.SerialStr);
				Assert.Equal("1.0.0", d.VerStr);
			}
		}
	}
}
