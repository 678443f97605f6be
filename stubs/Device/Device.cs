// Device stand-in: no ZennoRix device can be had here, so one process plays one device on one face and answers
// with what it computes from what it receives. It keeps what is flashed and writes it to image=FILE on Start.
//   Device.exe FACE TYPE SERIAL VERSION BLVERSION [boot] [addr=127.0.0.2] [mask=255.0.0.0] [usb=PORT]
//              [vid=0403] [pid=8961] [image=FILE] [flash=BYTES] [crlf]
// FACE: udp  - discovery and THCControl's packets on port 5001, boot-loader on port 5002, at addr (and broadcasts);
//              it takes the address, mask or DHCP it is sent, and goes back to addr and mask on the broadcast reset
//       usb  - the USB face that stubs/LibUsbDotNet reaches on loopback UDP port usb=PORT
//       uart - stdin/stdout, behind a pty from socat (stubs/lab.sh); with crlf its text answers begin with a line break
//       ftdi - the same, with the FTDI boot-loader's text dialogue (uuencoded lines and checksums)
// TYPE is a DevTypes name, SERIAL hex (ftdi: the FTDI serial); BLVERSION's major number (2 or 3) is the boot-loader's protocol.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ZennoRix.Devices;
using ZennoRix.Tools;

namespace ZennoRix.Lab
{
	class Device
	{
		// boot-loader commands and error codes
		const byte VERSION = 0, START = 1, WRITE = 2, WRITE_PREPARE = 3;
		const byte ERR_UNSUPPORTED_CMD = 4, ERR_WRONG_OFFSET = 6, ERR_NOT_FIT = 8, ERR_WRONG_PACKET = 10;

		static DevTypes m_Type;
		static uint m_Serial;
		static string m_SerialStr;
		static FlashVer m_Ver;
		static FlashVer m_BlVer;
		static bool m_Boot;
		static string m_Face;
		static Dictionary<string, string> m_Opt;
		static MemoryStream m_Image = new MemoryStream();
		static CRCTool m_Crc16 = new CRCTool();
		static CRCTool m_Crc32 = new CRCTool();

		static void Main(string[] args)
		{
			m_Type = (DevTypes)Enum.Parse(typeof(DevTypes), args[1]);
			m_SerialStr = args[2];
			uint.TryParse(args[2], System.Globalization.NumberStyles.HexNumber, null, out m_Serial);
			m_Ver = new FlashVer(args[3]);
			m_BlVer = new FlashVer(args[4]);
			m_Opt = args.Skip(5).Select(a => a.Split(new char[] { '=' }, 2)).ToDictionary(a => a[0], a => a.Length > 1 ? a[1] : "");
			m_Boot = m_Opt.ContainsKey("boot");
			m_Crc16.Init(CRCTool.CRCCode.CRC16_CCITT_FFFF);
			m_Crc32.Init((CRCTool.CRCCode)4);

			m_Face = args[0];
			switch (m_Face)
			{
				case "udp": RunUdp(); break;
				case "usb": RunUsb(); break;
				default: RunSerial(); break;
			}
		}

		static string Opt(string a_key, string a_default)
		{
			string value;
			return m_Opt.TryGetValue(a_key, out value) ? value : a_default;
		}

		static string Name
		{
			get { return new DevDescr(m_Type, DevMediaType.Unknown, m_Ver, 0u, false).FullDescription.Split(',')[1]; }
		}

		static void Ready()
		{
			Console.Error.WriteLine("ready");
		}

		#region UDP face
		static IPAddress m_Addr;
		static IPAddress m_Mask;
		static bool m_Dhcp;
		static Socket[] m_Uni = new Socket[2];

		static void RunUdp()
		{
			Reset();
			Serve(Bind(IPAddress.Any, 5001), 0);
			Serve(Bind(IPAddress.Any, 5002), 1);
			Ready();
			Thread.Sleep(Timeout.Infinite);
		}

		static Socket Bind(IPAddress a_addr, int a_port)
		{
			Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			s.Bind(new IPEndPoint(a_addr, a_port));
			return s;
		}

		// the device's own address: answers go from there (ports 5001 and 5002); only addresses on lo can be taken
		static void MoveTo(IPAddress a_addr)
		{
			Socket[] old = m_Uni;
			m_Uni = new Socket[] { Bind(a_addr, 5001), Bind(a_addr, 5002) };
			m_Addr = a_addr;
			Serve(m_Uni[0], 0);
			Serve(m_Uni[1], 1);
			foreach (Socket s in old)
			{
				if (s != null)
					s.Close();
			}
		}

		static void Reset()
		{
			m_Dhcp = false;
			m_Mask = IPAddress.Parse(Opt("mask", "255.0.0.0"));
			MoveTo(IPAddress.Parse(Opt("addr", "127.0.0.2")));
		}

