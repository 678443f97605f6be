// Stand-in for LibUsbDotNet (not served by NuGet), with only the members that CommUSB and DiscoveryUSB call.
// No USB bus exists here, so this is also the bus: its devices are the device stand-in's USB faces, reached over
// loopback UDP at the addresses in the environment variable ZENNORIX_USB_DEVICES ("host:port;host:port").
// A bulk OUT transfer is one datagram, a bulk IN transfer is the next datagram back; enumeration sends "USB?" to
// each address and reads the descriptor "USB!<vid hex>,<pid hex>,<serial>,<product string>".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using LibUsbDotNet.Main;

namespace LibUsbDotNet
{
	public interface IUsbDevice
	{
		/// <summary>
		/// UsbDevice in this stub does not implement this interface, so casting one to it gives
		/// null, unlike libusb-backed devices in LibUsbDotNet, which implement it.
		/// </summary>
		bool SetConfiguration(byte a_config);
		bool ClaimInterface(int a_interface);
		bool ReleaseInterface(int a_interface);
	}

	public class UsbDeviceInfo
	{
		public string ProductString { get; internal set; }
		public string SerialString { get; internal set; }
		internal ushort VendorId;
		internal ushort ProductId;
	}

	public class UsbDevice
	{
		internal IPEndPoint m_EndPoint;
		private UdpClient m_UDP;

		public UsbDeviceInfo Info { get; internal set; }

		public bool IsOpen
		{
			get { return m_UDP != null; }
		}

