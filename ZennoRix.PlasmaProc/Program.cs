using System;
using System.Reflection;
using System.Windows.Forms;

namespace ZennoRix.PlasmaProc
{
    /// <summary>
    /// The technology editor: opens PlasmaProcessEditor on the technology file named on the command line, with the last
    /// process (second argument) preselected, and prints the process selected when it closes
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Name of a process whose file entry has none
        /// </summary>
        public const string BadString = "<unnamed>";

        /// <summary>
        /// WinForms needs a single-threaded apartment for dialogs and the clipboard.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            // Must run before any form or control is created.
            Application.EnableVisualStyles();
            PlasmaProcessEditor editor = new PlasmaProcessEditor(args.Length > 0 ? args[0] : null, args.Length > 1 ? args[1] : null, Assembly.GetExecutingAssembly());
            Application.Run(editor);
            // Application.Run returns only after the editor closes, so this reports the final
            // selection.
            Console.WriteLine("selected process: " + (editor.SelectedDescriptor == null ? "none" : editor.SelectedDescriptor.Name));
        }
    }
}
