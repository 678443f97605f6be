/*
 * Exchanges bootloader data over USB with the device matching the vendor ID, product ID and serial
 * string of a USB device description. TryOpen sets a 300 ms write timeout after the open attempt,
 * whatever its result. ReadPacket sets the read timeout on each call. It turns a null read or a
 * timeout into NoAnswerException and other communication errors into FlasherException.
 */
using ZennoRix.Communication;
using ZennoRix.Devices;
using ZennoRix.Flashers;
using PacketParsing;

namespace UsbDescriptorLink
{
	/// <summary>
	/// Обмен с загрузчиком по USB.
	/// </summary>
	internal class UsbDescriptorTransport : TransportBase
	{
		private CommUSB port;
		private ushort vid;
		private ushort pid;
		private string serial;
		private PacketChecker protocol;

		public UsbDescriptorTransport(DevDescr descr)
		{
			USBDevDescr dev = descr as USBDevDescr;
			port = new CommUSB();
			pid = dev.PID;
			vid = dev.VID;
			serial = dev.SerialStr;

			protocol = new PacketChecker(descr);
		}

		public override bool TryOpen()
		{
			bool result = port.open(vid, pid, serial);
			port.set_write_timeout(300);
			return result;
		}

		public override void Close()
		{
			port.close();
		}

		public override void Write(byte[] data)
		{
			port.send(data);
		}

		public override byte[] ReadPacket(int timeout)
		{
			port.set_read_timeout(timeout);
			try
			{
				byte[] data = port.read();
				if (data != null)
				{
					return data;
				}
				throw new NoAnswerException();
			}
			catch (CommTimeoutException)
			{
				throw new NoAnswerException();
			}
			catch (CommException ex)
			{
				// ToString keeps the exception type and stack trace in the message.
				throw new FlasherException(ex.ToString());
			}
		}
	}
}
