using ZennoRix.Flashers;

namespace FirmwareFlasher
{
    partial class Flasher
    {
        public event FlasherCompleted OnCompeleted
        {
            add { onCompleted += value; }
            remove { onCompleted -= value; }
        }

        public event FlasherProgress OnProgress
        {
            add { onProgress += value; }
            remove { onProgress -= value; }
        }

        // one uuencoded line: its length, then 4 digits for every 3 bytes
        void WriteDataLine(byte[] data, uint offset, uint length)
        {
            // One length char plus 4 chars per started 3-byte group. For example, 45 bytes give 61
            // chars and 4 bytes give 9.
            char[] line = new char[1 + (length + 2) / 3 * 4];
            line[0] = (char)EncodeChar(length);
            for (uint i = 0; i < length; i += 3)
            {
                uint group = (uint)data[offset + i] << 16;
                // Bytes missing from the last group are taken as zero.
                if (i + 1 < length) group |= (uint)data[offset + i + 1] << 8;
                if (i + 2 < length) group |= data[offset + i + 2];
                for (int d = 0; d < 4; d++)
                {
                    line[1 + i / 3 * 4 + d] = (char)EncodeChar(group >> (18 - 6 * d));
                }
            }
            comm.WriteText(new string(line) + GetResourceString(984));
        }
    }
}