		/// <summary>
		/// Asks every address of the bus for its descriptor
		/// </summary>
		public static UsbRegDeviceList AllDevices
		{
			get
			{
				UsbRegDeviceList list = new UsbRegDeviceList();
				string setting = Environment.GetEnvironmentVariable("ZENNORIX_USB_DEVICES") ?? "";
				foreach (string address in setting.Split(new char[] { ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
				{
					string[] parts = address.Split(':');
					UsbDevice device = new UsbDevice();
					device.m_EndPoint = new IPEndPoint(IPAddress.Parse(parts[0]), int.Parse(parts[1]));
					device.Info = Describe(device.m_EndPoint);
					if (device.Info != null)
					{
						list.Add(new UsbRegistry(device));
					}
				}
				return list;
			}
		}

		private static UsbDeviceInfo Describe(IPEndPoint a_ep)
		{
			using (UdpClient udp = new UdpClient(a_ep.AddressFamily))
			{
				udp.Client.ReceiveTimeout = 300;
				try
				{
					udp.Connect(a_ep);
					udp.Send(Encoding.ASCII.GetBytes("USB?"), 4);
					IPEndPoint remote = null;
					string answer = Encoding.ASCII.GetString(udp.Receive(ref remote));
					if (!answer.StartsWith("USB!"))
						return null;
					string[] fields = answer.Substring(4).Split(new char[] { ',' }, 4);
					UsbDeviceInfo info = new UsbDeviceInfo();
					info.VendorId = Convert.ToUInt16(fields[0], 16);
					info.ProductId = Convert.ToUInt16(fields[1], 16);
					info.SerialString = fields[2];
					info.ProductString = fields[3];
					return info;
				}
				catch (SocketException)
				{
					return null;
				}
			}
		}

		public static UsbDevice OpenUsbDevice(UsbDeviceFinder a_finder)
		{
			foreach (UsbRegistry reg in AllDevices.FindAll(a_finder))
			{
				UsbDevice device = reg.Device;
				device.m_UDP = new UdpClient(device.m_EndPoint.AddressFamily);
				device.m_UDP.Connect(device.m_EndPoint);
				return device;
			}
			return null;
		}

		public bool Close()
		{
			if (m_UDP != null)
			{
				m_UDP.Close();
				m_UDP = null;
			}
			return true;
		}

		public UsbEndpointReader OpenEndpointReader(ReadEndpointID a_ep)
		{
			// The endpoint ID is ignored in this stub: reader and writer share the device's single
			// socket, unlike LibUsbDotNet, which opens the endpoint given.
			return new UsbEndpointReader(this);
		}

		public UsbEndpointWriter OpenEndpointWriter(WriteEndpointID a_ep)
		{
			return new UsbEndpointWriter(this);
		}

		internal UdpClient Socket
		{
			get { return m_UDP; }
		}
	}

	public class UsbEndpointReader
	{
		private UsbDevice m_Device;

		internal UsbEndpointReader(UsbDevice a_device)
		{
			m_Device = a_device;
		}

		public ErrorCode Read(byte[] a_buffer, int a_timeout, out int a_transferred)
		{
			a_transferred = 0;
			if (!m_Device.IsOpen)
				return ErrorCode.DeviceNotFound;
			try
			{
				m_Device.Socket.Client.ReceiveTimeout = a_timeout < 0 ? 0 : a_timeout;
				IPEndPoint remote = null;
				byte[] data = m_Device.Socket.Receive(ref remote);
				a_transferred = Math.Min(data.Length, a_buffer.Length);
				Array.Copy(data, a_buffer, a_transferred);
				return ErrorCode.Success;
			}
			catch (SocketException)
			{
				return ErrorCode.IoTimedOut;
			}
		}

		public bool ReadFlush()
		{
			IPEndPoint remote = null;
			while (m_Device.IsOpen && m_Device.Socket.Available > 0)
			{
				m_Device.Socket.Receive(ref remote);
			}
			return true;
		}
	}

	public class UsbEndpointWriter
	{
		private UsbDevice m_Device;

		internal UsbEndpointWriter(UsbDevice a_device)
		{
			m_Device = a_device;
		}

		public ErrorCode Write(byte[] a_buffer, int a_timeout, out int a_transferred)
		{
			a_transferred = 0;
			if (!m_Device.IsOpen)
				return ErrorCode.DeviceNotFound;
			try
			{
				// The timeout is ignored in this stub, unlike LibUsbDotNet, where a write that
				// does not finish in time fails with a timeout error.
				a_transferred = m_Device.Socket.Send(a_buffer, a_buffer.Length);
				return ErrorCode.Success;
			}
			catch (SocketException)
			{
				return ErrorCode.IoSyncFailed;
			}
		}
	}
}

namespace LibUsbDotNet.Main
{
	public enum ErrorCode
	{
		Success = 0,
		IoTimedOut,
		IoSyncFailed,
		DeviceNotFound
	}

	public enum ReadEndpointID : byte
	{
		Ep02 = 0x82
	}

	public enum WriteEndpointID : byte
	{
		Ep02 = 0x02
	}

	public class UsbDeviceFinder
	{
		private int m_Vid;
		private int m_Pid;
		private string m_Serial;

		public UsbDeviceFinder(int a_vid, int a_pid)
			: this(a_vid, a_pid, null)
		{
		}

		public UsbDeviceFinder(int a_vid, int a_pid, string a_serial)
		{
			m_Vid = a_vid;
			m_Pid = a_pid;
			m_Serial = a_serial;
		}

		internal bool Check(UsbDeviceInfo a_info)
		{
			return a_info.VendorId == m_Vid && a_info.ProductId == m_Pid
				&& (string.IsNullOrEmpty(m_Serial) || m_Serial == a_info.SerialString);
		}
	}

	public class UsbRegistry
	{
		internal UsbRegistry(UsbDevice a_device)
		{
			Device = a_device;
		}

		public UsbDevice Device { get; private set; }
	}

	public class UsbRegDeviceList : IEnumerable<UsbRegistry>
	{
		private List<UsbRegistry> m_List = new List<UsbRegistry>();

		internal void Add(UsbRegistry a_reg)
		{
			m_List.Add(a_reg);
		}

		public UsbRegDeviceList FindAll(UsbDeviceFinder a_finder)
		{
			UsbRegDeviceList found = new UsbRegDeviceList();
			foreach (UsbRegistry reg in m_List)
			{
				if (a_finder.Check(reg.Device.Info))
					found.Add(reg);
			}
			return found;
		}

		public IEnumerator<UsbRegistry> GetEnumerator()
		{
			return m_List.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return m_List.GetEnumerator();
		}
	}
}
