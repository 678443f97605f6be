/*
 * Builds request packets for a device flashing protocol and decodes the device's replies. Every
 * packet begins with the device serial and type, a length field and a command byte, and ends with
 * a CRC16-CCITT (initial FFFF) over all preceding bytes, low byte first. Control commands are
 * fixed 10-byte packets, while write packets carry a slice of the firmware image with its offset
 * and a last-chunk flag. ParseResponse checks that a reply matches the addressed device and the
 * sent command, turns device error codes into exceptions, and returns a command-specific result.
 */
using System;
using ZennoRix.Flashers;
using ZennoRix.Devices;
using ZennoRix.Tools;
using FlasherErrors;

namespace FlasherClient
{
    internal class FlashProtocol : FlasherBase
    {
        protected enum FlashErrorCode
        {
            Success = 0,
            ERR_RETRY,
            ERR_IAP,
            ERR_NO_USER_CODE,
            ERR_UNSUPPORTED_CMD,
            ERR_UNPREPARED,
            ERR_WRONG_OFFSET,
            ERR_FLASH_WRITER,
            ERR_NOT_FIT,
            ERR_ERASE,
            ERR_WRONG_PACKET,
            ERR_FIRMWARE_DEPRECATED,
        }

        private CRCTool crcTool;
        
        public FlashProtocol()
        {
            crcTool = new CRCTool();
            crcTool.Init(CRCTool.CRCCode.CRC16_CCITT_FFFF);
        }

        private byte[] CreateCommand(FlashCommand cmd, DevDescr descr)
        {
            // Layout: serial at 0, type at 3 (overwriting that byte of the serial), length 8 at 4,
            // command at 6, byte 7 zero, CRC at 8 and 9.
            byte[] result = new byte[10];
            Convertor.UInt32ToArray(descr.Serial, result, 0);
            result[3] = (byte)descr.Type;
            // The length field holds the CRC offset, which is 8 here and header plus payload in
            // data packets.
            Convertor.UInt16ToArray(8, result, 4);
            result[6] = (byte)cmd;
            UInt64 crcResult = crcTool.crctablefast(result, 8);
            result[8] = (byte)crcResult;
            result[9] = (byte)(crcResult >> 8);
            return result;
        }

        public override byte[] BuildStartPacket(DevDescr descr)
        {
            return CreateCommand(FlashCommand.Start, descr);
        }
        public override byte[] BuildWritePreparePacket(DevDescr descr)
        {
            return CreateCommand(FlashCommand.WritePrepare, descr);
        }
        public byte[] BuildVersionPacket(DevDescr descr)
        {
            return CreateCommand(FlashCommand.Version, descr);
        }

        public override byte[] BuildDataPacket(DevDescr descr, byte[] data, UInt32 offset, int size, bool last)
        {
            ushort crcOffset;
            byte[] result;
            // The header is 12 bytes, so a 256-byte chunk gives crcOffset 268 and a 270-byte
            // packet.
            crcOffset = (UInt16)(size + 12);
            result = new byte[crcOffset + 2];
            Convertor.UInt32ToArray(descr.Serial, result, 0);
            result[3] = (byte)descr.Type;
            Convertor.UInt16ToArray(crcOffset, result, 4);
            result[6] = (byte)FlashCommand.Write;
            Convertor.UInt32ToArray(offset, result, 8);
            result[11] = 0;
            // Bit 0 of byte 11 marks the final chunk.
            if (last == true)
                result[11] |= 1;
            // The source index is the offset, so data must be the whole image and offset plus size
            // must lie within it.
            Array.Copy(data, offset, result, 12, size);
            UInt64 crcResult = crcTool.crctablefast(result, crcOffset);
            result[crcOffset] = (byte)crcResult;
            result[crcOffset + 1] = (byte)(crcResult >> 8);
            return result;
        }


        public override object ParseResponse(DevDescr descr, FlashCommand cmd, byte[] data)
        {
            UInt32 serial;
            DevTypes type;
            FlashCommand rcmd;
            FlashErrorCode r;
            if (data.Length < sizeof(UInt64))
                throw new FlasherException(Strings.FE_WRONG_ANSWER_FORMAT);
            // Only 24 bits of serial are compared, because byte 3 carries the type.
            serial=(Convertor.ToUInt32(data, 0)&0xFFFFFF);
            if (serial != ((descr.Serial & 0xFFFFFF)))
                return FlashResult.FE_ANOTHER_DEVICE;
            type =(DevTypes) (data[3]);
            if (type != descr.Type)
                return FlashResult.FE_ANOTHER_DEVICE;
            // In replies the command is echoed at byte 5 and the status is at byte 6, unlike
            // requests, where byte 6 holds the command.
            r = (FlashErrorCode)(data[6]);
            rcmd = (FlashCommand)(data[5]);
            // A reply from another device or to another command returns a FlashResult value
            // instead of throwing.
            if (rcmd != cmd)
                return FlashResult.FE_WRONG_CMD_RESPONSE;
            if (r != FlashErrorCode.Success)
                switch(r)
                {
                    // A wrong offset gets its own exception type. Other codes throw with the
                    // command, the code name and byte 7 in the message.
                    case FlashErrorCode.ERR_WRONG_OFFSET:
                        throw new LocalizedFlasherException();
                    default:
                        throw new FlasherException(string.Concat(new string[] {
                            Strings.FE_WRONG_ANSWER_FORMAT_3, rcmd.ToString(),
                            Strings.FE_WRONG_ANSWER_FORMAT_4, r.ToString(),
                            Strings.FE_WRONG_ANSWER_FORMAT_2, data[7].ToString(),
                            Strings.FE_Error }));
                }
            ResultWrite result_write = new ResultWrite();
            ResultVersion result_version = new ResultVersion();
            // Start and WritePrepare return no data. Write and Version both read a 32-bit value at
            // byte 8, holding the next offset or the version.
            switch (rcmd)
            {
                case FlashCommand.WritePrepare:
                case FlashCommand.Start:
                    return null;
                case FlashCommand.Write:
                    result_write.next_offset = Convertor.ToUInt32(data, 8);
                    return result_write;
                case FlashCommand.Version:
                    result_version.version = new FlashVer(Convertor.ToUInt32(data, 8));
                    return result_version;
                default:
                    throw new FlasherException(Strings.FE_WRONG_ANSWER_FORMAT_1);
            }
        }
    }
}