		// answers what rx receives (its own address or broadcasts) from the device's own address
		static void Serve(Socket rx, int a_port)
		{
			new Thread(() =>
			{
				byte[] buf = new byte[4096];
				try
				{
					while (true)
					{
						EndPoint from = new IPEndPoint(IPAddress.Any, 0);
						int n = rx.ReceiveFrom(buf, ref from);
						byte[] packet = buf.Take(n).ToArray();
						lock (m_Image)
						{
							byte[] answer = a_port == 0 ? Udp5001(packet) : BootLoader(packet);
							if (answer != null)
								m_Uni[a_port].SendTo(answer, from);
						}
					}
				}
				catch (ObjectDisposedException)
				{
				}
				catch (SocketException)
				{
					// closed by MoveTo
				}
			}) { IsBackground = true }.Start();
		}

		// discovery ("5tW5") and THCControl's packets: a tag, the serial, then the tag's words
		static byte[] Udp5001(byte[] p)
		{
			string tag = p.Length >= 4 ? Encoding.ASCII.GetString(p, 0, 4) : "";
			bool mine = p.Length >= 8 && Convertor.ToUInt32(p, 4) == m_Serial;
			byte[] word = new byte[4];
			Convertor.UInt32ToArray(m_Serial, word, 0);
			switch (tag)
			{
				case "5tW5": return p.Length == 4 ? Discovery() : null;
				case "THC?": return m_Boot ? null : Encoding.ASCII.GetBytes("THC=").Concat(word).ToArray();
				case "THCr": Reset(); break;
				case "THCd": m_Dhcp |= mine; break;
				case "THCb": m_Boot |= mine; break;
				case "THCf": return mine ? p.Take(8).Concat(new byte[] { 0 }).ToArray() : null;   // refuses every code
				case "THCi":
					if (mine && p.Length >= 20)
					{
						m_Dhcp = false;
						m_Mask = new IPAddress(p.Skip(12).Take(4).ToArray());
						MoveTo(new IPAddress(p.Skip(8).Take(4).ToArray()));
					}
					break;
			}
			return null;
		}

		// 16-byte header (address, DHCP word: 0 when DHCP, subnet mask, gateway), then the ID string
		static byte[] Discovery()
		{
			string id = m_Boot ? Name + " BOOTLOADER," + m_SerialStr + "," + m_BlVer.VerStr : Name + "," + m_SerialStr + "," + m_Ver.VerStr;
			byte[] answer = new byte[16];
			m_Addr.GetAddressBytes().CopyTo(answer, 0);
			Convertor.UInt32ToArray(m_Dhcp ? 0u : 1u, answer, 4);
			m_Mask.GetAddressBytes().CopyTo(answer, 8);
			return answer.Concat(Encoding.ASCII.GetBytes(id)).ToArray();
		}
		#endregion

		#region USB face
		static void RunUsb()
		{
			Socket s = Bind(IPAddress.Loopback, int.Parse(Opt("usb", "7001")));
			Ready();
			byte[] buf = new byte[4096];
			while (true)
			{
				EndPoint from = new IPEndPoint(IPAddress.Any, 0);
				byte[] packet = buf.Take(s.ReceiveFrom(buf, ref from)).ToArray();
				byte[] answer;
				if (Encoding.ASCII.GetString(packet) == "USB?")
				{
					string product = Name + (m_Boot ? " BOOTLOADER v" + m_BlVer.VerStr : " v" + m_Ver.VerStr) + " (" + m_SerialStr + ")";
					answer = Encoding.ASCII.GetBytes("USB!" + Opt("vid", "0403") + "," + Opt("pid", "8961") + "," + m_SerialStr + "," + product);
				}
				else
				{
					answer = BootLoader(packet);
				}
				if (answer != null)
					s.SendTo(answer, from);
			}
		}
		#endregion

		#region UART face
		static void RunSerial()
		{
			Stream input = Console.OpenStandardInput();
			Stream output = Console.OpenStandardOutput();
			BlockingCollection<byte> received = new BlockingCollection<byte>();
			new Thread(() =>
			{
				byte[] chunk = new byte[4096];
				int n;
				while ((n = input.Read(chunk, 0, chunk.Length)) > 0)
				{
					for (int i = 0; i < n; i++)
						received.Add(chunk[i]);
				}
				received.CompleteAdding();
			}) { IsBackground = true }.Start();
			Ready();

			List<byte> buf = new List<byte>();
			while (!received.IsCompleted)
			{
				byte b;
				bool silence = !received.TryTake(out b, 20);
				if (!silence)
				{
					buf.Add(b);
					if (m_Face != "ftdi" || b != '\n')
						continue;
				}
				foreach (byte[] answer in m_Face == "ftdi" ? FtdiText(buf) : m_Boot ? UartBootLoader(buf) : UartText(buf))
				{
					output.Write(answer, 0, answer.Length);
					output.Flush();
				}
			}
		}

