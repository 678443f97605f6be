/*
 * Identifies the device on a named serial port and returns a descriptor for it when it suits the
 * requested family. Search first tries a binary request at 57600 baud; any reply marks the device
 * as flashable and supplies its type, hardware multiplier and version. If that gives nothing,
 * Search falls back to text commands at 19200 baud, which return the multiplier as hex and the
 * version as a line of text. Each request opens the port, writes, waits a fixed delay, reads until
 * the line goes quiet, and closes the port before returning.
 */
using System;
using System.Linq;
using System.Threading;
using System.IO.Ports;
using ZennoRix.Tools;

namespace ZennoRix.Devices
{
    public partial class DiscoveryUART
    {
        #region request parameters
        /// <summary>
        /// Baud rate for the binary device-type frames sent by DevTypeRequest.
        /// </summary>
        private static int boundrate_v1 { get { return 57600; } }
        /// <summary>
        /// Baud rate for the text commands sent through SynchRequest.
        /// </summary>
        private static int boundrate_v2 { get { return 19200; } }
        /// <summary>
        /// Milliseconds to wait for the first byte or char of a reply; later bytes get only a 20 ms
        /// gap.
        /// </summary>
        private static int read_timeout { get { return 1000; } }
        #endregion

        #region search device of necessary family uses Start command
        /// <summary>
        /// Returns null when the device type is Unknown, or when a known type belongs to another
        /// family. An UnsupportedDevice descriptor is returned whatever family was asked for.
        /// </summary>
        public static UARTDevDescr Search(DevFamily family, string a_port_name)
        {
            UARTDevDescr uart_descr = null;
            byte[] prog_data;
            string prog_ver_data;
            bool is_flash;
            FlashVer v;
            uint hw_mult;
            uint ver;
            byte dev_type;
            bool enabled;
            RequestError err;
            bool need_check_dev_type;
            byte[] hw_mult_data;

            v = new FlashVer(0u);
            hw_mult = 0;
            dev_type = 0;
            is_flash = false;
            err = RequestError.Ok;

            // A non-empty reply with no error means the device answered the binary frames, so the
            // text fallback is skipped.
            prog_data = DevTypeRequest(dev_types, a_port_name, out err);
            if ((prog_data.Length > 0) && (err == RequestError.Ok))
            {
                is_flash = true;
                // The type sits in byte 3, and the multiplier is bytes 0..3 read in the machine's
                // byte order, so the type byte is also part of the multiplier.
                if (prog_data.Length > 3)
                {
                    dev_type = prog_data[3];
                    hw_mult = BitConverter.ToUInt32(prog_data, 0);
                }
                // Pause before reopening the port for a second request that names only the
                // detected type.
                Thread.Sleep(100);
                prog_data = DevTypeRequest(new byte[1] { dev_type }, a_port_name, out err);
                if ((err == RequestError.Ok) && (prog_data.Length > 11))
                {
                    // The version is taken only when the reply holds at least 12 bytes, from bytes
                    // 8..11; otherwise v stays FlashVer(0).
                    ver = BitConverter.ToUInt32(prog_data, 8);
                    v = new FlashVer(ver);
                }
            }
            else
            {
                // The out flag is true only when four bytes were parsed from the hex reply;
                // otherwise dev_type and hw_mult stay 0.
                hw_mult_data = DevHwMultRequest(a_port_name, out need_check_dev_type);
                if (need_check_dev_type)
                {
                    // The hex is big-endian, so the first byte is the type, and reversing before
                    // BitConverter gives the full value on a little-endian machine, e.g.
                    // "05000102" gives bytes 05 00 01 02, dev_type 5 and hw_mult 0x05000102.
                    dev_type = hw_mult_data[0];
                    Array.Reverse(hw_mult_data);
                    hw_mult = BitConverter.ToUInt32(hw_mult_data, 0);
                    // The version request is only made when the multiplier was found; without it v
                    // stays FlashVer(0).
                    prog_ver_data = DevProgVerRequest(a_port_name, out enabled);
                    if (enabled)
                        v = new FlashVer(prog_ver_data);
                }
            }

            uart_descr = new UARTDevDescr((DevTypes)dev_type, DevMediaType.UART, v, hw_mult, is_flash, a_port_name);
            if (uart_descr.Type == DevTypes.Unknown)
            {
                return null;
            }
            if (uart_descr.Family == family)
            {
                return uart_descr;
            }
            else if (family == DevFamily.Any)
            {
                return uart_descr;
            }
            else if (uart_descr.Type != DevTypes.UnsupportedDevice)
            {
                return null;
            }
            else
            {
                return uart_descr;
            }
        }
        #endregion

