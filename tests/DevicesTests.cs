/*
 * Exercises the device description types and their helpers. It covers DevDescr parsing of several
 * id string forms and of its own FullDescription, and its ordering, equality and hashing. It also
 * covers FlashVer pulling a version out of free text, and CRCTool on the nine-digit check input.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Xunit;
using ZennoRix.Devices;
using ZennoRix.Tools;

namespace ZennoRix.Tests
{
	public class DevicesTests
	{
		/// <summary>
		/// Each row covers a different id form. The serial is read as hex, so "00A1B2" gives
		/// 0xA1B2, and a name containing BOOTLOADER sets BLMode.
		/// </summary>
		[Theory]
		[InlineData("THC-THC1,00A1B2,3.1.7", DevTypes.THC_THC1, DevFamily.THC, DevMediaType.Unknown, 0xA1B2u, "3.1.7", false)]
		[InlineData("PLD880 G2 BOOTLOADER,12345678,3.0.2", DevTypes.PLD880_G2, DevFamily.PLD, DevMediaType.Unknown, 0x12345678u, "3.0.2", true)]
		[InlineData("ZennoRixDevDescr,GC1,UART,2.4.0,0x000000FF", DevTypes.GC1, DevFamily.Gordeo, DevMediaType.UART, 0xFFu, "2.4.0", false)]
		[InlineData("PLCM-E1b BOOTLOADER v2.0.1 (0000BEEF)", DevTypes.PLCME1b, DevFamily.PLCM, DevMediaType.Unknown, 0xBEEFu, "2.0.1", true)]
		public void DevDescr_parses_each_id_string_form(string a_id, DevTypes a_type, DevFamily a_family, DevMediaType a_media, uint a_serial, string a_ver, bool a_bl)
		{
			DevDescr d = new DevDescr(a_id);
			Assert.Equal(a_type, d.Type);
			Assert.Equal(a_family, d.Family);
			Assert.Equal(a_media, d.MediaType);
			Assert.Equal(a_serial, d.Serial);
			Assert.Equal(a_ver, d.VerStr);
			Assert.Equal(a_bl, d.BLMode);
		}

		[Fact]
		public void DevDescr_of_an_unknown_name_is_unknown()
		{
			Assert.Equal(DevTypes.Unknown, new DevDescr("Toaster,0001,1.0.0").Type);
		}

		[Fact]
		public void DevDescr_full_description_parses_back_to_an_equal_description()
		{
			// The round trip through FullDescription must keep the media type and version, which
			// the comma-separated short form in the first row does not carry.
			DevDescr d = new DevDescr(DevTypes.PLCME1, DevMediaType.USB, new FlashVer("3.2.1"), 0x00C0FFEEu, false);
			DevDescr back = new DevDescr(d.FullDescription);
			Assert.Equal(d, back);
			Assert.Equal("3.2.1", back.VerStr);
			Assert.Equal(DevMediaType.USB, back.MediaType);
		}

		[Fact]
		public void DevDescr_compares_by_type_then_media_then_serial()
		{
			// Ordering is by type first, so PLCM4x sorts before TH1 whatever the serial. Then
			// comes media, where UART sorts after Ethernet, then serial. BLMode plays no part, and
			// the two-argument Equals with true matches across media.
			FlashVer v = new FlashVer(0u);
			IComparable a = new DevDescr(DevTypes.PLCM4x, DevMediaType.UART, v, 5u, false);
			Assert.True(a.CompareTo(new DevDescr(DevTypes.TH1, DevMediaType.Ethernet, v, 1u, false)) < 0);
			Assert.True(a.CompareTo(new DevDescr(DevTypes.PLCM4x, DevMediaType.Ethernet, v, 9u, false)) > 0);
			Assert.True(a.CompareTo(new DevDescr(DevTypes.PLCM4x, DevMediaType.UART, v, 6u, false)) < 0);
			Assert.Equal(0, a.CompareTo(new DevDescr(DevTypes.PLCM4x, DevMediaType.UART, v, 5u, true)));
			Assert.False(a.Equals(new DevDescr(DevTypes.PLCM4x, DevMediaType.USB, v, 5u, false)));
			Assert.True(((DevDescr)a).Equals(new DevDescr(DevTypes.PLCM4x, DevMediaType.USB, v, 5u, false), true));

			// another firmware version and a serial top byte: the same device, so the same hash
			DevDescr b = new DevDescr(DevTypes.PLCM4x, DevMediaType.UART, new FlashVer("1.2.3"), 0x0C000005u, false);
			Assert.True(b.Equals(a));
			Assert.Single(new HashSet<DevDescr> { (DevDescr)a, b });
		}

		[Fact]
		public void FlashVer_finds_a_version_in_a_text()
		{
			FlashVer v = FlashVer.Find("firmware THC v3.1.20 built today");
			// Each part takes one byte with the major part on top: 3.1.20 gives 0x03, 0x01, 0x00
			// and 20 = 0x14, so 0x03010014.
			Assert.Equal(0x03010014u, v.VerInt);
			Assert.Equal(3u, (v.VerInt & 0xFF000000) >> 24);
			Assert.Equal("3.1.20", v.VerStr);
			Assert.Equal("3.1.20", new FlashVer(v.VerInt).VerStr);
			// Text without a version yields zero rather than an exception.
			Assert.Equal(0u, FlashVer.Find("no version here").VerInt);
		}

		[Fact]
		public void CRCTool_gives_the_check_values_of_both_flasher_codes()
		{
			byte[] check = Encoding.ASCII.GetBytes("123456789");
			CRCTool crc = new CRCTool();
			crc.Init(CRCTool.CRCCode.CRC16_CCITT_FFFF);
			Assert.Equal(0x29B1ul, crc.crctablefast(check, check.Length));
			crc.Init((CRCTool.CRCCode)4);
			// The digits sit at offset 3 of a 12-byte buffer, so the offset overload must read
			// only bytes 3 to 11 to match the check value.
			byte[] framed = new byte[12];
			Array.Copy(check, 0, framed, 3, 9);
			Assert.Equal(0xCBF43926ul, crc.crctablefast(framed, 3, 9));
		}
	}
}
