/*
 * Carries bootloader traffic over a serial port at 57600 baud, with the port name taken from a
 * UART device description. The constructor configures the port and creates a packet checker, and
 * TryOpen opens the port. ReadPacket waits for the first byte, then collects bytes until the line
 * goes quiet and passes them to the checker, whose result is returned. A missing first byte, a
 * read error or a null parse result all surface as NoAnswerException.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Text;
using ZennoRix.Communication;
using ZennoRix.Devices;
using PacketHandling;
using ZennoRix.Flashers;

namespace SerialPortLink
{
	/// <summary>
	/// Обмен с загрузчиком через последовательный порт
	/// </summary>
	internal class SerialPortTransport : TransportBase
	{
		private SerialPort port;
		private Stream stream;
		private IPacketChecker protocol;

		public SerialPortTransport(DevDescr descr)
		{
			UARTDevDescr dev = descr as UARTDevDescr;
			port = new SerialPort(dev.PortName);
			port.NewLine = Environment.NewLine;
			port.Encoding = Encoding.Default;
			port.BaudRate = 57600;

			protocol = new PacketChecker(descr);
		}

		public override bool TryOpen()
		{
			try
			{
				port.Open();
			}
			catch
			{
				return false;
			}
			stream = port.BaseStream;
			return true;
		}

		public override void Close()
		{
			port.Close();
		}

		/// <summary>
		/// Передача данных в порт
		/// </summary>
		/// <param name="data">Массив данных</param>
		public override void Write(byte[] data)
		{
		  port.Write(data, 0, data.Length);
		}
		
		private byte waitByte()
		{
		  return (byte) port.ReadByte();
		}
		
		private char waitChar()
		{
		  return (char) port.ReadChar();
		}

		/// <summary>
		/// Считывание массива данных из порта
		/// </summary>
		/// <param name="timeout">тайм-аут ожидания первого байта, мс</param>
		/// <returns>Массив данных</returns>
		/// <exception cref="NoAnswerException">Тайм-аут обращения</exception>
		public override byte[] ReadPacket(int timeout)
		{
			// The caller's timeout applies only to the wait for the first byte.
			port.ReadTimeout = timeout;
			int maxLength = 1000;//заведомо больше размера посылки
			int cnt = 0;
			byte[] data = new byte[maxLength];
			try
			{
				data[cnt] = waitByte();
				cnt++;
			}
			catch
			{
				throw new NoAnswerException();
			}
			try
			{
				// After the first byte, a 150 ms gap marks the end of the packet, so the
				// TimeoutException below is the normal way out of this loop.
				port.ReadTimeout = 150;
				for (; cnt < maxLength; cnt++)
				{
					data[cnt] = waitByte();
				}
			}
			catch (TimeoutException)
			{
				// Trims to the bytes actually received: with 12 bytes read, cnt is 12 and the
				// checker gets a 12-byte array.
				byte[] buf = new byte[cnt];
				Array.Copy(data, buf, cnt);
				byte[] dat = protocol.parse(buf);
				if (dat == null) throw new NoAnswerException();
				return dat;
			}
			catch
			{
				throw new NoAnswerException();
			}
			return null;
		}
	}
}
