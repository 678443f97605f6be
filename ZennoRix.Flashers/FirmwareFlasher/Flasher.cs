/*
 * Flashes a firmware image to a device over an FTDI serial link through a text command dialogue.
 * Program runs Process on a worker thread through delegate BeginInvoke. Process opens the device
 * by serial number, EnterBootloader reads replies to set bootMode and then synchronises, and
 * WriteImage sends the image in blocks through WriteBlock and SendLines. The shared fields
 * bootMode and success carry the outcome back to Process, which reports it through onCompleted,
 * and OnProcessed closes the device after Process returns. Commands and expected replies are
 * strings fetched by numeric id from ResourceLookup.
 */
using System;
using System.Threading;
using ZennoRix.Devices;
using ZennoRix.Flashers;
using FtdiDriver;
using StubCommands;

namespace FirmwareFlasher
{
    partial class Flasher : IFlasher
    {
        public delegate void MessageDelegate(string message);
        delegate bool ProcessDelegate(byte[] img);

        FtdiDevice comm;
        NullFlasherCommands commands;
        DevDescr dev;

        /// <summary>
        /// Starts true and is overwritten by WriteImage with whether every block was written;
        /// Process reports bootMode &amp;&amp; success.
        /// </summary>
        bool success;
        bool bootMode;
        /// <summary>
        /// Added to each block's offset in WriteImage to form the target address sent by
        /// WriteBlock.
        /// </summary>
        int startAddress;

        FlasherCompleted onCompleted;
        FlasherProgress onProgress;
        MessageDelegate onMessage;

        public Flasher(DevDescr dev, FtdiDevice comm, NullFlasherCommands commands)
        {
            success = true;
            this.dev = dev;
            this.comm = comm;
            this.commands = commands;
        }


        public void Program(byte[] img)
        {
            ProcessDelegate process = new ProcessDelegate(Process);
            AsyncCallback callback = new AsyncCallback(OnProcessed);
            // Returns at once and discards the IAsyncResult, so the outcome reaches the caller
            // only through onCompleted.
            process.BeginInvoke(img, callback, null);
        }

        void OnProcessed(IAsyncResult r)
        {
            comm.CloseDevice();
        }

        bool Process(byte[] img)
        {
            try
            {
                comm.SetSerialNumber(dev.SerialStr);

                // If opening fails, onCompleted reports failure with a resource message and no
                // bootloader step runs.
                if (!comm.OpenByDescription())
                {
                    if (onCompleted != null)
                    {
                        onCompleted(dev, false, GetResourceString(680));
                    }
                    return false;
                }

                // Must run before WriteImage, which returns without writing when bootMode is
                // false.
                EnterBootloader();
                WriteImage(img);

                if (onCompleted != null)
                {
                    onCompleted(dev, bootMode && success, null);
                }

                return bootMode && success;
            }
            catch (FlasherException ex)
            {
                if (onCompleted != null)
                {
                    onCompleted(dev, false, ex.Message);
                }
                return false;
            }
        }

        void EnterBootloader()
        {
            try
            {
                comm.PurgeBuffers();
                comm.WriteText(GetResourceString(812));
                string reply = ReadLine();
                // The second reply line is read and discarded, and a failure while reading it is
                // ignored.
                try
                {
                    ReadLine();
                }
                catch
                {
                }

                // When the first reply matches this prefix, another command is sent, 500 ms pass,
                // and the first command is repeated, so the check below sees the reply to the
                // repeat.
                if (reply.StartsWith(GetResourceString(820)))
                {
                    comm.PurgeBuffers();
                    comm.WriteText(GetResourceString(842));
                    Thread.Sleep(500);
                    comm.WriteText(GetResourceString(812));
                    reply = ReadLine();
                    try
                    {
                        ReadLine();
                    }
                    catch
                    {
                    }
                }

                if (reply.StartsWith(GetResourceString(868)))
                {
                    bootMode = true;
                }
                else
                {
                    ReportNotInBootloader();
                    bootMode = false;
                }

                // Even after a matching reply, a failed synchronisation clears bootMode, so
                // WriteImage skips writing.
                if (!Synchronize())
                {
                    bootMode = false;
                }
            }
            catch (Exception e)
            {
                // Any failure while entering the bootloader closes the device, clears bootMode and
                // is reported through onMessage instead of being rethrown.
                comm.CloseDevice();
                bootMode = false;
                if (onMessage != null)
                {
                    onMessage(e.Message);
                }
            }
        }

        bool Synchronize()
        {
            comm.WriteText(GetResourceString(892));
            string reply = ReadLine();
            // Succeeds only on an exact match, after CleanLine has removed two resource substrings
            // from the reply.
            if (reply != GetResourceString(900))
            {
                ReportUnexpectedReply(reply);
                return false;
            }
            return true;
        }

