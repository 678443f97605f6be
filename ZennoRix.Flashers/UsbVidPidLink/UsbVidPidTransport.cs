/*
 * Exchanges bootloader data over USB with the device matching the vendor ID, product ID and serial
 * string given to the constructor. A send error becomes FlasherException with a fixed message. On
 * reading, a null result or a timeout becomes NoAnswerException, and other communication errors
 * become FlasherException carrying the original exception text.
 */
using ZennoRix.Communication;
using ZennoRix.Flashers;

namespace UsbVidPidLink
{
	/// <summary>
	/// Обмен с загрузчиком по USB.
	/// </summary>
	internal class UsbVidPidTransport : TransportBase
	{
		private CommUSB port;
		private ushort vid;
		private ushort pid;
		private string serial;

		public UsbVidPidTransport(ushort vid, ushort pid, string serial)
		{
			this.vid = vid;
			this.pid = pid;
			this.serial = serial;
			port = new CommUSB();
		}

		public override bool TryOpen()
		{
			bool result = port.open(vid, pid, serial);
			// Runs whether or not the open succeeded, because the result is returned only after
			// this call.
			port.set_write_timeout(300);
			return result;
		}

		public override void Close()
		{
			port.close();
		}

		public override void Write(byte[] data)
		{
			try
			{
				port.send(data);
			}
			catch (CommException)
			{
				throw new FlasherException("Error sending data to the device");
			}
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
				throw new FlasherException(ex.ToString());
			}
		}
	}
}
