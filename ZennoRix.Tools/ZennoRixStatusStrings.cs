namespace ZennoRix.Tools
{
    public static class ZennoRixStatusStrings
    {
        /// <summary>
        /// Prefixes of the serials of FTDI boards (PLCM4x, PLCM-LPT)
        /// </summary>
        public const string FTDI_deviceDescription = "PLCM4";
        public const string FTDI_deviceDescription_lpt = "PLCMLPT";
    }
}
