namespace ZennoRix.Devices
{
    /// <summary>
    /// UART device description
    /// </summary>
    public class UARTDevDescr : DevDescr
    {
        private string mPortName;

        /// <summary>
        /// DiscoveryUART passes its hardware word (type and serial) as a_serial and its boot-loader
        /// flag as a_bootloader.
        /// </summary>
        public UARTDevDescr(DevTypes a_type, DevMediaType a_media, ZennoRix.Tools.FlashVer a_version, uint a_serial, bool a_bootloader, string a_portName)
            : base(a_type, a_media, a_version, a_serial, a_bootloader)
        {
            mPortName = a_portName;
        }

        /// <summary>
        /// Gets COM port name to use
        /// </summary>
        public string PortName
        {
            get { return mPortName; }
        }
    }
}
