using ZennoRix.Tools;

namespace ZennoRix.Devices
{
    /// <summary>
    /// UART-USB device descriprion
    /// </summary>
    public class FTDIDevDescr : DevDescr
    {
        private uint mFlashVersion;

        public FTDIDevDescr(DevTypes a_type, FlashVer a_version, string a_serial, bool a_bootloader)
            : base(a_type, DevMediaType.Backup_USB, a_version, a_serial, a_bootloader)
        {
            // The version is kept in its integer form, which FlashVersion returns.
            mFlashVersion = a_version.VerInt;
        }

        /// <summary>
        /// Gets the FLASH version
        /// </summary>
        public uint FlashVersion
        {
            get { return mFlashVersion; }
        }

        /// <summary>
        /// Gets or sets the "in bootloader mode" flag
        /// This one is for compatibility with IP, this one is not allowed
        /// to be after reboot.
        /// </summary>
        public override bool BLMode
        {
            // The setter lets the flag change after construction.
            get { return mBootloader; }
            set { mBootloader = value; }
        }
    }
}