        #region Dev type request
        /// <summary>
        /// Sends one 8-byte frame per listed type on a single open port, then reads whatever
        /// replies have built up. Returns an empty array if the port is busy or any write fails.
        /// </summary>
        private static byte[] DevTypeRequest(byte[] a_dev_types, string a_port_name, out RequestError err)
        {
            SerialPort port;
            int i;
            byte[] answer;
            byte[] request;

            answer = new byte[0];
            // On Busy the port object was never opened, so returning without ClosePort is
            // harmless.
            port = OpenPort(a_port_name, boundrate_v1, out err);
            if (err == RequestError.Busy)
                return answer;
            for (i = 0; i < a_dev_types.Length; i++)
            {
                // Gap before each frame; type 12 gets a longer one.
                if (a_dev_types[i] != 12)
                    Thread.Sleep(30);
                else
                    Thread.Sleep(150);
                // Frame layout: byte 0 is 1, byte 3 is the type, byte 4 is 8, and all other bytes
                // stay zero.
                request = new byte[8];
                request[0] = 1;
                request[3] = a_dev_types[i];
                request[4] = 8;
                WriteToPort(port, request, out err);
                if (err != RequestError.Ok)
                {
                    ClosePort(port);
                    return answer;
                }
            }
            // A single read after all writes, so replies to several frames arrive together in one
            // buffer.
            Thread.Sleep(150);
            answer = ReadBytesFromPort(port, read_timeout, out err);
            ClosePort(port);
            return answer;
        }
        #endregion

        #region Hardware multiplier request
        /// <summary>
        /// Returns the four bytes encoded as hex after an "X" in the reply, with enabled set true
        /// only then. Any failure returns an empty array and false.
        /// </summary>
        private static byte[] DevHwMultRequest(string a_port_name, out bool enabled)
        {
            byte[] result_data;
            RequestError err;
            string reply;
            byte[] data;
            int i;

            enabled = false;
            result_data = new byte[0];
            err = RequestError.Ok;
            // The reply to this first command is discarded; only the later "*" reply is parsed.
            SynchRequest(a_port_name, boundrate_v2, read_timeout, ":?713700000035\n", out err);
            reply = SynchRequest(a_port_name, boundrate_v2, read_timeout, "*", out err);
            if ((err != RequestError.Ok) || (reply == ""))
                return result_data;
            i = reply.IndexOf("X");
            // Needs the "X", one more char, and then eight hex digits, hence the i + 10 length
            // check.
            if ((i == -1) || (reply.Length < (i + 10)))
                return result_data;
            // Eight hex chars always decode to four bytes.
            data = StringToByteArray(reply.Substring(i + 2, 8));
            if (data.Length != 4)
                return result_data;
            result_data = data;
            enabled = true;
            return result_data;
        }
        #endregion

