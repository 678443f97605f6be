using System;
using System.Net;
using ZennoRix.Communication;
using ZennoRix.Tools;
using ZennoRix.Flashers;


namespace ZennoRix.Flashers
{
    /// <summary>
    /// Represent the answer to write operation, including the next offset
    /// to write to.
    /// </summary>
    public class ResultWrite
    {
        /// <summary>
        /// Next offset to write to
        /// </summary>
        public uint next_offset;
        /// <summary>
        /// Constructor
        /// </summary>
        public ResultWrite() {}
    }

    /// <summary>
    /// Represent the answer to version request.
    /// </summary>
    public class ResultVersion
    {
        /// <summary>
        /// Version of the flasher
        /// </summary>
        public FlashVer version;

        /// <summary>
        /// Constructor
        /// </summary>
        public ResultVersion() {}
    }
}

namespace XcpUdpLink
{
    /// <summary>
    /// Transport for version-2 devices over UDP port 5002.
    /// </summary>
    class FlasherXcpUdp : TransportBase
    {
        CommUDP udp;
        IPAddress ip;

        public FlasherXcpUdp(IPAddress ip)
        {
            this.udp = new CommUDP();
            this.ip = ip;
        }

        public override bool TryOpen()                      { return udp.open(ip.ToString(), 5002); }
        public override void Close()                      { udp.close(); }
        public override void Write(byte[] b)               { udp.send(b); }
        /// <summary>
        /// Both a null read and a timeout become NoAnswerException, which FlasherDriver uses for
        /// its retries and timeouts. Other link errors become a FlasherException carrying the full
        /// exception text.
        /// </summary>
        public override byte[] ReadPacket(int timeout)         {
            
            udp.set_read_timeout(timeout);
            try {
                byte[] tmp = udp.read();
                if  (tmp != null) return tmp;
                else              throw new NoAnswerException();
            }
            catch(CommTimeoutException)
            {
                throw new NoAnswerException();
            }
            catch(CommException e)
            {
                throw new FlasherException(e.ToString());
            }
        }
    }
}
