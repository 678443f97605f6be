/*
 * Broadcasts a fixed four-byte request over UDP from every local IPv4 address, then turns the
 * replies into device descriptions filtered by family. Search opens one socket per host address
 * and sends the request from each. It then sleeps once for 500 ms and drains each socket without
 * blocking. Every reply is parsed and tagged with the local address and subnet mask of the socket
 * that received it, the mask coming from GetInterfaceSubnetMask. Each socket is closed after it is
 * drained, and replies that arrive after the drain are not read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using ZennoRix.Tools;
using System.Net.NetworkInformation;

namespace ZennoRix.Devices
{
    /// <summary>
    /// FP4 UDP devices discovery
    /// </summary>
    public class DiscoveryUDP
    {
        /// <summary>
        /// Search for on-line FP4 devices
        /// </summary>
        /// <returns>List of all devices</returns>
        public static List<DevDescr> Search()
        {
            // DevFamily.Any lets every parsed reply through the family filter below.
            return Search(DevFamily.Any);
        }

        /// <summary>
        /// Searches for on-line FP4 devices of specified family
        /// </summary>
        /// <param name="a_family">device familying</param>
        /// <returns>List of online devices</returns>
        public static List<DevDescr> Search(DevFamily a_family)
        {
            // this is "5tW5"
            byte[] request = new byte[] { 0x35, 0x74, 0x57, 0x35 };

            // retrieve all interfaces
            IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());

            // create and bind sockets (one per ip)
            Socket[] socks = new Socket[host.AddressList.Length];
            // idx keeps socks aligned with host.AddressList, one slot per address, and non-IPv4
            // addresses get a null slot that the receive loop skips.
            int idx = 0;
            foreach (IPAddress a in host.AddressList)
            {
                if (a.AddressFamily == AddressFamily.InterNetwork)
                {
                    socks[idx] = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                    // Port 0 lets the OS pick a free port, and binding to a specific local address
                    // ties both the broadcast and its replies to that address's socket.
                    socks[idx].Bind(new IPEndPoint(a, 0));
                    socks[idx].EnableBroadcast = true;
                    // Non-blocking, so ReceiveFrom throws a SocketException once no datagram is
                    // queued instead of waiting.
                    socks[idx].Blocking = false;
                    socks[idx].SendTo(request, new IPEndPoint(IPAddress.Broadcast, 5001));
                }
                else
                {
                    socks[idx] = null;
                }
                idx++; // next interface
            }

            // wait for responses 
            System.Threading.Thread.Sleep(500);

            List<DevDescr> descrs = new List<DevDescr>();

            // read responses and prepare devices descriptions                
            EndPoint remotePoint;
            // One buffer is reused for every datagram, and only the first incBytes bytes of the
            // current one are read.
            byte[] buf = new byte[3000];
            int incBytes;
            IPDevDescr descr;
            foreach (Socket s in socks)
            {
                if (s != null)
                {
                    try
                    {
                        remotePoint = new IPEndPoint(IPAddress.Any, 5001);
                        // The loop ends on a zero-length datagram or on the exception from an
                        // empty queue, which is caught below and ends reading for this socket
                        // only.
                        while ((incBytes = s.ReceiveFrom(buf, ref remotePoint)) != 0)
                        {
                            // parse IP responses here
                            // 16...64 response contains family, family name, IP, DHCP flag
                            bool success = false;
                            if (incBytes > 16)
                            {
                                // Stops at the first byte below 0x1B or at or above 0x80, which
                                // marks a binary header; replies of 16 bytes or fewer never count
                                // as having one.
                                for (int i = 0; !success && i < 16; i++)
                                {
                                    success = (buf[i] < 0x1B) || (buf[i] >= 0x80);
                                }
                            }

                            // Example: a 40-byte reply with buf[0] = 0x02 gives offset 16, a
                            // 24-character name from bytes 16 to 39, dhcp from bytes 4 to 7 and
                            // subnet from bytes 8 to 11. If all 16 leading bytes lie in 0x1B to
                            // 0x7F, the whole reply is the name and both values are 0.
                            int offset = success ? 16 : 0;
                            string name = Encoding.ASCII.GetString(buf, offset, incBytes - offset);
                            uint dhcp = success ? Convertor.ToUInt32(buf, 4) : 0;
                            uint subnet = success ? Convertor.ToUInt32(buf, 8) : 0;

                            // The DHCP flag is true when the dhcp field is zero, so header-less
                            // replies report DHCP true. An ArgumentException from the mask lookup
                            // is not caught here and leaves Search, though finally still closes
                            // this socket.
                            descr = new IPDevDescr(
                                name,
                                ((IPEndPoint)(remotePoint)).Address,
                                Convertor.LongToIPAddr(subnet, true),
                                ((IPEndPoint)(s.LocalEndPoint)).Address,                                
                                GetInterfaceSubnetMask(((IPEndPoint)(s.LocalEndPoint)).Address),
                                dhcp == 0);


                            if (a_family == DevFamily.Any || a_family == descr.Family)
                            {
                                descrs.Add(descr);
                            }
                            else if (a_family == DevFamily.Unknown && descr.Family == DevFamily.Unknown)
                            {
                                descrs.Add(descr);
                            };
                        }
                    }
                    catch (SocketException)
                    {
                        // no problem
                    }
                    finally
                    {
                        // Runs whether draining ended normally or by exception.
                        s.Close();
                    }
                }
            }

            return descrs;
        }

        /// <summary>
        /// Finds the subnet mask which corresponds to the specific host address
        /// </summary>
        /// <param name="address">host address</param>
        /// <returns>subnet mask of the interface with this address</returns>
        private static IPAddress GetInterfaceSubnetMask(IPAddress address)
        {
            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface device in nics)
            {
                // Only IPv4 unicast entries are compared, and the first exact match with the
                // socket's local address supplies the mask.
                foreach (UnicastIPAddressInformation unicastAddr in device.GetIPProperties().UnicastAddresses)
                {
                    if (unicastAddr.Address.AddressFamily != AddressFamily.InterNetwork)
                    {
                        continue;
                    }
                    if (address.Equals(unicastAddr.Address))
                    {
                        return unicastAddr.IPv4Mask;
                    }
                }
            }
            // Reached when no interface lists the address.
            throw new ArgumentException(string.Format("IP not found {0}", address));
        }
    }
}
