/*
 * Wraps a UdpClient connected to one remote host as an ICommunicator: open creates and connects
 * the client, send and read exchange single datagrams, and close releases it. An optional packet
 * checker wraps outgoing data through prepare and unwraps incoming data through parse. Most
 * operations throw CommClosedException until open has succeeded. send_bcast does not use the open
 * client and broadcasts from each local IPv4 address instead.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace ZennoRix.Communication
{
	public class CommUDP : ICommunicator
	{
		public bool connected
		{
			get
			{
				return m_Connected;
			}
		}


		public IPEndPoint	local_ep
		{
			get
			{
				if (m_UDP != null)
				{
					try
					{
						return m_UDP.Client.LocalEndPoint as IPEndPoint;
					}
					catch
					{
						return null;
					}
				}
				return null;
			}
		}

		public bool open(string a_address, ushort a_port)
		{
			// Any previous client is released first, so calling open again leaves only the new
			// one.
			close();

			try
			{
				// The constructor connects to the host and port, so send needs no endpoint. Any
				// failure makes open return false with connected still false.
				m_UDP = new UdpClient(a_address, a_port);
				m_Connected = true;
			}
			catch
			{
				return false;
			}

			return true;
		}

		public void close()
		{
			if (m_UDP != null)
			{
				try
				{
					// Errors while closing are ignored so that both fields are always reset.
					m_UDP.Close();
				}
				catch
				{
				}
				m_UDP = null;
			}

			m_Connected = false;
		}

		public void set_read_timeout(int a_to_ms)
		{
			if (m_UDP != null)
			{
				m_UDP.Client.ReceiveTimeout = a_to_ms;
			}
			else
			{
				throw new CommClosedException();
			}
		}

		public void set_write_timeout(int a_to_ms)
		{
			//not supported
		}

		public void	set_pack_checker(IPacketChecker a_checker)
		{
			m_PackChecker = a_checker;
		}

		public void send(byte[] a_packet)
		{
			byte[] packet;
			if (m_PackChecker != null)
			{
				packet = m_PackChecker.prepare(a_packet);
			}
			else
			{
				packet = a_packet;
			}

			// send packet
			if (m_UDP != null)
			{
				try
				{
					m_UDP.Send(packet, packet.Length);
				}
				catch (Exception ex)
				{
					throw new CommException(ex.Message);
				}
			}
			else
			{
				throw new CommClosedException();
			}
		}

		//special 
		public void send_bcast(byte[] a_packet, ushort a_port)
		{
			byte[] packet;
			if (m_PackChecker != null)
			{
				packet = m_PackChecker.prepare(a_packet);
			}
			else
			{
				packet = a_packet;
			}

			// Resolving this machine's own host name yields its addresses. Each IPv4 address gets
			// its own socket, bound with an ephemeral port, so the broadcast goes out once per
			// local address.
			string host = Dns.GetHostName();
			IPHostEntry hostEntry = Dns.GetHostEntry(host);
			IPAddress[] addresses = hostEntry.AddressList;

			for (int i = 0; i < addresses.Length; i++)
			{
				IPAddress ipa = addresses[i];
				if (ipa.AddressFamily == AddressFamily.InterNetwork)
				{
					using (System.Net.Sockets.Socket socket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Dgram, System.Net.Sockets.ProtocolType.Udp))
					{
						socket.Bind(new IPEndPoint(ipa, 0));

						socket.EnableBroadcast = true;
						socket.SendTo(packet, new IPEndPoint(IPAddress.Broadcast, a_port));
					}
				}
			}
		}

		public byte[] read()
		{
			byte[] answer;
			if (m_UDP == null) throw new CommClosedException();

			try
			{
#pragma warning disable 219
				IPEndPoint remote_ep = null;
#pragma warning restore 219

				// Blocking mode makes Receive wait, up to the read timeout if one is set.
				m_UDP.Client.Blocking = true;
				answer = m_UDP.Receive(ref remote_ep);

				if (m_PackChecker != null)
				{
					answer = m_PackChecker.parse(answer);
				}

				if (answer == null)
				{
					throw new CommInvalidAnswerException();
				}
			}
			catch (System.Net.Sockets.SocketException e)
			{
				// Native error 10060 is reported as a timeout. Any other socket error becomes a
				// generic CommException.
				if(e.NativeErrorCode == 10060)
				{
					throw new CommTimeoutException();
				}
				else
				{
					throw new CommException("Problem s UDP komunikaci, kd chyby:" + e.NativeErrorCode + ",chyba je: " + e.Message);
				}
				
			}

			if (answer != null)
				return answer;
			else
				throw new CommInvalidAnswerException();
		}

		public void flush()
		{
			if (m_UDP == null) throw new CommClosedException();
			// Each Receive removes one queued datagram until nothing is pending, so stale replies
			// are discarded.
			while (m_UDP.Available > 0)
			{
				//there were still some pending data
				try
				{
					IPEndPoint remote_ep = new IPEndPoint(IPAddress.Any, 0);
					m_UDP.Receive(ref remote_ep);
				}
				catch (Exception ex)
				{
					throw new CommException(ex.Message);
				}
			}
		}

		public byte[] send_and_read(byte[] a_packet)
		{
			send(a_packet);
			// The first datagram received after sending is returned as the reply.
			return read();
		}

		//internal variables
		private UdpClient m_UDP = null;
		private IPacketChecker	m_PackChecker = null;
		private bool m_Connected = false;
	}

}
