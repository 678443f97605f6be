using System;
using System.Linq;

namespace ZennoRix.Devices
{
    public partial class DiscoveryUART
    {
        /// <summary>
        /// Device types asked for by the boot-loader request (every known type)
        /// </summary>
        private static byte[] dev_types = Enum.GetValues(typeof(DevTypes)).Cast<DevTypes>()
            .Where(t => t != DevTypes.Unknown && t != DevTypes.UnsupportedDevice).Select(t => (byte)t).ToArray();

        /// <summary>
        /// Busy means the port could not be opened; ReadWrite means a failed read or write, or a
        /// null port.
        /// </summary>
        protected enum RequestError
        {
            Ok,
            Busy,
            ReadWrite,
            ExceptionThrown
        }
    }
}