        void WriteImage(byte[] img)
        {
            comm.SetSerialNumber(dev.SerialStr);
            bool wasOpen = comm.IsOpen();
            if (!wasOpen)
            {
                comm.OpenByDescription();
            }

            if (!bootMode)
            {
                if (wasOpen)
                {
                    comm.CloseDevice();
                }
                return;
            }

            byte[] data = img.Clone() as byte[];
            int n = data.Length;
            int written = 0;
            bool failed = false;

            try
            {
                try
                {
                    // The loop runs only while more than 7 bytes remain, so a tail of 1 to 7 bytes
                    // is not sent.
                    while (!failed && (n > 7))
                    {
                        if (onProgress != null)
                        {
                            onProgress(data.Length, n);
                        }

                        // Blocks are 1024 bytes, and the last one is rounded down to a multiple of
                        // 8. Example: 2500 bytes give 1024, 1024, then 452 & ~7 = 448, leaving 4
                        // bytes, so the loop ends with written = 2496.
                        int cnt = (n > 1024) ? 1024 : (n & ~7);

                        failed = !WriteBlock((uint)(startAddress + written), data, written, cnt);

                        // These advance even after a failed block; the loop then stops on its next
                        // check.
                        n -= cnt;
                        written += cnt;
                    }

                    if (onProgress != null)
                    {
                        onProgress(data.Length, 0);
                    }

                    // Sent after the loop even if a block failed.
                    comm.WriteText(GetResourceString(906));
                }
                catch (Exception e)
                {
                    failed = true;
                    if (onMessage != null)
                    {
                        onMessage(GetResourceString(914) + e.Message);
                    }
                }
            }
            finally
            {
                if (wasOpen)
                {
                    comm.CloseDevice();
                }

                if (onProgress != null)
                {
                    onProgress(data.Length, data.Length);
                }

                // Combines failures from the block loop and from exceptions.
                success = !failed;
            }
        }

        bool WriteBlock(uint address, byte[] data, int offset, int count)
        {
            // Announces the block's address and byte count, then expects the same acknowledgement
            // that Synchronize checks before any data goes out.
            comm.WriteText(string.Concat(new string[]
            {
                GetResourceString(970), address.ToString(), GetResourceString(978), count.ToString(), GetResourceString(984)
            }));

            string reply = ReadLine();
            if (reply != GetResourceString(900))
            {
                ReportUnexpectedReply(reply);
                return false;
            }

            // The data lines are resent while the reply matches this resource string, up to 3
            // sends in total; the block counts as written only when the final reply matches the
            // string checked below.
            int retries = 3;
            do
            {
                SendLines(data, offset, count);
                reply = ReadLine();
            }
            while (reply == GetResourceString(990) && --retries != 0);

            return reply == GetResourceString(1006);
        }

        void ReportReadTimeout()
        {
            if (onMessage != null)
            {
                onMessage(GetResourceString(1014));
            }
        }

        void ReportNotInBootloader()
        {
            if (onMessage != null)
            {
                onMessage(GetResourceString(1124));
            }
        }

        void ReportUnexpectedReply(string reply)
        {
            if (onMessage != null)
            {
                onMessage(GetResourceString(1182) + reply + GetResourceString(1212));
            }
        }

        void SendLines(byte[] data, int offset, int length)
        {
            uint line = 0;
            uint remaining = (uint)length;
            uint checksum = 0;

            while (remaining != 0)
            {
                uint lineLength = (remaining > 45u) ? 45u : remaining;

                for (int i = 0; i < lineLength; i++)
                {
                    // offset + 45 * line + i indexes the current line within the block.
                    checksum += data[offset + 45u * line + i];
                }

                WriteDataLine(data, (uint)(offset + 45u * line), lineLength);
                remaining -= lineLength;

                if (((line + 1u) % 20u) == 0u || remaining == 0u)
                {
                    SendChecksum(checksum);
                    checksum = 0;
                }

                line++;
            }
        }

        void SendChecksum(uint checksum)
        {
            comm.WriteText(checksum.ToString() + GetResourceString(984));
        }

        byte EncodeChar(uint v)
        {
            // Keeps the low 6 bits and shifts them into the printable range 0x21 to 0x5F, except
            // that zero becomes 0x60. Example: 0x41 keeps 1 and gives 0x21.
            byte val = (byte)(v & 0x3Fu);

            if (val == 0) return 0x60;

            return (byte)(val + 0x20);
        }

        string CleanLine(string line)
        {
            line = line.Replace(GetResourceString(984), "");
            return line.Replace(GetResourceString(1218), "");
        }

        string ReadLine()
        {
            string line;
            if (!comm.TryReadLine(out line))
            {
                // On a timeout the message is reported, but the line from TryReadLine is still
                // passed to CleanLine.
                ReportReadTimeout();
            }
            return CleanLine(line);
        }

        string BytesToString(byte[] data)
        {
            string text = "";
            for (int i = 0; i < data.Length; i++)
            {
                // Each byte becomes the char with the same numeric code; no text encoding is
                // applied.
                text = text + (char)data[i];
            }
            return text;
        }

        static string GetResourceString(int id)
        {
            return ResourceLookup.ResourceLookup.GetString(id);
        }
    }
}
