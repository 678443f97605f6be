using System.Net;

namespace ZennoRix.Devices
{
    /// <summary>
    /// IP device description
    /// </summary>
    public class IPDevDescr : DevDescr
    {
        private System.Net.IPAddress mDevAddress;
        private System.Net.IPAddress mSubnetMask;
        private System.Net.IPAddress mIntAddress;
        private System.Net.IPAddress mIntSubnetMask;
        private bool mDHCP;

        /// <summary>
        /// The device address and mask come from the device's reply; a_iface and a_ifaceMask belong
        /// to the local interface that received it.
        /// </summary>
        public IPDevDescr(string a_idString, IPAddress a_device, IPAddress a_deviceMask, IPAddress a_iface, IPAddress a_ifaceMask, bool a_dhcp)
            : base(a_idString)
        {
            // The id-string base constructor takes no media type, so it is set here.
            mMedia = DevMediaType.UDP;
            mDevAddress = a_device;
            mSubnetMask = a_deviceMask;
            mIntAddress = a_iface;
            mIntSubnetMask = a_ifaceMask;
            mDHCP = a_dhcp;
        }

        /// <summary>
        /// Gets the IP address of the device
        /// </summary>
        public IPAddress Address
        {
            get { return mDevAddress; }
        }

        /// <summary>
        /// Gets the subnet mask where device is in
        /// </summary>
        public IPAddress DevSubnetMask
        {
            get { return mSubnetMask; }
        }

        /// <summary>
        /// Gets the IP address of interface where we see the device
        /// </summary>
        public IPAddress Interface
        {
            get { return mIntAddress; }
        }

        /// <summary>
        /// Gets the subnet mask of the network interface where we see the device
        /// </summary>
        public IPAddress InterfaceSubnetMask
        {
            get { return mIntSubnetMask; }
        }
        /// <summary>
        /// Gets the DHCP flag, if device has IP set by DHCP
        /// </summary>
        public bool DHCP
        {
            get { return mDHCP; }
        }
    }
}
