using System;

namespace ZennoRix.Devices
{
    /// <summary>
    /// USB device description
    /// </summary>
    public class USBDevDescr : DevDescr
    {
        private UInt16 mVID;
        private UInt16 mPID;

        /// <summary>
        /// VID and PID are the values searched for; everything read from the device is in the id
        /// string.
        /// </summary>
        public USBDevDescr(string a_idString, UInt16 a_vid, UInt16 a_pid)
            : base(a_idString)
        {
            mMedia = DevMediaType.USB;
            mVID = a_vid;
            mPID = a_pid;
        }

        /// <summary>
        /// Gets the Vendor ID (VID)
        /// </summary>
        public UInt16 VID
        {
            get { return mVID; }
        }
        /// <summary>
        /// Gets the product ID (PID)
        /// </summary>
        public UInt16 PID
        {
            get { return mPID; }
        }
    }
}
