/*
 * Wraps the native USB serial driver library through P/Invoke so that a device can be opened by a
 * serial-number string, used for byte and text I/O, and probed. All methods share one unmanaged
 * handle in device_handle, where null means closed. Most I/O methods throw EFTDIException when the
 * handle is null or a native call returns nonzero. portSerialNumber must be set before
 * OpenByDescription is called. RunSequence opens the device if needed, writes a text, purges the
 * receive buffer, sends a command, reads one line, and always closes the device.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using ZennoRix.Flashers;

namespace FtdiDriver
{
	internal class FtdiDevice
	{
		private DeviceHandle device_handle;
		private string[] serials;
		private string[] names;
		private string portSerialNumber;

		#region DLLImport
		// Imports from FTDI DLL
		// Most useful functions supplied in wrapper functions below
		[DllImport("FTD2XX.dll")]
		unsafe static extern uint FT_ListDevices(uint nOnlyNum, void *pArg1, uint dwFlags);
		[DllImport("FTD2XX.dll")]
		unsafe static extern uint FT_ListDevices(void *pArg1, void *pArg2, uint dwFlags);
		[DllImport("FTD2XX.dll")]
		unsafe static extern uint FT_Open(int iDevice, void* *pHandle);
		[DllImport("FTD2XX.dll")]
		unsafe static extern uint FT_OpenEx(void *pArg1, uint dwFlags, void* *pHandle);
		[DllImport("FTD2XX.dll")]
		unsafe static extern uint FT_Close(void* ftHandle);
		[DllImport("FTD2XX.dll")]
		unsafe static extern uint FT_Read(void* ftHandle, void* lpBuffer, uint dwBytesToRead, uint *lpBytesReturned);
		[DllImport("FTD2XX.dll")]
		unsafe static extern uint FT_Write(void* ftHandle, void* lpBuffer, uint dwBytesToWrite, uint *lpBytesWritten);
		[DllImport("FTD2XX.dll")]
		unsafe static extern uint FT_GetQueueStatus(void* ftHandle, uint *lpdwAmountInRxQueue);
		[DllImport("FTD2XX.dll")]
		unsafe static extern uint FT_SetTimeouts(void* ftHandle, uint dwReadTimeout, uint dwWriteTimeout);
		[DllImport("FTD2XX.dll")]
		unsafe static extern uint FT_SetBaudRate(void* ftHandle, uint dwBaudRate);
		[DllImport("FTD2XX.dll")]
		unsafe static extern uint FT_Purge(void* ftHandle, uint dwMask);
		[DllImport("FTD2XX.dll")]
		unsafe static extern uint FT_SetLatencyTimer(void* ftHandle, byte ucLatency);
		[DllImport("FTD2XX.dll")]
		unsafe static extern uint FT_SetUSBParameters(void* ftHandle, uint dwInTransferSize, uint dwOutTransferSize);
		#endregion


		public unsafe FtdiDevice()
		{
			device_handle.Handle = null;
		}
		public void SetSerialNumberFromDescription(string source)
		{
			// Looks up the stored name whose formatted description equals source; an empty string
			// is stored when nothing matches.
			portSerialNumber = FindBySerialNumber(source);
		}
		public void SetSerialNumber(string source)
		{
			portSerialNumber = source;
		}
		public void TryClose()
		{
			try
			{
				CloseDevice();
			}
			catch
			{
				return; // Ignore
			}
		}
		private string FormatDescription(string serial, string name)
		{
			// The description is built as serial, a resource text, name, then a second resource
			// text.
			return serial + GetString(1224) + name + GetString(1232);
		}
		//поиск по дескриптору
		private string FindBySerialNumber(string sn)
		{
			// serials and names are parallel arrays indexed together, so names must be at least as
			// long as serials.
			for (int i = 0; i < serials.Length; i++)
			{
				if (FormatDescription(serials[i], names[i]) == sn)
				{
					return names[i];
				}
			}
			return "";
		}

		// Opened - true if device open (valid handle)
		public bool IsOpen()
		{
			return IsHandleValid();
		}

		//получаем порт
		public unsafe bool OpenByDescription()
		{
			bool retRes;

			void *pHandle = null;

			if (IsOpen())
				CloseDevice();

			IntPtr pBytes;
			// The serial plus its zero terminator must fit in 64 bytes, so at most 63 characters
			// are allowed. Each char is cut to its low byte, so 'A' is written as 0x41.
			pBytes = Marshal.AllocHGlobal(64);
			byte* pBuf = (byte*)pBytes.ToPointer();

			char[] serialNumArray = portSerialNumber.ToCharArray();
			//открываем
			for (int i = 0; i < portSerialNumber.Length; i++)
			{
				*(pBuf + i) = (byte)serialNumArray[i];
			}
			*(pBuf + portSerialNumber.Length) = 0;
			// The driver returns 0 on success, and the handle is stored only in that case.
			uint result = FT_OpenEx(pBuf, 0x40000001u, &pHandle);
			if (result == 0)
			{
				device_handle.Handle = pHandle;
				// Sets a 500 ms read timeout and a 50 ms write timeout. On failure the buffer is
				// freed before the close and throw, since the final free below is never reached.
				if (FT_SetTimeouts(device_handle.Handle, 500, 50) != 0)
				{
					Marshal.FreeHGlobal(pBytes);
					TryClose();
					throw new EFTDIException(GetString(1238));
				}
			}

			// A failed open leaves the handle null, because any earlier handle was closed above,
			// so this returns false instead of throwing.
			retRes = (device_handle.Handle != null);
			Marshal.FreeHGlobal(pBytes);
			return retRes;
		}

		//закрываем порт
		public unsafe void CloseDevice()
		{
			if (device_handle.Handle == null) // Not a valid handle - return
			{
				return;
			}
			// The handle is cleared only after a successful close, so after a failure IsOpen still
			// reports true.
			if (FT_Close(device_handle.Handle) != 0)
			{
				throw new EFTDIException(GetString(1290));
			}
			device_handle.Handle = null;
		}



		public unsafe void SetTimeouts(int ms)
		{
			if (device_handle.Handle == null)
			{
				throw new EFTDIException(GetString(1334));
			}
			// Only the read timeout is caller-controlled and the write timeout stays at 50 ms. A
			// negative ms wraps to a large unsigned value.
			if (FT_SetTimeouts(device_handle.Handle, (uint)ms, 50) != 0)
			{
				throw new EFTDIException(GetString(1238));
			}
		}

		// Queue status - return amount of bytes in rx queue
		public unsafe uint GetQueueStatus()
		{
			uint pdwAmountInRxQueue;
			if (FT_GetQueueStatus(device_handle.Handle, &pdwAmountInRxQueue) != 0)
			{
				throw new EFTDIException(GetString(1388));
			}
			return pdwAmountInRxQueue;
		}

		public unsafe bool IsHandleValid()
		{
			return device_handle.Handle != null;
		}

		// Purge receive buffer
		public unsafe void PurgeBuffers()
		{
			// Does nothing when the device is closed.
			if (IsOpen() && FT_Purge(device_handle.Handle, 1) != 0)
			{
				throw new EFTDIException(GetString(1432));
			}
		}

		public bool TryReadLine(out string s)
		{
			// Read in a character at a time, until \r or \n occurs
			s = "";
			char res = ReadChar();
			// For incoming "AB\r" this yields "AB". With a CRLF pair the LF stays queued, so the
			// next call returns an empty string. If no terminator arrives, ReadByte throws on
			// timeout.
			while (res != '\n' && res != '\r')
			{
				s += res;
				res = ReadChar();
			}
			return true;
		}

		public unsafe Byte ReadByte()
		{
			Byte readBuffer;
			uint dwBytesRead = 0;
			if (device_handle.Handle == null)
			{
				throw new EFTDIException(GetString(1492));
			}
			if (FT_Read(device_handle.Handle, &readBuffer, 1, &dwBytesRead) != 0)
			{
				throw new EFTDIException(GetString(1548));
			}
			// A read that times out still returns status 0 but zero bytes, so that case is caught
			// here.
			if (dwBytesRead == 0)
			{
				throw new EFTDIException(GetString(1572));
			}

			return readBuffer;
		}

		public char ReadChar()
		{
			return (char)ReadByte();
		}

		private string ReadLine()
		{
			string s;

			if (!TryReadLine(out s))
			{
				throw new FlasherException(GetString(1608));
			}

			// Strips every occurrence of two resource texts from the line.
			return TrimString(s);
		}

		private string TrimString(string s)
		{
			s = s.Replace(GetString(984), "");
			return s.Replace(GetString(1218), "");
		}

		public unsafe void WriteText(string data)
		{
			byte*pBuf;

			if (device_handle.Handle == null)
			{
				throw new EFTDIException(GetString(1700));
			}

			IntPtr pBytes;
			// Uses one byte per char, so characters above 0xFF lose their high bits.
			pBytes = Marshal.AllocHGlobal(data.Length);
			try
			{
				pBuf = (byte*)pBytes.ToPointer();

				char[] sCommandArray = data.ToCharArray();

				for (int j = 0; j < sCommandArray.Length; j++)
				{
					*(pBuf + j) = (byte)sCommandArray[j];
				}

				uint dwBytesWritten;

				if (FT_Write(device_handle.Handle, pBuf, (uint)sCommandArray.Length, &dwBytesWritten) != 0)
				{
					throw new EFTDIException(GetString(1752));
				}

				// A partial write counts as a failure, the same as a nonzero status.
				if (dwBytesWritten != sCommandArray.Length)
				{
					throw new EFTDIException(GetString(1752));
				}
			}
			finally
			{
				Marshal.FreeHGlobal(pBytes);
			}
		}

		public bool RunSequence()
		{
			string s;

			s = "";
			if (!IsOpen())
				OpenByDescription();
			try
			{
				WriteText(GetString(984));
				// The purge runs after this pause, so whatever the device sent back in the
				// meantime is discarded before the command goes out.
				Thread.Sleep(100);

				PurgeBuffers();
				WriteText(GetString(812));

				s = ReadLine();
			}
			finally
			{
				CloseDevice();
			}
			// Success means the reply line starts with the expected resource text.
			if (!s.StartsWith(GetString(1812)))
				return false;
			return true;
		}

		public byte[] ReadBlock(int count)
		{
			return null;
		}

		public void WriteBlock(byte[] data)
		{
		}

		internal static string GetString(int id)
		{
			return ResourceLookup.ResourceLookup.GetString(id);
		}

		private struct DeviceHandle
		{
			public unsafe void* Handle;
		}
	}

}
