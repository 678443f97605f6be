// Example of part 2: discovers devices on UDP, on the serial ports given, on USB (vid/pid) and through FTDI,
// and prints each description.
//   Discover.exe [SERIALPORT ...]
using System;
using System.Collections.Generic;
using ZennoRix.Communication;
using ZennoRix.Devices;

namespace ZennoRix.Examples
{
	class Discover
	{
		static void Main(string[] args)
		{
			Print("UDP", DiscoveryUDP.Search());
			foreach (string port in args)
			{
				Print(port + " (boot-loader or text query)", new List<DevDescr> { DiscoveryUART.Search(DevFamily.Any, port) });
				Print(port + " ($Q)", new List<DevDescr> { DiscoveryPLC.Search(DevFamily.Any, port) });
			}
			Print("USB 0403:8961", DiscoveryUSB.Search(0x0403, 0x8961, DevFamily.Any));
			Print("FTDI", DiscoveryFTDI.Search(new CommFTDI().GetPorts(), 0));
		}

		static void Print(string a_where, List<DevDescr> a_found)
		{
			a_found.RemoveAll(d => d == null);
			if (a_found.Count == 0)
				Console.WriteLine(a_where + ": no device found");
			foreach (DevDescr d in a_found)
			{
				IPDevDescr ip = d as IPDevDescr;
				Console.WriteLine(a_where + ": " + d + ", serial " + d.SerialStr + (ip == null ? "" : ", at " + ip.Address + " mask " + ip.DevSubnetMask + (ip.DHCP ? " (DHCP)" : "")));
			}
		}
	}
}
