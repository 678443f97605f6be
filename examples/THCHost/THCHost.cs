// Example of part 5: does the host's part for the THC plug-in (the CNC control program can't be had here):
// shows THCConfig, then prints the device chosen and the logging choice.
using System;
using System.Windows.Forms;
using THCPlugin;

namespace ZennoRix.Examples
{
	class THCHost
	{
		[STAThread]
		static void Main()
		{
			using (THCConfig config = new THCConfig(null))
			{
				config.ShowDialog();
				Console.WriteLine("selected device: " + (config.SelectedDevice() == null ? "none" : config.SelectedDevice() + " at " + config.SelectedDevice().Address));
				Console.WriteLine("logging enabled: " + config.IsLoggingEnabled());
			}
		}
	}
}
