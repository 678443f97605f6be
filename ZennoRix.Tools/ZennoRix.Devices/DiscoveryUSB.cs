using System;
using System.Collections.Generic;
using System.Linq;
using LibUsbDotNet;
using LibUsbDotNet.Main;

namespace ZennoRix.Devices
{
    /// <summary>
    /// Search device on USB
    /// </summary>
    public class DiscoveryUSB
    {
        /// <summary>
        /// Search for devices by given PID and VID
        /// </summary>
        /// <param name="a_vid">Vendor ID</param>
        /// <param name="a_pid">Product ID</param>
        /// <param name="aFamily">device family</param>
        /// <returns>List of devices</returns>
        public static List<DevDescr> Search(UInt16 a_vid, UInt16 a_pid, DevFamily aFamily)
        {
            UsbRegDeviceList devices = UsbDevice.AllDevices;
            UsbRegDeviceList deviceDescrs = devices.FindAll(new UsbDeviceFinder(a_vid, a_pid));

            List<DevDescr> ret = new List<DevDescr>();
            // read all descriptions
            foreach (UsbRegistry ur in deviceDescrs)
            {
                try
                {
                    // The id string is the product string plus " SN: " plus the serial string. A
                    // device whose strings cannot be read throws and is left out of the list.
                    USBDevDescr descr = new USBDevDescr(ur.Device.Info.ProductString + " SN: " + ur.Device.Info.SerialString, a_vid, a_pid);
                    // Any keeps every device; otherwise the family must match.
                    if (descr.Family == aFamily || aFamily == DevFamily.Any)
                    {
                        ret.Add(descr);
                    };
                }
                catch
                {
                    // just ignore
                }
            }
            return ret;
        }
    }
}
