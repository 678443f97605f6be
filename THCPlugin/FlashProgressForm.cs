using System.Drawing;
using System.Windows.Forms;
using ZennoRix.Flashers;

namespace THCPlugin
{
  /// <summary>
  /// Shows the progress of reprogramming a device
  /// </summary>
  public class FlashProgressForm : Form
  {
    private ProgressBar progress;

    public FlashProgressForm()
    {
      this.progress = new ProgressBar();
      this.progress.Location = new Point(12, 12);
      this.progress.Size = new Size(300, 23);
      this.ClientSize = new Size(324, 47);
      this.Controls.Add(this.progress);
      this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
      this.Text = "Reprogramming";
    }

    public void Reprogram(IFlasher flasher, byte[] image)
    {
      // Updates are posted with BeginInvoke so they run on the form's thread and the flasher never
      // waits for the UI. Shown progress is total - left: total 200 and left 50 show 150 of 200.
      // Maximum is set first so that Value stays within range.
      flasher.OnProgress += (total, left) => this.BeginInvoke((MethodInvoker)(() =>
      {
        this.progress.Maximum = total;
        this.progress.Value = total - left;
      }));
      // The form closes on completion whether or not programming succeeded.
      flasher.OnCompeleted += (device, success, message) => this.BeginInvoke((MethodInvoker)this.Close);
      flasher.Program(image);
    }
  }
}
