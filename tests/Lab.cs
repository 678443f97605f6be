using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Xunit;

// the devices of one test are the only ones on the (private) network
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZennoRix.Tests
{
	/// <summary>
	/// Starts device stand-ins (stubs/Device) for one test, as stubs/lab.sh does; the tests run inside stubs/lab.sh
	/// </summary>
	internal sealed class Lab : IDisposable
	{
		private static readonly string m_Device = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Device.exe");
		private readonly List<Process> m_Processes = new List<Process>();

		public static string Pty(string a_name)
		{
			return Path.Combine(Path.GetTempPath(), "zennorix-" + a_name);
		}

		/// <summary>
		/// Starts one device (Device.exe's arguments); uart and ftdi devices sit behind a pty at port=PATH
		/// </summary>
		public Lab Start(string a_spec, string a_pty = null)
		{
			// For uart and ftdi, socat links a pty at a_pty to the device's standard input and
			// output; other faces go over the network.
			ProcessStartInfo start = a_pty == null
				? new ProcessStartInfo("mono", m_Device + " " + a_spec)
				: new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + a_pty + " EXEC:\"mono " + m_Device + " " + a_spec + "\"");
			start.UseShellExecute = false;
			start.RedirectStandardError = true;
			Process p = Process.Start(start);
			m_Processes.Add(p);
			// Each device prints "ready" on standard error once it is listening. Waiting for that
			// keeps the test from racing its start.
			Assert.Equal("ready", p.StandardError.ReadLine());
			return this;
		}

		/// <summary>
		/// Stops the device started i-th, as if it were unplugged
		/// </summary>
		public void Stop(int i)
		{
			m_Processes[i].Kill();
			m_Processes[i].WaitForExit();
		}

		public void Dispose()
		{
			foreach (Process p in m_Processes)
			{
				// Stop may already have killed it; calling Kill on an exited process throws.
				if (!p.HasExited)
					p.Kill();
				p.WaitForExit();
			}
		}
	}
}
