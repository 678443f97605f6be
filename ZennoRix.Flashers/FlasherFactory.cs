/*
 * Turns a device description into a ready flasher. CreateFlasher calls WaitForBootloader, which
 * waits until the device reappears in bootloader mode on its medium. It then picks a command set
 * and transport from the top byte of the reported version and wraps them in a FlasherDriver.
 * WaitForBootloader polls one of four discovery helpers, chosen by media type, every half second
 * for up to twenty seconds. Backup_USB devices first try an older FTDI-based path through
 * GetBackupFlasher and fall back to the general path when their type is not supported.
 */
using System;
using System.Linq;
using System.Threading;
using ZennoRix.Devices;
using ZennoRix.Communication;
using FtdiDriver;
using StubCommands;
using FlasherCommands;
using FlasherClient;
using UdpDeviceLink;
using UsbVidPidLink;
using UsbDescriptorLink;
using Flashing;
using XcpUdpLink;
using SerialPortLink;

namespace ZennoRix.Flashers
{
    public class FlasherFactory : IFlasherFactory
    {
        #region Find Device Descr for factories       
        /// <summary>
        /// Device description for flasher created by UDP
        /// </summary>
        /// <param name="a_device">Device description for flasher</param>
        /// <returns>Device description for FlasherUDP factory</returns>
        private DevDescr GetDeviceDescr(DevDescr a_device)
        {
            // Used for the UDP medium. WaitForBootloader reaches this overload because its
            // argument there is typed DevDescr, and each call runs a fresh discovery search.
            foreach (DevDescr device in DiscoveryUDP.Search())
            {
                // Returns the discovered instance rather than a_device, so the caller sees the
                // BLMode and version of the device as it is found now.
                if (device.Equals(a_device))
                    return device;
            }
            return null;
        }
        /// <summary>
        /// Device description for flashers created by USB HID
        /// </summary>
        /// <param name="a_device">Device description for flasher</param>
        /// <returns>Device description for USB factory</returns>
        private DevDescr GetDeviceDescr(USBDevDescr a_device)
        {
            // A null here also covers a descriptor that is not a USBDevDescr, since
            // WaitForBootloader passes it through an as-cast; the polling loop then just tries
            // again.
            if (a_device == null)
                return null;

            // Narrows the search to the VID, PID and family of the expected device before the
            // Equals match.
            var devices = DiscoveryUSB.Search(a_device.VID, a_device.PID, a_device.Family);
            foreach (DevDescr device in devices)
            {
                if (device.Equals(a_device))
                    return device;
            }

            return null;
        }
        /// <summary>
		/// Device description for flashers created by USB com-port
		/// </summary>
		/// <param name="device">Device description for flasher</param>
		/// <returns>Device description for com-port factory</returns>
		private static DevDescr GetUartDeviceDescr(UARTDevDescr device)
        {
            // Net-family devices are looked up on USB by a fixed VID and PID and matched with the
            // two-argument Equals. SingleOrDefault throws if more than one device matches, and
            // that exception is not a FlasherException, so it leaves the polling loop.
            if (device.Family == DevFamily.Net)
                return DiscoveryUSB.Search(0x0403, 0x8961, device.Family).SingleOrDefault(t => t.Equals(device, true));
            // Other families go to UART discovery, which takes the port name and returns a single
            // description.
            return DiscoveryUART.Search(device.Family, device.PortName);
        }
        /// <summary>
        /// Device description for flashers created by useing FTDI IC 
        /// </summary>
        /// <param name="a_device">Device description for flasher</param>
        /// <returns>Device description for FTDI factory</returns>
        private DevDescr GetDeviceDescr(FTDIDevDescr a_device)
        {
            if (a_device == null)
                return null;

            // Enumerates FTDI ports, then filters them by the expected device's VerInt before
            // matching.
            var ports = new CommFTDI().GetPorts();
            var devices = DiscoveryFTDI.Search(ports, a_device.VerInt);
            foreach (DevDescr device in devices)
            {
                if (device.Equals(a_device))
                    return device;
            }

            return null;
        }
        #endregion
        /// <summary>
        /// Start Application in bootloader mode
        /// </summary>
        /// <param name="a_device">Connected device description</param>
        /// <param name="a_flash_media">Type of media where will be put .hex file</param>
        /// <returns>Device description for flasher</returns>
        public DevDescr WaitForBootloader(DevDescr a_device, DevMediaType a_flash_media)
        {
            DevDescr deviceDescr = null;
            // The deadline is fixed at twenty seconds from entry, so with the 500 ms sleep there
            // are roughly forty discovery attempts.
            DateTime bootloaderTimeout = DateTime.Now.AddMilliseconds(20000);

            while (DateTime.Now.Ticks < bootloaderTimeout.Ticks)
            {
                try
                {
                    switch (a_flash_media)
                    {
                        case DevMediaType.USB:
                            deviceDescr = GetDeviceDescr(a_device as USBDevDescr);
                            break;
                        case DevMediaType.UDP:
                            deviceDescr = GetDeviceDescr(a_device);
                            break;
                        case DevMediaType.UART:
                            deviceDescr = GetUartDeviceDescr(a_device as UARTDevDescr);
                            break;
                        case DevMediaType.Backup_USB:
                            deviceDescr = GetDeviceDescr(a_device as FTDIDevDescr);
                            break;
                        default:
                            // An unknown media type returns null at once, without waiting.
                            return null;
                    }

                    if (deviceDescr != null)
                    {
                        // A Backup_USB device is not checked for BLMode. Instead the FTDI sequence
                        // is run on the discovered serial number, and on success the caller's own
                        // descriptor is flagged as in bootloader mode and returned.
                        if (deviceDescr.MediaType == DevMediaType.Backup_USB)
                        {
                            var ftdiDevice = new FtdiDevice();
                            ftdiDevice.SetSerialNumber(deviceDescr.SerialStr);
                            if (ftdiDevice.RunSequence())
                            {
                                FTDIDevDescr deviceFTDI = (FTDIDevDescr)a_device;
                                deviceFTDI.BLMode = true;
                                return deviceFTDI;
                            }
                        }
                        else if (deviceDescr.BLMode)
                        {
                            // For every other medium the device counts as ready only once
                            // discovery reports BLMode, so a device still found in application
                            // mode keeps the loop polling.
                            return deviceDescr;
                        }
                    }
                }
                catch (FlasherException)
                {
                }
                // FlasherExceptions from discovery are swallowed above, so a device that is still
                // rebooting does not end the wait early.
                Thread.Sleep(500);
            }

            // On timeout the message appends the last discovered description, which adds nothing
            // when no device was ever found.
            throw new FlasherException(ResourceLookup.ResourceLookup.GetString(210) + deviceDescr);
        }
        /// <summary>
        /// Flasher creator instance
        /// </summary>
        /// <param name="a_device">Device description for flasher</param>
        /// <returns>Flasher instance</returns>   
        public IFlasher CreateFlasher(DevDescr a_device)
        {
            IFlasher   flasherInstance = null;
            TransportBase io = null;
            FlasherBase commands = null;
            DevDescr deviceDescr;
            DevMediaType devMediaType;
            uint verInt;

            // Backup_USB devices try the old FTDI flasher first. When GetBackupFlasher returns
            // null for an unsupported type, control falls through and WaitForBootloader runs a
            // second time below.
            if (a_device.MediaType == DevMediaType.Backup_USB)
            {
                flasherInstance = GetBackupFlasher(a_device);
                if (flasherInstance != null)
                    return flasherInstance;
            }

            devMediaType = a_device.MediaType;

            deviceDescr = WaitForBootloader(a_device, devMediaType);
            
            // The top byte of VerInt selects the bootloader protocol. For example, VerInt
            // 0x03020100 gives (0x03020100 & 0xFF000000) >> 24 = 3, so FlashProtocol is used.
            verInt = (deviceDescr.VerInt & 0xFF000000) >> 24;
            switch (verInt)
            {
                case 2:
                    commands = new FlasherCommandBuilder();
                    // Version 2 uses XCP over UDP for the UDP medium and a VID/PID USB transport
                    // for any other medium.
                    if (devMediaType == DevMediaType.UDP)
                        io = new FlasherXcpUdp((deviceDescr as IPDevDescr).Address);
                    else
                        io = new UsbVidPidTransport((deviceDescr as USBDevDescr).VID, (deviceDescr as USBDevDescr).PID, deviceDescr.SerialStr);
                    break;
                case 3:
                    commands = new FlashProtocol();
                    // Version 3 hands the discovered descriptor to each transport. Media other
                    // than UDP and UART, including USB and Backup_USB, get the USB descriptor
                    // transport.
                    switch (devMediaType)
                    {
                        case DevMediaType.UDP:
                            io = new BroadcastTransport(deviceDescr);
                            break;
                        case DevMediaType.UART:
                            io = new SerialPortTransport(deviceDescr);
                            break;
                        default:
                            io = new UsbDescriptorTransport(deviceDescr);
                            break;
                    }
                    break;
                default:
                    // Any other protocol version yields null rather than an exception.
                    return null;
            }

            // Except for Backup_USB, the driver gets the discovered descriptor rather than
            // a_device, so it carries the details found during the wait.
            return new FlasherDriver(deviceDescr, io, commands);
        }
        
        /// <summary>
		/// Flasher for bootloader with USB interface creator for FTDI (old bootloader)  
        /// </summary>
        /// <param name="a_device">Device description for flasher</param>
        /// <returns>Flasher instance</returns>
        private FirmwareFlasher.Flasher GetBackupFlasher(DevDescr a_device)
        {
            DevDescr deviceDescr;
            FtdiDevice io = null;
            NullFlasherCommands commands = null;
            DevMediaType devMediaType;
            uint supported;

            devMediaType = a_device.MediaType;
            // Waits first, so the device is switched to bootloader mode even when its type then
            // turns out to be unsupported.
            deviceDescr = WaitForBootloader(a_device, devMediaType);

            supported = 0;
            // Only the PLCMLPT and PLCM4x types take this path, and the check reads the caller's
            // descriptor.
            if (a_device.Type == DevTypes.PLCMLPT || a_device.Type == DevTypes.PLCM4x)
                supported = 1;

            if (supported != 1)
                return null;

            // This flasher pairs a new FtdiDevice transport with NullFlasherCommands.
            commands = new NullFlasherCommands();
            io = new FtdiDevice();
            return new FirmwareFlasher.Flasher(deviceDescr, io, commands);
        }
    }
}
