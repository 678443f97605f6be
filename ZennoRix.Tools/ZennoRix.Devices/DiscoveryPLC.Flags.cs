using System;

namespace ZennoRix.Devices
{
    public partial class DiscoveryPLC
    {
        [Flags]
        private enum DiscoveryFlags
        {
            Off = 1,
            PortBusy = 2,
            NoResponse = 4,
            NotSupported = 8,
            DevVerFound = 16,
            FwVerFound = 32,
            ParseError = 64,
            VerRead = 128,
            Boot = 256,
            WrongDataReceived = 512
        }
    }
}