		// application: the text queries of DiscoveryUART and DiscoveryPLC, one per burst
		static IEnumerable<byte[]> UartText(List<byte> a_buf)
		{
			string text = Encoding.ASCII.GetString(a_buf.ToArray());
			string hw = (((uint)m_Type << 24) | (m_Serial & 0xFFFFFF)).ToString("X8");
			string lead = m_Opt.ContainsKey("crlf") ? "\r\n" : "";
			a_buf.Clear();
			if (text == "*")
				yield return Encoding.ASCII.GetBytes(lead + "X:" + hw + "\r\n");
			else if (text == "S\n")
				yield return Encoding.ASCII.GetBytes(lead + "32.01.23.00:" + m_Ver.VerStr + "\r\n");
			else if (text == "$Q\r")
				yield return Encoding.ASCII.GetBytes(lead + "DS" + hw + "\nDI" + m_Ver.VerStr + "\n");
		}

		// boot-loader: protocol 3 packets, and DiscoveryUART's 8-byte query (protocol 3 header without CRC)
		static IEnumerable<byte[]> UartBootLoader(List<byte> a_buf)
		{
			while (a_buf.Count >= 8)
			{
				int len = a_buf[4] | a_buf[5] << 8;
				if (len < 8 || len > 4096)
				{
					a_buf.RemoveAt(0);
					continue;
				}
				byte[] frame = a_buf.Take(len + 2).ToArray();
				bool query = len == 8 && (frame.Length < 10 || m_Crc16.crctablefast(frame, 8) != (ulong)(frame[8] | frame[9] << 8));
				if (query)
					frame = frame.Take(8).ToArray();
				else if (frame.Length < len + 2)
					break;
				a_buf.RemoveRange(0, frame.Length);
				byte[] answer = query ? (frame[0] == 1 && frame[3] == (byte)m_Type ? V3Answer(VERSION, 0, m_BlVer.VerInt) : null) : V3(frame);
				if (answer != null)
					yield return answer;
			}
			a_buf.Clear();
		}
		#endregion

		#region FTDI face
		static List<byte> m_Block;
		static uint m_BlockAddr;
		static int m_BlockCount;
		static uint m_Sum;
		static int m_Lines;
		static bool m_SumsOk;

		static IEnumerable<byte[]> FtdiText(List<byte> a_buf)
		{
			int end;
			while ((end = a_buf.IndexOf((byte)'\n')) >= 0)
			{
				string line = Encoding.ASCII.GetString(a_buf.Take(end).ToArray()).TrimEnd('\r');
				a_buf.RemoveRange(0, end + 1);
				string answer = FtdiLine(line);
				if (answer != null)
					yield return Encoding.ASCII.GetBytes(answer);
			}
		}

		static string FtdiLine(string a_line)
		{
			if (m_Block != null)
			{
				// a block of "W address count": uuencoded lines, a checksum after every 20 lines and at the end
				if (m_Lines < 20 && m_Block.Count < m_BlockCount)
				{
					byte[] data = UuDecode(a_line);
					m_Block.AddRange(data);
					m_Sum += (uint)data.Sum(b => b);
					m_Lines++;
					return null;
				}
				m_SumsOk &= a_line == m_Sum.ToString();
				m_Sum = 0;
				m_Lines = 0;
				if (m_Block.Count < m_BlockCount)
					return null;
				byte err = m_SumsOk && m_Block.Count == m_BlockCount ? Write(m_BlockAddr, m_Block.ToArray(), 0, m_BlockCount) : ERR_WRONG_PACKET;
				m_Block = err == 0 ? null : new List<byte>();   // a resend starts the block again
				m_SumsOk = true;
				return err == 0 ? "OK\n" : "RESEND\n";
			}
			string[] words = a_line.Split(' ');
			switch (words[0])
			{
				case "?": return (m_Boot ? "BOOTLOADER\n" + Name + " v" + m_BlVer.VerStr : "APP READY\n" + Name + " v" + m_Ver.VerStr) + "\n";
				case "BOOTLOADER": m_Boot = true; return null;
				case "S": return m_Boot ? "0\n" : null;
				case "G": if (m_Boot) Start(); return null;
				case "W":
					if (!m_Boot || words.Length != 3)
						return null;
					m_BlockAddr = uint.Parse(words[1]);
					m_BlockCount = int.Parse(words[2]);
					m_Block = new List<byte>();
					m_SumsOk = true;
					return "0\n";
			}
			return null;
		}

