// Example of XmlNetProfile.XmlProfile: reads, sets and saves values in a profile file.
//   Profile.exe FILE
using System;
using XmlNetProfile;

namespace ZennoRix.Examples
{
	class Profile
	{
		static void Main(string[] args)
		{
			XmlProfile profile = new XmlProfile(args[0], "THC", true);
			profile.LoadDocument();
			Console.WriteLine("THC/Address = " + profile.GetStringWithDefault("Address", "(none)"));
			Console.WriteLine("THC/Voltage/Divider = " + profile.GetDoubleWithDefault("Voltage/Divider", 1.0));
			Console.WriteLine("THC/Logging = " + profile.GetBool("Logging", false));
			// A file without Starts gives 0, so the first run writes 1 and each later run writes
			// one more than it read.
			int starts = profile.GetIntWithDefault("Starts", 0) + 1;
			profile.SetInt("Starts", starts);
			profile.SetBool("Logging", true);
			profile.SaveDocument();
			Console.WriteLine("THC/Starts set to " + starts + ", THC/Logging set to True, saved to " + args[0]);
		}
	}
}
