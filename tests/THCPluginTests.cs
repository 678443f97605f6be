/*
 * Exercises the THC plugin through xUnit facts. Each test starts device specs through Lab, then
 * either opens a THCConfig form and drives its named controls, or calls THCControl, Module1,
 * FeatureActivator, the flasher or XmlProfile directly, and asserts on the results.
 * Application.DoEvents is pumped after showing the form and after each selection so that queued UI
 * events run before anything is checked. After each change the tests rediscover the device by
 * address, so assertions read the state the device reports rather than what the form shows.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZennoRix.Devices;
using ZennoRix.Features;
using ZennoRix.Flashers;
using ZennoRix.THC;
using THCPlugin;
using XmlNetProfile;

namespace ZennoRix.Tests
{
	public class THCPluginTests
	{
		/// <summary>
		/// Device spec strings: the serial field 00A1B2 is what SelectedDevice later reports as
		/// 0xA1B2, and addr is the address that tests select and discover by.
		/// </summary>
		private const string Thc = "udp THC_THC1 00A1B2 3.1.7 3.0.0 addr=127.0.0.2";
		private const string Th1 = "udp TH1 00C3D4 3.0.1 3.0.0 addr=127.0.0.3";

		/// <summary>
		/// Searches the whole control tree; Single throws unless exactly one control with that name
		/// exists, so a renamed or duplicated control fails the test here.
		/// </summary>
		private static T Find<T>(Form a_form, string a_name) where T : Control
		{
			return (T)a_form.Controls.Find(a_name, true).Single();
		}

		/// <summary>
		/// Constructed with null, shown, and given one DoEvents pass so its load handling runs
		/// before any control is read.
		/// </summary>
		private static THCConfig Open()
		{
			THCConfig config = new THCConfig(null);
			config.Show();
			Application.DoEvents();
			return config;
		}

		private static void Select(THCConfig a_config, string a_address)
		{
			ListBox list = Find<ListBox>(a_config, "lbDevices");
			// Single throws unless the list holds exactly one device with this address; DoEvents
			// lets the selection handlers update buttons and labels.
			list.SelectedItem = list.Items.Cast<IPDevDescr>().Single(d => d.Address.ToString() == a_address);
			Application.DoEvents();
		}

		private static IPDevDescr Discover(string a_address)
		{
			// Runs a fresh discovery on every call; Single fails if the address is absent or
			// reported twice.
			return THCControl.DiscoverDevices().Single(d => d.Address.ToString() == a_address);
		}

		[Fact]
		public void THCConfig_lists_the_THC_devices_and_connects_to_the_one_selected()
		{
			using (Lab lab = new Lab().Start(Thc).Start(Th1).Start("udp PLD880_G2 123456 3.1.7 3.0.0 addr=127.0.0.4"))
			using (THCConfig config = Open())
			{
				Assert.Equal(new[] { "127.0.0.2", "127.0.0.3" }, Find<ListBox>(config, "lbDevices").Items.Cast<IPDevDescr>().Select(d => d.Address.ToString()).OrderBy(a => a));
				Select(config, "127.0.0.2");
				Assert.True(Find<Button>(config, "butSelect").Enabled);
				Assert.False(Find<Label>(config, "labWrongIP").Visible);

				lab.Stop(1);
				Select(config, "127.0.0.3");
				Assert.False(Find<Button>(config, "butSelect").Enabled);
				Assert.True(Find<Label>(config, "labWrongIP").Visible);
				config.Close();
			}
		}

		[Fact]
		public void Select_closes_THCConfig_with_the_device_and_the_logging_choice()
		{
			using (new Lab().Start(Thc))
			using (THCConfig config = Open())
			{
				Select(config, "127.0.0.2");
				Find<CheckBox>(config, "cbLogging").Checked = true;
				Find<Button>(config, "butSelect").PerformClick();
				Assert.False(config.Visible);
				Assert.Equal(0xA1B2u, config.SelectedDevice().Serial);
				Assert.Equal(IPAddress.Parse("127.0.0.2"), config.SelectedDevice().Address);
				Assert.True(config.IsLoggingEnabled());
			}
		}

		[Fact]
		public void Module1_supports_only_application_firmware_of_its_major_version()
		{
			IPAddress a = IPAddress.Loopback;
			// Only 3.1.7 passes: 2.0.5 has a different major version, and the bootloader name is
			// rejected even with major version 3.
			Assert.True(Module1.VerProper(new IPDevDescr("THC-THC1,00A1B2,3.1.7", a, a, a, a, false)));
			Assert.False(Module1.VerProper(new IPDevDescr("THC-THC1,00A1B2,2.0.5", a, a, a, a, false)));
			Assert.False(Module1.VerProper(new IPDevDescr("THC-THC1 BOOTLOADER,00A1B2,3.0.0", a, a, a, a, false)));
		}

		[Fact]
		public void IP_changes_and_the_reset_reach_the_device()
		{
			using (new Lab().Start(Thc + " mask=255.255.255.0"))
			using (THCConfig config = Open())
			{
				Select(config, "127.0.0.2");
				// Sets a static address with a wider mask; rediscovery at the new address confirms
				// the change and that DHCP stayed off.
				Find<IPAddressControlLib.IPAddressControl>(config, "ipAddress").Text = "127.0.0.9";
				Find<IPAddressControlLib.IPAddressControl>(config, "ipMask").Text = "255.255.0.0";
				Find<Button>(config, "butChangeIP").PerformClick();
				IPDevDescr moved = Discover("127.0.0.9");
				Assert.Equal(IPAddress.Parse("255.255.0.0"), moved.DevSubnetMask);
				Assert.False(moved.DHCP);

				Find<RadioButton>(config, "rbDHCP").Checked = true;
				Find<Button>(config, "butChangeIP").PerformClick();
				Assert.True(Discover("127.0.0.9").DHCP);

				// The broadcast default brings the device back to its spec address and mask with
				// DHCP cleared.
				THCControl.SendIPDefaultBCast();
				IPDevDescr reset = Discover("127.0.0.2");
				Assert.False(reset.DHCP);
				Assert.Equal(IPAddress.Parse("255.255.255.0"), reset.DevSubnetMask);
				config.Close();
			}
		}

		[Fact]
		public void Reprogram_flashes_the_shipped_image_with_the_progress_form()
		{
			string image = Lab.Pty("thc-image.bin");
			File.Delete(image);
			using (new Lab().Start(Thc + " image=" + image))
			{
				IPDevDescr dev = Discover("127.0.0.2");
				// Switches the device to its bootloader before a flasher is created for it.
				THCControl.SendBootloaderPacket(dev);
				FlashProgressForm progress = new FlashProgressForm();
				progress.Show();
				IFlasher flasher = ((IFlasherFactory)new FlasherFactory()).CreateFlasher(dev);
				bool? success = null;
				flasher.OnCompeleted += (d, ok, message) => success = ok;
				progress.Reprogram(flasher, Module1.GetFlashImage(dev));
				// Polls up to 300 times at 100 ms, about 30 seconds, until the completion callback
				// has fired and the progress form has hidden itself.
				for (int i = 0; i < 300 && (success == null || progress.Visible); i++)
				{
					Application.DoEvents();
					Thread.Sleep(100);
				}
				Assert.True(success);
				Assert.False(progress.Visible);
				// The image file from the spec must hold exactly the bytes GetFlashImage returns,
				// and the device must have left bootloader mode.
				Assert.Equal(Module1.GetFlashImage(dev), File.ReadAllBytes(image));
				Assert.False(Discover("127.0.0.2").BLMode);
			}
		}

		[Fact]
		public void The_device_refuses_a_feature_code_and_an_empty_code_keeps_Activate_disabled()
		{
			using (new Lab().Start(Thc))
			using (THCConfig config = Open())
			{
				// activate returns false for this code; separately, the Activate button is enabled
				// only while tbFeatureCode is non-empty.
				Assert.False(FeatureActivator.activate(Discover("127.0.0.2"), "1234-5678"));
				Button activate = Find<Button>(config, "butActivate");
				Assert.False(activate.Enabled);
				Find<TextBox>(config, "tbFeatureCode").Text = "1234";
				Assert.True(activate.Enabled);
				Find<TextBox>(config, "tbFeatureCode").Text = "";
				Assert.False(activate.Enabled);
				config.Close();
			}
		}

		[Fact]
		public void XmlProfile_saves_values_and_reads_them_back()
		{
			string file = Lab.Pty("profile.xml");
			// Seeds a document whose THC section holds Voltage/Divider, so paths are read relative
			// to that section.
			File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?><profile><THC><Voltage><Divider>50</Divider></Voltage></THC></profile>");
			XmlProfile profile = new XmlProfile(file, "THC", true);
			Assert.True(profile.LoadDocument());
			Assert.Equal(50, profile.GetDoubleWithDefault("Voltage/Divider", 1));
			profile.SetInt("Voltage/Offset", -3);
			profile.SetBool("Logging", true);
			profile.SetString("Address", "127.0.0.2");
			Assert.True(profile.SaveDocument());

			// A second instance reloads the saved file; paths that are missing fall back to the
			// defaults passed in.
			XmlProfile again = new XmlProfile(file, "THC", true);
			again.LoadDocument();
			Assert.Equal(-3, again.GetInt("Voltage/Offset"));
			Assert.True(again.GetFlag("Logging"));
			Assert.Equal("127.0.0.2", again.GetString("Address"));
			Assert.Equal(7, again.GetIntWithDefault("Voltage/Missing", 7));
			Assert.Equal("none", again.GetStringWithDefault("Missing", "none"));
		}
	}
}
