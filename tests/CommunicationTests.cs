/*
 * Checks CommUDP against a loopback UDP peer that runs on a pool thread. One test expects the peer
 * to echo a three-byte packet reversed; the other expects read to throw CommTimeoutException when
 * the peer never answers.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;
using ZennoRix.Communication;

namespace ZennoRix.Tests
{
	public class CommunicationTests
	{
		// a peer that answers each packet with its bytes reversed, or stays silent
		private static UdpClient StartPeer(bool a_answer)
		{
			// Port 0 lets the system pick a free port, which the tests read back from
			// LocalEndPoint to open CommUDP.
			UdpClient peer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
			Task.Run(() =>
			{
				// Disposing the peer at the end of the test's using block ends a Receive that is
				// still blocked with one of these exceptions, which are swallowed.
				try
				{
					IPEndPoint from = null;
					byte[] packet = peer.Receive(ref from);
					if (a_answer)
						peer.Send(Enumerable.Reverse(packet).ToArray(), packet.Length, from);
				}
				catch (ObjectDisposedException) { }
				catch (SocketException) { }
			});
			return peer;
		}

		[Fact]
		public void CommUDP_exchanges_a_packet_with_a_peer()
		{
			using (UdpClient peer = StartPeer(true))
			{
				CommUDP comm = new CommUDP();
				Assert.True(comm.open("127.0.0.1", (ushort)((IPEndPoint)peer.Client.LocalEndPoint).Port));
				comm.set_read_timeout(2000);
				Assert.Equal(new byte[] { 3, 2, 1 }, comm.send_and_read(new byte[] { 1, 2, 3 }));
				comm.close();
			}
		}

		[Fact]
		public void CommUDP_read_times_out_when_the_peer_is_silent()
		{
			using (UdpClient peer = StartPeer(false))
			{
				CommUDP comm = new CommUDP();
				comm.open("127.0.0.1", (ushort)((IPEndPoint)peer.Client.LocalEndPoint).Port);
				comm.set_read_timeout(300);
				comm.send(new byte[] { 1 });
				Assert.Throws<CommTimeoutException>(() => comm.read());
				comm.close();
			}
		}
	}
}
