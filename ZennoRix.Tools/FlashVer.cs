using System;
using System.Text.RegularExpressions;

namespace ZennoRix.Tools
{
    /// <summary>
    /// Firmware version: major in the top byte, minor in the next one, build in the low word
    /// </summary>
    public class FlashVer
    {
        private static readonly Regex mPattern = new Regex(@"(\d+)\.(\d+)(?:\.(\d+))?");
        private uint mVer;

        public FlashVer(uint aVer)
        {
            mVer = aVer;
        }

        /// <summary>
        /// Version from a text such as "3.1.12"; 0 when the text holds none
        /// </summary>
        public FlashVer(string aText)
        {
            Match m = mPattern.Match(aText ?? "");
            if (m.Success)
            {
                mVer = (uint.Parse(m.Groups[1].Value) & 0xFF) << 24
                    | (uint.Parse(m.Groups[2].Value) & 0xFF) << 16
                    | (m.Groups[3].Success ? uint.Parse(m.Groups[3].Value) & 0xFFFF : 0);
            }
        }

        public uint VerInt
        {
            get { return mVer; }
        }

        public string VerStr
        {
            get { return String.Format("{0}.{1}.{2}", mVer >> 24, (mVer >> 16) & 0xFF, mVer & 0xFFFF); }
        }

        /// <summary>
        /// Finds the first version inside a longer text
        /// </summary>
        public static FlashVer Find(string aText)
        {
            return new FlashVer(aText);
        }
    }
}
