/*
 * Describes one device by its type, connection medium, firmware version, serial and bootloader
 * flag, built either from explicit values or by parsing an identification string in one of three
 * layouts. The string constructor picks a parser by prefix or comma. Each parser fills the same
 * private fields through ParseDevType, ParseMediaType and FlashVer.Find, and any exception leaves
 * the type Unknown. BuildFullDescription writes the fields back in the prefixed comma layout that
 * ParseBLString reads, and ToString shows it without the prefix. Equality and hashing compare
 * type, media and the low 24 serial bits, while sorting uses the full serial.
 */
using System;
using System.Linq;
using ZennoRix.Tools;

namespace ZennoRix.Devices
{
  public partial class DevDescr : IComparable
  {
    private DevTypes mType;
    protected DevMediaType mMedia;
    private uint mSerialNumber;
    /// <summary>
    /// Text form of the serial. For PLCM-LPT and PLCM4x comma strings and FTDI bootloader strings
    /// it stays text only, and mSerialNumber is 0.
    /// </summary>
    private string mSerialStr;
    private FlashVer mVersion;
    protected bool mBootloader;
    /// <summary>
    /// Raw identification text. It is "" for the numeric-serial constructor and the rebuilt
    /// description for the string-serial one.
    /// </summary>
    private string mOrigStr;

