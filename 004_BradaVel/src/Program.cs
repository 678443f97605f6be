using System;
using System.Reflection;
using System.Windows.Forms;

namespace ZennoRix.PlasmaProc
{
    /// <summary>
    /// The technology editor: opens PlasmaProcessEditor on the technology file named on the command line
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Name of a process whose file entry has none
        /// </summary>
        public const string BadString = "<unnamed>";

        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new PlasmaProcessEditor(args.Length > 0 ? args[0] : null, null, Assembly.GetExecutingAssembly()));
        }
    }
}
