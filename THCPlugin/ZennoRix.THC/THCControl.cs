using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using ZennoRix.Communication;
using ZennoRix.Devices;
using ZennoRix.Tools;

namespace ZennoRix.THC
{
  /// <summary>
  /// Data a connected THC sends
  /// </summary>
  public class THCData
  {
    public readonly byte[] Data;

    public THCData(byte[] data)
    {
      this.Data = data;
    }
  }

  /// <summary>
  /// Talks to a THC over UDP, port 5001 (beside the discovery). Packets start with a 4-byte tag:
  ///   "THC?"                                  asks a connected THC for its data, answered "THC=" + data
  ///   "THCi" serial ip mask gateway           static address (each a 4-byte word, the address bytes in order)
  ///   "THCd" serial                           address by DHCP
  ///   "THCr"                                  (broadcast) every THC back to its default address
  ///   "THCb" serial                           enter the boot-loader
  ///   "THCf" serial code                      feature code, answered "THCf" serial + 1 (accepted) or 0
  /// </summary>
  public class THCControl
  {
    public const ushort Port = 5001;

    public delegate void ReceiveDataDelegate(THCData data);

    public event ReceiveDataDelegate OnReceive;

    private CommUDP comm;
    private Thread poller;

    /// <param name="logFile">the host's log file (null: none); this plug-in keeps no log</param>
    /// <param name="logPrefix">the host's log prefix</param>
    public THCControl(string logFile, string logPrefix)
    {
    }

    /// <summary>
    /// Layout is 4 ASCII tag bytes, then 4 bytes per word: "THCi" with four words is 20 bytes. The
    /// tag needs at least 4 characters.
    /// </summary>
    internal static byte[] Packet(string tag, params uint[] words)
    {
      byte[] packet = new byte[4 + 4 * words.Length];
      Encoding.ASCII.GetBytes(tag, 0, 4, packet, 0);
      for (int i = 0; i < words.Length; i++)
        Convertor.UInt32ToArray(words[i], packet, 4 + 4 * i);
      return packet;
    }

    /// <summary>
    /// Connects to a THC: its data come by OnReceive until Disconnect
    /// </summary>
    public void Connect(IPAddress address)
    {
      // Replacing comm makes any earlier poller end its loop.
      this.Disconnect();
      CommUDP udp = new CommUDP();
      if (!udp.open(address.ToString(), Port))
        return;
      // A 200 ms timeout plus a 200 ms pause gives one poll every 0.2–0.4 s.
      udp.set_read_timeout(200);
      this.comm = udp;
      this.poller = new Thread(() =>
      {
        // The loop runs only while comm is this socket. Connect or Disconnect replacing it ends
        // the loop.
        while (this.comm == udp)
        {
          try
          {
            byte[] answer = udp.send_and_read(Packet("THC?"));
            // OnReceive is raised on the poller thread, not the UI thread.
            if (answer.Length >= 4 && Encoding.ASCII.GetString(answer, 0, 4) == "THC=" && this.OnReceive != null)
              this.OnReceive(new THCData(answer.Skip(4).ToArray()));
          }
          catch (Exception)
          {
            // no answer this time
          }
          Thread.Sleep(200);
        }
      });
      // A background thread does not keep the process alive.
      this.poller.IsBackground = true;
      this.poller.Start();
    }

    public void Disconnect()
    {
      CommUDP udp = this.comm;
      // comm is cleared before the socket is closed so the poller stops. A read in progress fails
      // and is caught.
      this.comm = null;
      if (udp != null)
        udp.close();
    }

    public void SendChangeIPPacket(uint serial, uint ip, uint mask, uint gateway)
    {
      // Sent as a broadcast; the serial picks the device.
      new CommUDP().send_bcast(Packet("THCi", serial, ip, mask, gateway), Port);
    }

    public void SendChangeIPPacket(uint serial)
    {
      new CommUDP().send_bcast(Packet("THCd", serial), Port);
    }

    public static IPDevDescr[] DiscoverDevices()
    {
      // An empty search gives an empty array. A descriptor that is not an IPDevDescr makes Cast
      // throw.
      return DiscoveryUDP.Search(DevFamily.THC).Cast<IPDevDescr>().ToArray();
    }

    public static void SendIPDefaultBCast()
    {
      new CommUDP().send_bcast(Packet("THCr"), Port);
    }

    public static void SendBootloaderPacket(IPDevDescr dev)
    {
      new CommUDP().send_bcast(Packet("THCb", dev.Serial), Port);
    }
  }
}