    public DevTypes Type
    {
      get { return mType; }
    }
    public DevMediaType MediaType
    {
      get { return mMedia; }
    }
    public uint Serial
    {
      get { return mSerialNumber; }
    }
    public string SerialStr
    {
      get { return mSerialStr; }
    }
    public uint VerInt
    {
      get { return mVersion.VerInt; }
    }
    public string VerStr
    {
      get { return mVersion.VerStr; }
    }
    public virtual bool BLMode
    {
      get { return mBootloader; }
      // The setter discards its value, so in this class the flag only comes from construction.
      set { }
    }
    public string OriginalString
    {
      get { return mOrigStr; }
    }
    public DevDescr(DevDescr aSrc)
    {
      // Builds a new FlashVer from the source's integer version rather than reusing the source's
      // version reference.
      mVersion = new FlashVer(aSrc.mVersion.VerInt);
      this.mType = aSrc.mType;
      this.mMedia = aSrc.mMedia;
      this.mSerialNumber = aSrc.mSerialNumber;
      this.mSerialStr = aSrc.mSerialStr;
      this.mBootloader = aSrc.mBootloader;
      this.mOrigStr = aSrc.mOrigStr;
    }
    public DevDescr(DevTypes a_type, DevMediaType a_media, FlashVer a_version, uint a_serial, bool a_bootloader)
    {
      mVersion = a_version;
      mType = a_type;
      mMedia = a_media;
      mSerialNumber = a_serial;
      mBootloader = a_bootloader;
      // Example: serial 0x1A2B gives "0x" plus format "X8", that is "0x00001A2B"; ParseBLString
      // can read this back because base-16 Convert accepts the 0x prefix.
      mSerialStr = GetStringResource(0) + a_serial.ToString(GetStringResource(8));
      mOrigStr = "";
    }
    public DevDescr(DevTypes a_type, DevMediaType a_media, FlashVer a_version, string a_serial, bool a_bootloader)
    {
      mVersion = a_version;
      mType = a_type;
      mMedia = a_media;
      mSerialStr = a_serial;
      mSerialNumber = 0;
      mBootloader = a_bootloader;
      // Runs last because FullDescription reads the type, media, version and serial text assigned
      // above.
      mOrigStr = FullDescription;
    }
    public DevDescr(string aIdString)
    {
      // Any exception, such as null input, too few comma fields, a non-hex serial or ')' before
      // '(', is swallowed. Type becomes Unknown, and fields assigned before the failure keep their
      // values.
      try
      {
        mOrigStr = aIdString;
        mMedia = DevMediaType.Unknown;
        // Tested before the comma check because the prefixed layout also contains commas.
        if ((aIdString.StartsWith(GetStringResource(16))))
        {
          ParseBLString(aIdString);
        }
        else if ((0 < aIdString.IndexOf(',')))
        {
          ParseString(aIdString);
        }
        else
        {
          ParseExtString(aIdString);
        }
      }
      catch
      {
        this.mType = DevTypes.Unknown;
      }
    }
    /// <summary>
    /// Free-form text, e.g. "PLCM-E1 ... (1A2B)": the serial text is "1A2B" and the number is
    /// 0x1A2B. Without both parentheses the serial text becomes "?" and the number 0.
    /// </summary>
    private void ParseExtString(string aStr)
    {
      int vPos = 0;
      int vEnd = 0;
      mType = ParseDevType(aStr);
      mVersion = FlashVer.Find(aStr);
      // Bootloader mode is any occurrence of "BOOTLOADER", case-sensitive.
      mBootloader = 0 <= aStr.IndexOf(GetStringResource(52));
      vPos = aStr.IndexOf('(');
      vEnd = aStr.IndexOf(')');
      if ((vPos < 0) || (vEnd < 0))
      {
        mSerialStr = GetStringResource(74);
        mSerialNumber = 0;
        return;
      }
      mSerialStr = aStr.Substring(vPos + 1, vEnd - vPos - 1);
      mSerialNumber = Convert.ToUInt32(mSerialStr, 16);
    }
    /// <summary>
    /// Expects name[,serial],version[,...]: field 0 gives the type and the bootloader flag, 1 the
    /// hex serial and 2 the version. PLCM-LPT and PLCM4x take their serial text from field 3 and
    /// keep number 0. PLCM-LPT2 still parses field 1. Media stays Unknown.
    /// </summary>
    private void ParseString(string aStr)
    {
      string[] vParts = aStr.Split(new char[] {','});
      mType = ParseDevType(vParts[0]);
      mBootloader = 0 <= vParts[0].IndexOf(GetStringResource(52));
      mVersion = FlashVer.Find(vParts[2]);
      mSerialStr = (mType == DevTypes.PLCMLPT || mType == DevTypes.PLCM4x) ? vParts[3].Trim() : vParts[1].Trim();
      mSerialNumber = (mType == DevTypes.PLCMLPT || mType == DevTypes.PLCM4x) ? 0 : Convert.ToUInt32(mSerialStr, 16);
    }
    /// <summary>
    /// Reads prefix,name,media,version,serial, the layout BuildFullDescription writes. The
    /// bootloader flag is not in this layout and stays false. FTDI serials stay text with number 0,
    /// and others are parsed as hex.
    /// </summary>
    private void ParseBLString(string aStr)
    {
      string[] vParts = aStr.Split(new char[] {','});
      mVersion = FlashVer.Find(vParts[3]);
      mType = ParseDevType(vParts[1]);
      mMedia = ParseMediaType(vParts[2]);
      mSerialStr = vParts[4].Trim();
      mSerialNumber = mMedia == DevMediaType.FTDI ? 0 : Convert.ToUInt32(mSerialStr, 16);
    }
    /// <summary>
    /// An exact, case-sensitive match after trimming. Any other text, including "Unknown", maps to
    /// Unknown.
    /// </summary>
    private DevMediaType ParseMediaType(string aStr)
    {
      string vTest = aStr.Trim();
      if ((vTest != null))
      {
        if ((vTest == GetStringResource(80)))
        {
          return DevMediaType.Ethernet;
        }
        else if ((vTest == GetStringResource(90)))
        {
          return DevMediaType.FTDI;
        }
        else if ((vTest == GetStringResource(102)))
        {
          return DevMediaType.UART;
        }
        else if ((vTest == GetStringResource(114)))
        {
          return DevMediaType.USB;
        }
      }
      return DevMediaType.Unknown;
    }
    /// <summary>
    /// Substring tests run in order, and the first hit wins. Longer names come before names they
    /// contain, e.g. "PLCM-LPT2" before "PLCM-LPT" and "PLCM-E1b" before "PLCM-E1", or those
    /// devices would be misread.
    /// </summary>
    private DevTypes ParseDevType(string aStr)
    {
      if ((0 <= aStr.IndexOf(GetStringResource(124))))
      {
        return DevTypes.PLCM4x;
      }
      else if ((0 <= aStr.IndexOf(GetStringResource(140))))
      {
        return DevTypes.PLCMLPT2;
      }
      else if ((0 <= aStr.IndexOf(GetStringResource(162))))
      {
        return DevTypes.PLCMLPT;
      }
      else if ((0 <= aStr.IndexOf(GetStringResource(182))))
      {
        return DevTypes.PLCME1b;
      }
      else if ((0 <= aStr.IndexOf(GetStringResource(202))) || (0 <= aStr.IndexOf(GetStringResource(220))))
      {
        return DevTypes.PLCME1;
      }
      else if ((0 <= aStr.IndexOf(GetStringResource(240))))
      {
        return DevTypes.PLCME3;
      }
      else if ((0 <= aStr.IndexOf(GetStringResource(258))))
      {
        return DevTypes.PLCME4;
      }
      else if ((0 <= aStr.IndexOf(GetStringResource(276))))
      {
        return DevTypes.PLC230;
      }
      else if ((0 <= aStr.IndexOf(GetStringResource(292))))
      {
        return DevTypes.Pendant;
      }
      else if ((0 <= aStr.IndexOf(GetStringResource(314))) || (0 <= aStr.IndexOf(GetStringResource(324))))
      {
        return DevTypes.TH1;
      }
      else if ((0 <= aStr.IndexOf(GetStringResource(342))) || (0 <= aStr.Trim().IndexOf(GetStringResource(362))) || (aStr.Trim().StartsWith(GetStringResource(376))))
      {
        return DevTypes.THC_THC1;
      }
      else if ((0 <= aStr.IndexOf(GetStringResource(388))))
      {
        return DevTypes.GC1;
      }
      else if ((0 <= aStr.IndexOf(GetStringResource(398))))
      {
        return DevTypes.PLX1;
      }
      else if ((0 <= aStr.IndexOf(GetStringResource(410))))
      {
        return DevTypes.PLD880_G2;
      }
      else if ((0 <= aStr.IndexOf(GetStringResource(432))))
      {
        return DevTypes.PLDS880;
      }
      else if ((0 <= aStr.IndexOf(GetStringResource(450))))
      {
        return DevTypes.PLD8220_G3;
      }
      else if ((0 <= aStr.IndexOf(GetStringResource(474))))
      {
        return DevTypes.PLD545_G4;
      }
      else if ((0 <= aStr.IndexOf(GetStringResource(496))))
      {
        return DevTypes.PLS15220;
      }
      else if ((0 <= aStr.IndexOf(GetStringResource(516))))
      {
        return DevTypes.PLCS_L;
      }
      else if ((0 <= aStr.IndexOf(GetStringResource(532))))
      {
        return DevTypes.PLC002;
      }
      else if ((0 <= aStr.IndexOf(GetStringResource(548))))
      {
        return DevTypes.PLC001;
      }
      return DevTypes.Unknown;
    }
    public DevFamily Family
    {
      get
      {
        { return GetFamily(mType); }
      }
    }
    /// <summary>
    /// PLX1 and Unknown have no case and yield DevFamily.Unknown.
    /// </summary>
    private DevFamily GetFamily(DevTypes aType)
    {
      switch (aType)
      {
        case DevTypes.Pendant:
          
          return DevFamily.Pendant;
          
        case DevTypes.TH1:
        case DevTypes.THC_THC1:
          
          return DevFamily.THC;
          
        case DevTypes.GC1:
          
          return DevFamily.Gordeo;
          
        case DevTypes.PLCM4x:
        case DevTypes.PLCMLPT:
        case DevTypes.PLCMLPT2:
        case DevTypes.PLCME1:
        case DevTypes.PLCME1b:
        case DevTypes.PLCME3:
        case DevTypes.PLC230:
        case DevTypes.PLCME4:
          
          return DevFamily.PLCM;
          
        case DevTypes.PLD880_G2:
        case DevTypes.PLDS880:
        case DevTypes.PLD545_G4:
        case DevTypes.PLD8220_G3:
        case DevTypes.PLS15220:
          
          return DevFamily.PLD;
          
        case DevTypes.PLCS_L:
          
          return DevFamily.PLCS;
          
        case DevTypes.PLC002:
          
          return DevFamily.PLC002;
          
        case DevTypes.PLC001:
          
          return DevFamily.PLC001;
      }
      return DevFamily.Unknown;
    }
    public string FullDescription
    {
      get
      {
        { return BuildFullDescription(); }
      }
    }
    /// <summary>
    /// Example: PLCM-E1 over USB with serial text "0x00001A2B" gives prefix,"PLCM-E1","USB",version
    /// text,"0x00001A2B". Each name written here parses back to the same type through ParseDevType.
    /// </summary>
    private string BuildFullDescription()
    {
      string vName = default(string);
      string vMedia = default(string);
      object[] vParts = default(object[]);
      switch (mType)
      {
        
        case DevTypes.PLX1:
          
          vName = GetStringResource(398);
          break;
          
        case DevTypes.Pendant:
          
          vName = GetStringResource(292);
          break;
          
        case DevTypes.PLD545_G4:
          
          vName = GetStringResource(474);
          break;
          
        case DevTypes.PLC002:
          
          vName = GetStringResource(532);
          break;
          
        case DevTypes.PLC001:
          
          vName = GetStringResource(548);
          break;
          
        case DevTypes.PLCMLPT:
          
          vName = GetStringResource(162);
          break;
          
        case DevTypes.PLDS880:
          
          vName = GetStringResource(432);
          break;
          
        case DevTypes.PLCME3:
          
          vName = GetStringResource(240);
          break;
          
        case DevTypes.PLCME1:
          
          vName = GetStringResource(202);
          break;
          
        case DevTypes.PLCMLPT2:
          
          vName = GetStringResource(140);
          break;
          
        case DevTypes.TH1:
          
          vName = GetStringResource(324);
          break;
          
        case DevTypes.PLD8220_G3:
          
          vName = GetStringResource(450);
          break;
          
        case DevTypes.PLS15220:
          
          vName = GetStringResource(496);
          break;
          
        case DevTypes.PLCME1b:
          
          vName = GetStringResource(182);
          break;
          
        case DevTypes.PLCME4:
          
          vName = GetStringResource(258);
          break;
          
        case DevTypes.PLD880_G2:
          
          vName = GetStringResource(410);
          break;
          
        case DevTypes.PLCM4x:
          
          vName = GetStringResource(124);
          break;
          
        case DevTypes.PLCS_L:
          
          vName = GetStringResource(516);
          break;
          
        case DevTypes.GC1:
          
          vName = GetStringResource(388);
          break;
          
        case DevTypes.PLC230:
          
          vName = GetStringResource(276);
          break;
          
        case DevTypes.THC_THC1:
          
          vName = GetStringResource(342);
          break;
          
        // Unknown types return the fixed "Unknown device" text with no media, version or serial,
        // so that text has only two comma fields.
        default:
          
          return GetStringResource(564);
      }
      vMedia = "";
      switch (mMedia)
      {
        
        case DevMediaType.USB:
          
          vMedia = GetStringResource(114);
          break;
          
        case DevMediaType.Ethernet:
          
          vMedia = GetStringResource(80);
          break;
          
        case DevMediaType.UART:
          
          vMedia = GetStringResource(102);
          break;
          
        case DevMediaType.FTDI:
          
          vMedia = GetStringResource(90);
          break;
          
        default:
          
          // Unknown media is written as "Unknown", which ParseMediaType maps back to Unknown.
          vMedia = GetStringResource(604);
          break;
      }
      vParts = new object[9]
      {
        GetStringResource(16),
        ",",
        vName,
        ",",
        vMedia,
        ",",
        mVersion.VerStr,
        ",",
        mSerialStr
      };
      return string.Concat(vParts);
    }
    public override string ToString()
    {
      // Skips the prefix and the comma after it, leaving name,media,version,serial, or "Unknown
      // device" for unknown types.
      string vText = FullDescription.Substring(GetStringResource(16).Length + 1);
      // Reads the virtual BLMode, so a subclass override decides whether "Bootloader: " is
      // prepended.
      if (BLMode)
      {
        return GetStringResource(622) + vText;
      }
      return vText;
    }
    /// <summary>
    /// Casts without a check, so a non-DevDescr argument throws. Orders by numeric enum value of
    /// type, then media, then all 32 serial bits. Unlike Equals, it applies no 24-bit mask.
    /// </summary>
    int IComparable.CompareTo(object obj)
    {
      DevDescr vOther = (DevDescr)obj;
      
      if (mType > vOther.mType)
      {
        
        return 1;
      }
      else if (mType < vOther.mType)
      {
        
        return -1;
      }
      else
      {
        if (mMedia > vOther.mMedia)
        {
          
          return 1;
        }
        else if (mMedia < vOther.mMedia)
        {
          
          return -1;
        }
        
        else
        { 
          if (mSerialNumber > vOther.mSerialNumber)
          {
            
            return 1;
          }
          else if (mSerialNumber < vOther.mSerialNumber)
          {
            
            return -1;
          }
          
          else
          {
            return 0;
          }
        }
      }
    }
    public override bool Equals(object obj)
    {
      DevDescr vOther = default(DevDescr);
      uint vMask = default(uint);
      if (obj is DevDescr)
      {
        vOther = (DevDescr)obj;
        // The top byte only counts when both serials have it set. Example: 0x01001A2B and
        // 0x00001A2B use mask 0x00FFFFFF, and both reduce to 0x001A2B, so they match.
        if ((0 != (vOther.mSerialNumber & 0xFF000000u)) && (0 != (mSerialNumber & 0xFF000000u)))
        {
          vMask = 0xFFFFFFFFu;
        }
        else
        {
          vMask = 0x00FFFFFFu;
        }
        if ((mType == vOther.mType))
        {
          if ((mSerialNumber & vMask) == (vOther.mSerialNumber & vMask))
          {
            // Type and masked serial agree, so media decides. String-serial devices have serial 0
            // and match on type and media alone.
            return mMedia == vOther.mMedia;
          }
        }
        return false;
      }
      return false;
    }
    /// <summary>
    /// Same test as Equals(object), except that ignoreMediaType true drops the media comparison.
    /// </summary>
    public bool Equals(object obj, bool ignoreMediaType)
    {
      DevDescr vOther = default(DevDescr);
      uint vMask = default(uint);
      bool vSame = default(bool);
      if (obj is DevDescr)
      {
        vOther = (DevDescr)obj;
        if ((0 != (vOther.mSerialNumber & 0xFF000000u)) && (0 != (mSerialNumber & 0xFF000000u)))
        {
          vMask = 0xFFFFFFFFu;
        }
        else
        {
          vMask = 0x00FFFFFFu;
        }
        if ((mType == vOther.mType))
        {
          vSame = (mSerialNumber & vMask) == (vOther.mSerialNumber & vMask);
        }
        else
        {
          vSame = false;
        }
        if (ignoreMediaType)
        {
          return vSame;
        }
        if (vSame)
        {
          return mMedia == vOther.mMedia;
        }
        return false;
      }
      return false;
    }
    public override int GetHashCode()
    {
      // Uses only the low 24 serial bits, so descriptors that Equals matches under either mask
      // share a hash. The type fills the top byte, and the media value is XORed in.
      return ((int)mType << 24 | (int)(mSerialNumber & 0x00FFFFFFu)) ^ (int)mMedia;
    }
    /// <summary>
    /// Keys are sparse ids used by GetStringResource. An id missing from the table throws
    /// KeyNotFoundException.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<int, string> mStrings = new System.Collections.Generic.Dictionary<int, string>
    {
      { 0, "0x" }, { 8, "X8" }, { 16, "ZennoRixDevDescr" }, { 52, "BOOTLOADER" }, { 74, "?" },
      { 80, "ETH" }, { 90, "FTDI" }, { 102, "UART" }, { 114, "USB" },
      { 124, "PLCM4x" }, { 140, "PLCM-LPT2" }, { 162, "PLCM-LPT" }, { 182, "PLCM-E1b" }, { 202, "PLCM-E1" },
      { 220, "PLC-M-E1" }, { 240, "PLCM-E3" }, { 258, "PLCM-E4" }, { 276, "PLC230" }, { 292, "Pendant" },
      { 314, "TH1" }, { 324, "THC-TH1" }, { 342, "THC-THC1" }, { 362, "THC01" }, { 376, "THC " }, { 388, "GC1" },
      { 398, "PLX1" }, { 410, "PLD880 G2" }, { 432, "PLDS880" }, { 450, "PLD8220 G3" }, { 474, "PLD545 G4" },
      { 496, "PLS15220" }, { 516, "PLCS-L" }, { 532, "PLC002" }, { 548, "PLC001" },
      { 564, "ZennoRixDevDescr,Unknown device" }, { 604, "Unknown" }, { 622, "Bootloader: " }
    };
    internal static string GetStringResource(int aId)
    {
      return mStrings[aId];
    }
  }
}