        #region Pcv request
        /// <summary>
        /// Returns the text between the colon that follows the marker and the next line break, with
        /// enabled set true only when both were found.
        /// </summary>
        private static string DevProgVerRequest(string a_port_name, out bool enabled)
        {
            string result_data = "";
            RequestError err;
            string reply;
            int start, end, i;

            enabled = false;
            err = RequestError.Ok;
            reply = SynchRequest(a_port_name, boundrate_v2, read_timeout, "S\n", out err);
            if ((reply.Length <= 0) || (err != RequestError.Ok))
                return result_data;
            i = reply.IndexOf("32.01.23.");
            if (i == -1)
                return result_data;
            // The search starts at the marker's last char, i + 8.
            start = reply.IndexOf(":", i + 8);
            // GetEndLinePosition returns an offset from start + 1, so adding start + 1 back gives
            // an absolute index; with no line break it yields -1. E.g. "32.01.23.:1.2\r\n": start
            // 9, offset 3, end 13, result "1.2".
            end = GetEndLinePosition(reply, start + 1) + start + 1;
            if ((start == -1) || (end == -1))
                return result_data;
            result_data = reply.Substring(start + 1, end - (start + 1));
            enabled = true;
            return result_data;
        }
        #endregion

        #region Serial port function

        /// <summary>
        /// Open port by name
        /// </summary>
        /// <param name="port_name">Port name</param>
        /// <param name="boundrate">Boundrate</param>
        /// <param name="err">If no error then it is equle to RequestError.Ok</param>
        protected static SerialPort OpenPort(string port_name, int boundrate, out RequestError err)
        {
            SerialPort port;
            err = RequestError.Ok;
            // 8 data bits, no parity, one stop bit, no handshake.
            port = new SerialPort(port_name, boundrate, Parity.None, 8, StopBits.One);
            port.Handshake = Handshake.None;
            port.ReadTimeout = 500;
            try
            {
                port.Open();
            }
            catch
            {
                // Any failure to open is reported as Busy, but the unopened port object is still
                // returned.
                err = RequestError.Busy;
            }
            return port;
        }

        /// <summary>
        /// Read byte array data from port
        /// </summary>
        /// <param name="port">SerialPort</param>
        /// <param name="read_timeout">Timeout</param>
        /// <param name="err">If no error then it is equle to RequestError.Ok</param>
        protected static byte[] ReadBytesFromPort(SerialPort port, int read_timeout, out RequestError err)
        {
            byte[] data;
            int offset;
            byte[] result_data;
            if (port == null)
            {
                err = RequestError.ReadWrite;
                return new byte[0];
            }
            err = RequestError.Ok;
            data = new byte[1024];
            offset = 0;
            try
            {
                // Waits up to read_timeout for the first byte; a timeout here returns an empty
                // array with err still Ok.
                port.ReadTimeout = read_timeout;
                data[offset] = (byte)port.ReadByte();
                offset++;
                // After the first byte, a single Read takes whatever is buffered, up to the
                // 1024-byte buffer.
                port.ReadTimeout = 20;
                offset += port.Read(data, offset, data.Length - offset);
            }
            catch (TimeoutException)
            {}
            catch
            {
                // Other exceptions set ReadWrite, but the bytes read so far are still returned.
                err = RequestError.ReadWrite;
            }
            result_data = new byte[offset];
            Array.Copy(data, result_data, offset);
            return result_data;
        }

        /// <summary>
        /// Read string data from port
        /// </summary>
        /// <param name="port">SerialPort</param>
        /// <param name="read_timeout">Timeout</param>
        /// <param name="err">If no error then it is equle to RequestError.Ok</param>
        protected static char[] ReadCharsFromPort(SerialPort port, int read_timeout, out RequestError err)
        {
            char[] data;
            int offset;
            char[] result_data;
            if (port == null)
            {
                err = RequestError.ReadWrite;
                return new char[0];
            }
            err = RequestError.Ok;
            data = new char[1024];
            offset = 0;
            try
            {
                // Reads char by char until 20 ms pass with nothing new or 1024 chars are
                // collected; a timeout ends the reply without an error.
                port.ReadTimeout = read_timeout;
                data[offset] = (char)port.ReadChar();
                offset++;
                port.ReadTimeout = 20;
                while (offset < data.Length)
                    data[offset++] = (char)port.ReadChar();
            }
            catch (TimeoutException)
            { } 
            catch
            {
                // Chars collected before the failure are still returned alongside ReadWrite.
                err = RequestError.ReadWrite;
            }
            result_data = new char[offset];
            Array.Copy(data, result_data, offset);
            return result_data;
        }

