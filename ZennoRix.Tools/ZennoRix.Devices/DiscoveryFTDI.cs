/*
 * Turns device description strings into descriptors, choosing each device type by the string's
 * prefix and giving every descriptor a flash version built from the same number.
 */
using System;
using System.Collections.Generic;
using ZennoRix.Tools;

namespace ZennoRix.Devices
{
    public class DiscoveryFTDI
    {
        public static List<DevDescr> Search(string[] devices, UInt32 ver)
        {
            DevTypes t;
            List<DevDescr> l = new List<DevDescr>();
            foreach (String d in devices)
            {
                // Any entry that throws, including a null string failing at StartsWith, is skipped
                // silently.
                try
                {
                    // The first prefix is checked first, so a string matching both prefixes counts
                    // as PLCM4x; unmatched strings are still added as Unknown.
                    if (d.StartsWith(ZennoRixStatusStrings.FTDI_deviceDescription))
                        t = DevTypes.PLCM4x;
                    else if (d.StartsWith(ZennoRixStatusStrings.FTDI_deviceDescription_lpt))
                        t = DevTypes.PLCMLPT;
                    else
                        t = DevTypes.Unknown;

                    FTDIDevDescr xd = new FTDIDevDescr(
                        t,
                        new FlashVer(ver),
                        d,
                        false
                        );
                    l.Add(xd);
                }
                catch { }
            }
            return l;
        }
    }
}
