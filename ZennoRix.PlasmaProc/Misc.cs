/*
 * Declares process kinds, a file-name callback type, and a holder pairing a kind with its name.
 */
using System;
using System.Windows.Forms;

namespace ZennoRix.PlasmaProc
{
    public enum ProcessType : byte
    {
        Plasma = 0,
        OxyFuel = 1,
        All = 2
    }

    public delegate void FileHandler(string fileName);

    public class ProcessVariant
    {
        public ProcessType Type { get; set; }   // Process Type
        public string TypeName { get; set; }    // Process Name

        /// <summary>
        /// Stores both values as given; nothing checks that the name matches the type.
        /// </summary>
        public ProcessVariant(ProcessType type, string typeName)
        {
            this.Type = type;
            this.TypeName = typeName;
        }
    }
}
