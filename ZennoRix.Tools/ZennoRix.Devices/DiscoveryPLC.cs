/*
 * Identifies a PLC on a serial port by sending a version query and parsing the reply lines. Search
 * drives the flow: RequestVer stores the split reply in the static lines array, CheckLines marks
 * which tagged lines exist, and GetDevVer and GetFwVer extract the device word and firmware
 * version, updating the shared flags through a ref parameter. The top byte of the device word
 * selects the device type in the returned descriptor. Because lines is static and filled by
 * RequestVer, Search must reset it and call RequestVer before any parsing.
 */
using System;
using System.Linq;
using System.IO.Ports;
using ZennoRix.Tools;

namespace ZennoRix.Devices
{
    public partial class DiscoveryPLC : DiscoveryUART
    {
        /// <summary>
        /// Reply lines from the most recent RequestVer call, read by Search once RequestVer
        /// returns.
        /// </summary>
        private static string[] lines;

        public static UARTDevDescr Search(DevFamily family, string a_port_name)
        {
            FlashVer fwv;
            uint ver;
            DiscoveryFlags state;
            Byte[] ver_bytes;

            fwv = new FlashVer(0u);
            ver = 0;
            // Cleared first so that a failed request leaves no lines from an earlier call.
            lines = new string[0];

            // Any failure flag ends the search with null, meaning no device was found on this
            // port.
            state = RequestVer(a_port_name);
            if (state.HasFlag(DiscoveryFlags.Off))
                return null;

            if (state.HasFlag(DiscoveryFlags.PortBusy))
                return null;

            if (state.HasFlag(DiscoveryFlags.NoResponse))
                return null;

            if (state.HasFlag(DiscoveryFlags.NotSupported))
                return null;

            // CheckLines replaces state, so the flags from here on come only from parsing.
            state = CheckLines(lines);
            if (state.HasFlag(DiscoveryFlags.DevVerFound))
                ver = GetDevVer(lines, ref state);

            if (state.HasFlag(DiscoveryFlags.FwVerFound))
                fwv = GetFwVer(lines, ref state);

            // GetBytes of a uint gives four bytes, and on a little-endian machine the last is the
            // most significant, so 0x12345678 gives 0x12 as the type.
            ver_bytes = BitConverter.GetBytes(ver);
            DevTypes type = (DevTypes)(ver_bytes.Length == 4 ? ver_bytes[ver_bytes.Length - 1] : 0);
            return new UARTDevDescr(type, DevMediaType.UART, fwv, ver, false, a_port_name);
        }
//=======================================================================================
        private static DiscoveryFlags CheckLines(string[] a_lines)
        {
            DiscoveryFlags state = 0;

            try
            {
                // Blank lines are dropped, so a reply made only of whitespace yields no flags.
                var key = a_lines.Where(x => !String.IsNullOrWhiteSpace(x)).ToArray();
                if (key == null || key.Length <= 0)
                    return state;

                if (key.Any(x => x.StartsWith("DS")))
                    state |= DiscoveryFlags.DevVerFound;

                if (key.Any(x => x.StartsWith("DI")))
                    state |= DiscoveryFlags.FwVerFound;
            }
            catch (Exception)
            {
                state |= DiscoveryFlags.ParseError;
            }
            return state;
        }
//-----------------------------------------
        private static DiscoveryFlags RequestVer(string a_port_name)
        {
            DiscoveryFlags state;
            RequestError err;
            string response;

            state = 0;
            err = RequestError.Ok;

            // Sends the query at 19200 baud with a 500 timeout, and any transport error or empty
            // reply is reported as NoResponse.
            response = SynchRequest(a_port_name, 19200, 500, "$Q\r" , out err);
            if (err != RequestError.Ok)
                return DiscoveryFlags.NoResponse;

            if (String.IsNullOrEmpty(response))
                return DiscoveryFlags.NoResponse;

            // Splits on the platform newline, so a reply that uses other line endings stays as one
            // line.
            lines = response.Split(new []{ Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            return state;
        }
//-----------------------------------------
        private static bool RequestPortInfo(string a_port_name, out DiscoveryFlags state)
        {
            SerialPort port = null;
            RequestError err = RequestError.Ok;
            bool res = false;
            
            state = 0;

            try
            {
                // A busy port returns false with PortBusy set, and the finally block still calls
                // ClosePort.
                port = DiscoveryUART.OpenPort(a_port_name, 19200, out err);
                if (err == RequestError.Busy)
                {
                    state = state | DiscoveryFlags.PortBusy;
                    return res;
                }

                DiscoveryUART.WriteToPort(port, "$I\r", out err);
                if (err != RequestError.Ok)
                    state = state | DiscoveryFlags.PortBusy;

                // The pause gives the device time to answer before the read.
                System.Threading.Thread.Sleep(150);

                var resp = DiscoveryUART.ReadCharsFromPort(port, 500, out err);
                if (err == RequestError.Ok)
                {
                    if (resp != null && resp.Length > 0)
                    {
                        String str = new String(resp);
                        // Only this exact reply counts as boot mode, and state then becomes Boot
                        // alone, dropping any earlier flags.
                        if (str.Equals("Receiving program data"))
                        {
                            res = true;
                            state = DiscoveryFlags.Boot;
                        }
                        else
                            state |= DiscoveryFlags.WrongDataReceived;
                    }
                    else
                        state |= DiscoveryFlags.Off;
                }
                else
                    state |= DiscoveryFlags.Off;
            }
            catch (Exception)
            {
                err = RequestError.ExceptionThrown;
            }
            finally
            {
                DiscoveryUART.ClosePort(port);
            }
            return res;
        }
//---------------------------------------
        private static uint GetDevVer(string[] a_lines, ref DiscoveryFlags state)
        {
            uint ver;
            byte[] v;

            ver = 0;
            v = new byte[0];

            if (a_lines != null && a_lines.Length > 0)
            {
                // Takes the first line containing DS and drops its first two characters and any
                // dollar signs. Search only gets here when CheckLines found a line starting with
                // DS.
                string val = a_lines.First(x => x.Contains("DS")).Substring("DS".Length).Replace("$", string.Empty);
                if (val != null && val.Length > 0)
                {
                    v = DiscoveryUART.StringToByteArray(val);
                    // Reversed so that, on a little-endian machine, the first parsed byte ends up
                    // most significant: parsed bytes 12 34 56 78 give 0x12345678. Any length other
                    // than four clears DevVerFound and returns 0.
                    Array.Reverse(v);
                    if (v.Length == 4)
                    {
                        state = state | DiscoveryFlags.DevVerFound;
                        return BitConverter.ToUInt32(v, 0);
                    }
                }
            }

            state = state & ~DiscoveryFlags.DevVerFound;
            return ver;
        }
//---------------------------------------
        private static FlashVer GetFwVer(string[] a_lines, ref DiscoveryFlags state)
        {
            String fwVer;

            fwVer = string.Empty;
            if (a_lines != null && a_lines.Length > 0)
            {
                fwVer = a_lines.First(x => x.Contains("DI")).Substring("DI".Length).Replace("$", string.Empty);
                if (fwVer != null && fwVer.Length > 0)
                {
                    // This assignment replaces state, so a DevVerFound flag set earlier is not
                    // kept.
                    state = DiscoveryFlags.VerRead | DiscoveryFlags.FwVerFound;
                    return new FlashVer(fwVer);
                }
            }

            state = state & ~DiscoveryFlags.FwVerFound;
            return new FlashVer(0u);
        }
    }
//========================================================================================
}
