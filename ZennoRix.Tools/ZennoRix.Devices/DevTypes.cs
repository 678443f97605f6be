namespace ZennoRix.Devices
{
    /// <summary>
    /// Device types; packets carry the type in one byte
    /// </summary>
    public enum DevTypes : byte
    {
        Unknown,
        PLCM4x,
        PLCMLPT,
        PLCMLPT2,
        PLCME1,
        PLCME1b,
        PLCME3,
        PLCME4,
        PLC230,
        Pendant,
        TH1,
        THC_THC1,
        GC1,
        PLX1,
        PLD880_G2,
        PLDS880,
        PLD8220_G3,
        PLD545_G4,
        PLS15220,
        PLCS_L,
        PLC002,
        PLC001,
        UnsupportedDevice
    }

    public enum DevMediaType
    {
        Unknown,
        Ethernet,
        FTDI,
        UART,
        USB,
        NAND,
        UDP = Ethernet,
        Backup_USB = FTDI
    }

    public enum DevFamily
    {
        Any,
        Unknown,
        Pendant,
        THC,
        Gordeo,
        PLCM,
        PLD,
        PLCS,
        PLC002,
        PLC001,
        Net
    }
}
