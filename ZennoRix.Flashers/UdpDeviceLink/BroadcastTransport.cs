/*
 * Broadcasts packets to port 5002 from a UDP socket bound to the described interface, and filters
 * replies through a packet checker. ReadPacket retries receives in waits of at most 150 ms until
 * the overall timeout passes. It swallows the timeouts that read_ex raises for socket errors or
 * rejected packets. Only at the deadline does it throw NoAnswerException, and any other
 * CommException becomes FlasherException.
 */
using System;
using ZennoRix.Communication;
using ZennoRix.Devices;
using ZennoRix.Flashers;
using PacketParsing;
using System.Net.Sockets;
using System.Net;

namespace UdpDeviceLink
{
    class BroadcastTransport : TransportBase
    {
        UdpClient udp;
        IPacketChecker checker;

        public BroadcastTransport(DevDescr desc)
        {
            IPDevDescr ipdesc = desc as IPDevDescr;
            // Port 0 lets the system pick the local port.
            this.udp = new UdpClient(new IPEndPoint(ipdesc.Interface, 0));
            this.checker = new PacketChecker(desc);
        }


        /// <summary>
        /// The socket already exists from the constructor, so opening always succeeds.
        /// </summary>
        public override bool TryOpen()                        { return true; }
        public override void Close()                        { udp.Close(); }
        public override void Write(byte[] b)                {
            IPEndPoint ep = new IPEndPoint(IPAddress.Broadcast, 5002);
            udp.Send(b, b.Length, ep);
        }
        
        public override byte[] ReadPacket(int timeout)
        {
            // With timeout 1000, each receive waits 150 ms and repeats until the deadline.
            int slice = timeout;
            if (slice >= 150) slice = 150;

            DateTime end = DateTime.Now.AddMilliseconds(timeout);
            while (DateTime.Now.Ticks < end.Ticks)
            {
                byte[] ret = null;
                try
                {
                    ret = read_ex(slice);
                    if (ret != null) return ret;
                }
                catch(CommTimeoutException) {}
                catch (CommException e)
                {
                    throw new FlasherException(e.ToString());
                }
            }

            throw new NoAnswerException();
         }

        private byte[] read_ex(int timeout)
        {
            try
            {
                this.udp.Client.ReceiveTimeout = timeout;
                IPEndPoint ep = new IPEndPoint(IPAddress.Any, 5002);
                // Any sender is accepted, and the checker decides which datagrams count.
                byte[] datarec = checker.parse(this.udp.Receive(ref ep));
                if (datarec != null)  return datarec;
                else                  throw new CommTimeoutException();
            }
            catch (SocketException)
            {
                throw new CommTimeoutException();
            }
        }
    }
}