        /// <summary>
        /// Write byte array data to port
        /// </summary>
        /// <param name="port">SerialPort</param>
        /// <param name="data">Writed data</param>
        /// <param name="err">If no error then it is equle to RequestError.Ok</param>
        protected static void WriteToPort(SerialPort port, byte[] data, out RequestError err)
        {
            if (port == null)
            {
                err = RequestError.ReadWrite;
                return;
            }
            err = RequestError.Ok;
            try
            {
                // Any exception from the write is mapped to ReadWrite instead of being thrown.
                port.Write(data, 0, data.Length);
            }
            catch
            {
                err = RequestError.ReadWrite;
            }
        }

        /// <summary>
        /// Write string data to port
        /// </summary>
        /// <param name="port">SerialPort</param>
        /// <param name="data">Writed data</param>
        /// <param name="err">If no error then it is equle to RequestError.Ok</param>
        protected static void WriteToPort(SerialPort port, string data, out RequestError err)
        {
            if (port == null)
            {
                err = RequestError.ReadWrite;
                return;
            }
            err = RequestError.Ok;
            try
            {
                port.Write(data);
            }
            catch
            {
                err = RequestError.ReadWrite;
            }
        }

        /// <summary>
        /// Close port
        /// </summary>
        /// <param name="port">SerialPort</param>
        protected static void ClosePort(SerialPort port)
        {
            try
            {
                // Null-safe and swallows close errors, so callers may pass ports that failed to
                // open.
                if (port != null && port.IsOpen)
                    port.Close();
            }
            catch { }
        }

        /// <summary>
        /// Start request of device data
        /// </summary>
        /// <param name="port_name">Port name</param>
        /// <param name="boundrate">Port boundrate</param>
        /// <param name="read_timeout">Port read timeout in ms</param>
        /// <param name="command">Command with carriage return at end</param>
        /// <param name="err">If no error then it is equle to RequestError.Ok</param>
        protected static string SynchRequest(string port_name, int boundrate, int read_timeout, string command, out RequestError err)
        {
            // Returns an empty string whenever the open or the write fails; err tells which.
            SerialPort port;
            char[] data;
            string data_str;
            int i;

            err = RequestError.Ok;
            data = new char[0];
            port = OpenPort(port_name, boundrate, out err);
            if (err == RequestError.Ok)
            {
                WriteToPort(port, command, out err);
                // Gives the device 200 ms to answer before reading starts.
                Thread.Sleep(200);
                if (err == RequestError.Ok)
                {
                    data = ReadCharsFromPort(port, read_timeout, out err);
                }
            }
            // Always closes, even when the open failed.
            ClosePort(port);
            data_str = "";
            for (i = 0; i < data.Length; i++)
                data_str += data[i];
            return data_str;
        }
        #endregion

        #region Other converters

        /// <summary>
        /// Convert HEX string to byte array
        /// </summary>
        protected static byte[] StringToByteArray(string hex)
        {
            int hex_data_length;
            byte[] data_bytes;
            int i;

            hex_data_length = hex.Length;
            // Expects an even length; e.g. "0A1F" gives {0x0A, 0x1F}.
            data_bytes = new byte[hex_data_length / 2];
            for (i = 0; i < hex_data_length; i += 2)
            {
                data_bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            }
            return data_bytes;
        }

        #endregion

        #region Extended functuions

        /// <summary>
        /// Searches the end of line in device response data
        /// </summary>
        static int GetEndLinePosition(string data, int search_offset)
        {
            int p1, p2;
            p1 = data.IndexOf('\n', search_offset);
            p2 = data.IndexOf('\r', search_offset);
            // With neither terminator found, this returns -1 - search_offset, which callers add
            // back to get -1.
            if (p1 == -1)
                return (p2 - search_offset);
            if (p2 == -1)
                return (p1 - search_offset);
            if (p1 < p2)
                return (p1 - search_offset);
            return (p2 - search_offset);
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public DiscoveryUART()
        {
        }

        #endregion
    }
}
