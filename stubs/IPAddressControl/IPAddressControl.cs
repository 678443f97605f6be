// Stand-in for IPAddressControlLib's IPAddressControl (a third-party control, not served by NuGet): a plain text box
// for a dotted address, with only the members THCConfig sets beyond those of Control.
using System.Windows.Forms;

namespace IPAddressControlLib
{
	public class IPAddressControl : TextBox
	{
		public bool AllowInternalTab { get; set; }
		public bool AutoHeight { get; set; }
	}
}
