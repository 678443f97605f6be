namespace ZennoRix.Devices
{
    /// <summary>
    /// UART device description
    /// </summary>
    public class UARTDevDescr : DevDescr
    {
        private string mPortName;

        /// <summary>
        /// Gets COM port name to use
        /// </summary>
        public string PortName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
get { return mPortName; }
        }
    }
}