		static byte[] UuDecode(string a_line)
		{
			List<byte> data = new List<byte>();
			for (int i = 1; i + 3 < a_line.Length; i += 4)
			{
				uint group = 0;
				for (int d = 0; d < 4; d++)
					group = group << 6 | (uint)((a_line[i + d] - 0x20) & 0x3F);
				data.Add((byte)(group >> 16));
				data.Add((byte)(group >> 8));
				data.Add((byte)group);
			}
			return data.Take((a_line[0] - 0x20) & 0x3F).ToArray();
		}
		#endregion

		#region boot-loader protocols
		static byte[] BootLoader(byte[] a_packet)
		{
			if (!m_Boot)
				return null;
			return (m_BlVer.VerInt >> 24) == 2 ? V2(a_packet) : V3(a_packet);
		}

		// protocol 2: 4-byte commands; write = 2, address, CRC-32 of the data (top bit: last block), data
		static byte[] V2(byte[] p)
		{
			if (p.Length == 4)
			{
				switch (p[0])
				{
					case VERSION: return Encoding.ASCII.GetBytes("BOOTLOADER v" + m_BlVer.VerStr);
					case WRITE_PREPARE: m_Image.SetLength(0); return V2Answer(p[0], 0, 0);
					case START: Start(); return V2Answer(p[0], 0, 0);
				}
				return V2Answer(p[0], ERR_UNSUPPORTED_CMD, 0);
			}
			if (p.Length < 12 || Convertor.ToUInt32(p, 0) != WRITE)
				return null;
			uint crc = (uint)m_Crc32.crctablefast(p, 12, p.Length - 12);
			if ((crc & 0x7FFFFFFF) != (Convertor.ToUInt32(p, 8) & 0x7FFFFFFF))
				return V2Answer(WRITE, ERR_WRONG_PACKET, crc);
			return V2Answer(WRITE, Write(Convertor.ToUInt32(p, 4), p, 12, p.Length - 12), crc);
		}

		static byte[] V2Answer(byte a_cmd, byte a_err, uint a_value)
		{
			byte[] answer = new byte[16];
			Convertor.UInt32ToArray(a_cmd, answer, 0);
			Convertor.UInt32ToArray(a_err, answer, 4);
			Convertor.UInt32ToArray(a_value, answer, 8);
			Convertor.UInt32ToArray((uint)m_Image.Length, answer, 12);
			return answer;
		}

		// protocol 3: serial (3 bytes), type, length, command, 0, [offset (3 bytes), flags, data], CRC-16
		static byte[] V3(byte[] p)
		{
			if (p.Length < 10 || (Convertor.ToUInt32(p, 0) & 0xFFFFFF) != (m_Serial & 0xFFFFFF) || p[3] != (byte)m_Type)
				return null;
			int len = p[4] | p[5] << 8;
			byte cmd = p[6];
			if (len + 2 != p.Length || m_Crc16.crctablefast(p, len) != (ulong)(p[len] | p[len + 1] << 8))
				return V3Answer(cmd, ERR_WRONG_PACKET, 0);
			switch (cmd)
			{
				case VERSION: return V3Answer(cmd, 0, m_BlVer.VerInt);
				case WRITE_PREPARE: m_Image.SetLength(0); return V3Answer(cmd, 0, 0);
				case START: Start(); return V3Answer(cmd, 0, 0);
				case WRITE:
					byte err = len < 12 ? ERR_WRONG_PACKET : Write(Convertor.ToUInt32(p, 8) & 0xFFFFFF, p, 12, len - 12);
					return V3Answer(cmd, err, (uint)m_Image.Length);
			}
			return V3Answer(cmd, ERR_UNSUPPORTED_CMD, 0);
		}

		static byte[] V3Answer(byte a_cmd, byte a_err, uint a_value)
		{
			byte[] answer = new byte[12];
			Convertor.UInt32ToArray(m_Serial, answer, 0);
			answer[3] = (byte)m_Type;
			answer[4] = 12;
			answer[5] = a_cmd;
			answer[6] = a_err;
			Convertor.UInt32ToArray(a_value, answer, 8);
			return answer;
		}

		static byte Write(uint a_offset, byte[] p, int a_start, int a_count)
		{
			if (a_offset != m_Image.Length)
				return ERR_WRONG_OFFSET;
			if (a_offset + a_count > int.Parse(Opt("flash", "1048576")))
				return ERR_NOT_FIT;
			m_Image.Write(p, a_start, a_count);
			return 0;
		}

		// leaves the boot-loader; the image is kept in image=FILE
		static void Start()
		{
			if (m_Opt.ContainsKey("image"))
				File.WriteAllBytes(m_Opt["image"], m_Image.ToArray());
			m_Boot = false;
		}
		#endregion
	}
}
