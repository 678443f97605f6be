/*
 * A WinForms dialog that lists devices found by network discovery and connects to the one the user
 * picks. From there the user can change its IP settings, reset every device to a default IP,
 * reflash its firmware or activate a feature code. Picking a list entry runs ConnectDevice, which
 * checks the firmware version through CheckVer (offering an upload through DoUpload), then
 * connects and waits briefly for a reply. HasAnswer, set by the receive callback, decides whether
 * the entry is flagged and whether Select is enabled. DevDcr holds the current device, which
 * SelectedDevice hands back.
 */
namespace THCPlugin
{
  using ZennoRix.Devices;
  using ZennoRix.Features;
  using ZennoRix.Flashers;
  using ZennoRix.THC;
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Net;
  using System.Reflection;
  using System.Resources;
  using System.Threading;
  using System.Windows.Forms;

  public class THCConfig : Form
  {
    /// <summary>
    /// Current device: seeded from the constructor argument, replaced by ConnectDevice, set to null
    /// when the version check fails, and returned by SelectedDevice.
    /// </summary>
    private IPDevDescr DevDcr;
    private THCControl cntrl;
    /// <summary>
    /// Created empty with a maximum count of one; ConnectDevice waits on it for up to one second
    /// after connecting.
    /// </summary>
    private Semaphore DiscSemaphore;
    /// <summary>
    /// Cleared before each connect and set by THCControl_OnReceive when data arrives; it drives the
    /// (!) list marker, the warning label and the Select button.
    /// </summary>
    private bool HasAnswer;
    private ContextMenuStrip contextMenuStrip1;
    private ToolStripMenuItem reprogramToolStripMenuItem;
    private Label labWrongIP;
    private Button butResetIP;
    private Label label1;
    private TextBox tbFeatureCode;
    private Button butActivate;
    private CheckBox cbLogging;
    private Button butSelect;
    private ResourceManager resmgr;
    private IContainer components;
    private ToolTip toolTip1;
    private ListBox lbDevices;
    private Button butRefresh;
    private RadioButton rbStatic;
    private RadioButton rbDHCP;
    private IPAddressControlLib.IPAddressControl ipAddress;
    private Label label5;
    private Label label6;
    private IPAddressControlLib.IPAddressControl ipMask;
    private Button butChangeIP;

    public THCConfig(DevDescr d)
    {
      // If any step below throws, constructed stays false and the finally block disposes the base
      // form before the exception propagates.
      bool constructed = false;
      try
      {
        this.InitializeComponent();
        this.cntrl = new THCControl(null, "");
        this.cntrl.OnReceive += new THCControl.ReceiveDataDelegate(this.THCControl_OnReceive);
        this.DiscSemaphore = new Semaphore(0, 1);
        this.DevDcr = d as IPDevDescr;
        // The list is still empty here, so this selects nothing; the Shown handler repeats the
        // call after Load has filled the list.
        this.SelectDevice(d);
        this.resmgr = new ResourceManager("THCPlugin.Messages", Assembly.GetExecutingAssembly());
        constructed = true;
      }
      finally
      {
        if (!constructed)
          base.Dispose(true);
      }
    }

    /// <summary>
    /// Releases the designer container's components and then the base form, running the base
    /// disposal even if the first step throws.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
        try
        {
          if (this.components != null)
            this.components.Dispose();
        }
        finally
        {
          base.Dispose(true);
        }
      else
        base.Dispose(false);
    }

    private void InitializeComponent()
    {
      this.components = new Container();
      ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof (THCConfig));
      this.toolTip1 = new ToolTip(this.components);
      this.lbDevices = new ListBox();
      this.contextMenuStrip1 = new ContextMenuStrip(this.components);
      this.reprogramToolStripMenuItem = new ToolStripMenuItem();
      this.butRefresh = new Button();
      this.rbStatic = new RadioButton();
      this.rbDHCP = new RadioButton();
      this.ipAddress = new IPAddressControlLib.IPAddressControl();
      this.label5 = new Label();
      this.label6 = new Label();
      this.ipMask = new IPAddressControlLib.IPAddressControl();
      this.butChangeIP = new Button();
      this.butResetIP = new Button();
      this.labWrongIP = new Label();
      this.label1 = new Label();
      this.tbFeatureCode = new TextBox();
      this.butActivate = new Button();
      this.cbLogging = new CheckBox();
      this.butSelect = new Button();
      this.contextMenuStrip1.SuspendLayout();
      this.SuspendLayout();
      this.Text = "THC control v.1.2.362";
      this.toolTip1.ToolTipTitle = "Desired voltage selection";
      componentResourceManager.ApplyResources(this.lbDevices, "lbDevices");
      this.lbDevices.ContextMenuStrip = this.contextMenuStrip1;
      this.lbDevices.DrawMode = DrawMode.OwnerDrawFixed;
      this.lbDevices.FormattingEnabled = true;
      this.lbDevices.Name = "lbDevices";
      this.toolTip1.SetToolTip(this.lbDevices, componentResourceManager.GetString("lbDevices.ToolTip"));
      this.lbDevices.DrawItem += new DrawItemEventHandler(this.LbDevices_DrawItem);
      this.lbDevices.SelectedIndexChanged += new EventHandler(this.LbDevices_SelectedIndexChanged);
      componentResourceManager.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
      this.contextMenuStrip1.Items.AddRange(new ToolStripItem[1]
      {
        this.reprogramToolStripMenuItem
      });
      this.contextMenuStrip1.Name = "contextMenuStrip1";
      this.toolTip1.SetToolTip(this.contextMenuStrip1, componentResourceManager.GetString("contextMenuStrip1.ToolTip"));
      componentResourceManager.ApplyResources(this.reprogramToolStripMenuItem, "reprogramToolStripMenuItem");
      this.reprogramToolStripMenuItem.Name = "reprogramToolStripMenuItem";
      this.reprogramToolStripMenuItem.Click += new EventHandler(this.ReprogramToolStripMenuItem_Click);
      componentResourceManager.ApplyResources(this.butRefresh, "butRefresh");
      this.butRefresh.Name = "butRefresh";
      this.toolTip1.SetToolTip(this.butRefresh, componentResourceManager.GetString("butRefresh.ToolTip"));
      this.butRefresh.UseVisualStyleBackColor = true;
      this.butRefresh.Click += new EventHandler(this.ButRefresh_Click);
      componentResourceManager.ApplyResources(this.rbStatic, "rbStatic");
      this.rbStatic.Checked = true;
      this.rbStatic.Name = "rbStatic";
      this.rbStatic.TabStop = true;
      this.toolTip1.SetToolTip(this.rbStatic, componentResourceManager.GetString("rbStatic.ToolTip"));
      this.rbStatic.UseVisualStyleBackColor = true;
      this.rbStatic.CheckedChanged += new EventHandler(this.rbStatic_CheckedChanged);
      componentResourceManager.ApplyResources(this.rbDHCP, "rbDHCP");
      this.rbDHCP.Name = "rbDHCP";
      this.toolTip1.SetToolTip(this.rbDHCP, componentResourceManager.GetString("rbDHCP.ToolTip"));
      this.rbDHCP.UseVisualStyleBackColor = true;
      componentResourceManager.ApplyResources(this.ipAddress, "ipAddress");
      this.ipAddress.AllowInternalTab = false;
      this.ipAddress.AutoHeight = true;
      this.ipAddress.BackColor = SystemColors.Window;
      this.ipAddress.BorderStyle = BorderStyle.Fixed3D;
      this.ipAddress.Cursor = Cursors.IBeam;
      this.ipAddress.Name = "ipAddress";
      this.ipAddress.ReadOnly = false;
      this.toolTip1.SetToolTip(this.ipAddress, componentResourceManager.GetString("ipAddress.ToolTip"));
      this.ipAddress.Leave += new EventHandler(this.IPAddress_Leave);
      componentResourceManager.ApplyResources(this.label5, "label5");
      this.label5.Name = "label5";
      this.toolTip1.SetToolTip(this.label5, componentResourceManager.GetString("label5.ToolTip"));
      componentResourceManager.ApplyResources(this.label6, "label6");
      this.label6.Name = "label6";
      this.toolTip1.SetToolTip(this.label6, componentResourceManager.GetString("label6.ToolTip"));
      componentResourceManager.ApplyResources(this.ipMask, "ipMask");
      this.ipMask.AllowInternalTab = false;
      this.ipMask.AutoHeight = true;
      this.ipMask.BackColor = SystemColors.Window;
      this.ipMask.BorderStyle = BorderStyle.Fixed3D;
      this.ipMask.Cursor = Cursors.IBeam;
      this.ipMask.Name = "ipMask";
      this.ipMask.ReadOnly = false;
      this.toolTip1.SetToolTip(this.ipMask, componentResourceManager.GetString("ipMask.ToolTip"));
      componentResourceManager.ApplyResources(this.butChangeIP, "butChangeIP");
      this.butChangeIP.Name = "butChangeIP";
      this.toolTip1.SetToolTip(this.butChangeIP, componentResourceManager.GetString("butChangeIP.ToolTip"));
      this.butChangeIP.UseVisualStyleBackColor = true;
      this.butChangeIP.Click += new EventHandler(this.ButChangeIP_Click);
      componentResourceManager.ApplyResources(this.butResetIP, "butResetIP");
      this.butResetIP.Name = "butResetIP";
      this.toolTip1.SetToolTip(this.butResetIP, componentResourceManager.GetString("butResetIP.ToolTip"));
      this.butResetIP.UseVisualStyleBackColor = true;
      this.butResetIP.Click += new EventHandler(this.ButResetIP_Click);
      componentResourceManager.ApplyResources(this.labWrongIP, "labWrongIP");
      this.labWrongIP.ForeColor = Color.Red;
      this.labWrongIP.Name = "labWrongIP";
      this.toolTip1.SetToolTip(this.labWrongIP, componentResourceManager.GetString("labWrongIP.ToolTip"));
      componentResourceManager.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      this.toolTip1.SetToolTip(this.label1, componentResourceManager.GetString("label1.ToolTip"));
      componentResourceManager.ApplyResources(this.tbFeatureCode, "tbFeatureCode");
      this.tbFeatureCode.Name = "tbFeatureCode";
      this.toolTip1.SetToolTip(this.tbFeatureCode, componentResourceManager.GetString("tbFeatureCode.ToolTip"));
      this.tbFeatureCode.TextChanged += new EventHandler(this.TbFeatureCode_TextChanged);
      componentResourceManager.ApplyResources(this.butActivate, "butActivate");
      this.butActivate.Name = "butActivate";
      this.toolTip1.SetToolTip(this.butActivate, componentResourceManager.GetString("butActivate.ToolTip"));
      this.butActivate.UseVisualStyleBackColor = true;
      this.butActivate.Click += new EventHandler(this.ButActivate_Click);
      componentResourceManager.ApplyResources(this.cbLogging, "cbLogging");
      this.cbLogging.Name = "cbLogging";
      this.toolTip1.SetToolTip(this.cbLogging, componentResourceManager.GetString("cbLogging.ToolTip"));
      this.cbLogging.UseVisualStyleBackColor = true;
      componentResourceManager.ApplyResources(this.butSelect, "butSelect");
      this.butSelect.Name = "butSelect";
      this.toolTip1.SetToolTip(this.butSelect, componentResourceManager.GetString("butSelect.ToolTip"));
      this.butSelect.UseVisualStyleBackColor = true;
      this.butSelect.Click += new EventHandler(this.ButSelect_Click);
      componentResourceManager.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add(this.butSelect);
      this.Controls.Add(this.cbLogging);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.butActivate);
      this.Controls.Add(this.tbFeatureCode);
      this.Controls.Add(this.labWrongIP);
      this.Controls.Add(this.butRefresh);
      this.Controls.Add(this.rbStatic);
      this.Controls.Add(this.ipMask);
      this.Controls.Add(this.butResetIP);
      this.Controls.Add(this.label5);
      this.Controls.Add(this.butChangeIP);
      this.Controls.Add(this.label6);
      this.Controls.Add(this.lbDevices);
      this.Controls.Add(this.ipAddress);
      this.Controls.Add(this.rbDHCP);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.Name = "THCConfig";
      this.toolTip1.SetToolTip(this, componentResourceManager.GetString("$this.ToolTip"));
      this.FormClosing += new FormClosingEventHandler(this.THCConfig_FormClosing);
      this.Load += new EventHandler(this.THCConfig_Load);
      this.Shown += new EventHandler(this.THCConfig_Shown);
      this.contextMenuStrip1.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    /// <summary>
    /// Replaces the list contents with a fresh discovery result; a null or empty result leaves the
    /// list empty. Clearing drops the selection, so callers reselect afterwards with SelectDevice.
    /// </summary>
    private void RefreshDevices()
    {
      // Hides the connection-failure label; ConnectDevice shows it again if the next device does
      // not answer.
      this.labWrongIP.Visible = false;
      this.Cursor = Cursors.WaitCursor;
      IPDevDescr[] ipDevDescrArray = THCControl.DiscoverDevices();
      this.lbDevices.Items.Clear();
      if (ipDevDescrArray != null && ipDevDescrArray.Length > 0)
      {
        int index = 0;
        do
        {
          this.lbDevices.Items.Add(ipDevDescrArray[index]);
          ++index;
        }
        while (index < ipDevDescrArray.Length);
      }
      this.Cursor = Cursors.Default;
    }

    private void TryToRefresh()
    {
      this.RefreshDevices();
    }

    /// <summary>
    /// Picks the entry equal to d, falls back to the first entry when none matches or the scan
    /// throws, and selects nothing in an empty list. A new selection raises SelectedIndexChanged,
    /// which connects, so SelectedItem is only assigned when it would change.
    /// </summary>
    private void SelectDevice(DevDescr d)
    {
      if (d == null)
      {
        this.lbDevices.SelectedItem = null;
      }
      else
      {
        IPDevDescr ipDevDescr = null;
        try
        {
          int index = 0;
          while (index < this.lbDevices.Items.Count)
          {
            // Later matches overwrite earlier ones, so with duplicates the last equal entry wins.
            if (d.Equals((IPDevDescr) this.lbDevices.Items[index]))
              ipDevDescr = (IPDevDescr) this.lbDevices.Items[index];
            ++index;
          }
        }
        catch (Exception ex)
        {
        }
        if (ipDevDescr == null && this.lbDevices.Items.Count > 0)
          ipDevDescr = (IPDevDescr) this.lbDevices.Items[0];
        if (this.lbDevices.SelectedItem != ipDevDescr)
          this.lbDevices.SelectedItem = ipDevDescr;
      }
    }

    private void ConnectDevice(IPDevDescr d)
    {
      this.labWrongIP.Visible = false;
      // Drops any existing connection before checking the new device; if the version check fails
      // DevDcr becomes null and no connection is made.
      this.cntrl.Disconnect();
      if (!this.CheckVer(d))
      {
        this.DevDcr = null;
      }
      else
      {
        this.DevDcr = d;
        // Cleared just before Connect so that only a reply to this connection can set it. If it is
        // still false after the wait, the label is shown and the list redrawn so
        // LbDevices_DrawItem adds the (!) marker.
        this.HasAnswer = false;
        this.cntrl.Connect(d.Address);
        Cursor.Current = Cursors.WaitCursor;
        // Waits at most 1000 ms; the wait's result is ignored and only HasAnswer is checked
        // afterwards.
        this.DiscSemaphore.WaitOne(1000, false);
        if (!this.HasAnswer)
        {
          this.labWrongIP.Visible = true;
          this.lbDevices.Refresh();
        }
        Cursor.Current = Cursors.Default;
      }
    }

    private bool CheckVer(IPDevDescr d)
    {
      // True at once when Module1.VerProper accepts the device. Otherwise a No answer gives false
      // and Yes gives DoUpload's result, which is false, so no device stays connected until
      // Flasher_OnCompeleted reselects it.
      return Module1.VerProper(d) || MessageBox.Show(this.resmgr.GetString("strConfigVerIncompatText"), this.resmgr.GetString("strConfigVerIncompatCaption"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes && this.DoUpload(d);
    }

    /// <summary>
    /// Static mode parses both boxes and sends address and mask with the device serial, while DHCP
    /// mode sends only the serial. A parse failure shows its message and returns before the list is
    /// touched.
    /// </summary>
    private void SendIPChange()
    {
      if (this.DevDcr == null)
        return;
      if (this.rbStatic.Checked)
      {
        try
        {
          IPAddress address = IPAddress.Parse(this.ipAddress.Text);
          uint ip = (uint) address.Address;
          address = IPAddress.Parse(this.ipMask.Text);
          uint mask = (uint) address.Address;
          this.cntrl.SendChangeIPPacket(this.DevDcr.Serial, ip, mask, 0U);
        }
        catch (Exception ex)
        {
          MessageBox.Show(ex.Message);
          return;
        }
      }
      else
        this.cntrl.SendChangeIPPacket(this.DevDcr.Serial);
      // The device's address is about to change, so the list is emptied and stays empty until a
      // refresh.
      this.lbDevices.Items.Clear();
      this.SelectDevice(null);
    }

    private void SendDefaultIP()
    {
      // A No answer changes nothing; on Yes the broadcast goes out and the list is cleared as in
      // SendIPChange.
      if (MessageBox.Show(this.resmgr.GetString("strConfigDefaultIPText"), this.resmgr.GetString("strConfigDefaultIPCaption"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
        return;
      THCControl.SendIPDefaultBCast();
      this.lbDevices.Items.Clear();
      this.SelectDevice(null);
    }

    /// <summary>
    /// Sends the bootloader packet and blocks for 200 ms before creating the flasher. It then opens
    /// a progress window that reprograms the device with its flash image, showing any error and
    /// hiding the window. It returns false in every case, so completion reaches the dialog only
    /// through Flasher_OnCompeleted.
    /// </summary>
    private bool DoUpload(IPDevDescr dev)
    {
      THCControl.SendBootloaderPacket(dev);
      Thread.Sleep(200);
      FlashProgressForm flashProgressForm = new FlashProgressForm();
      flashProgressForm.Show();
      try
      {
        IFlasher flasher = new FlasherFactory().CreateFlasher(dev);
        if (flasher != null)
        {
          flasher.OnCompeleted += new FlasherCompleted(this.Flasher_OnCompeleted);
          flashProgressForm.Reprogram(flasher, Module1.GetFlashImage(dev));
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show(this.resmgr.GetString("strConfigFlashError") + ex.Message);
        flashProgressForm.Hide();
      }
      return false;
    }

    private void Flasher_OnCompeleted(DevDescr dev, bool res, string message)
    {
      // When the caller is not on the list box's thread, the same call is re-run there through
      // Invoke. On the UI thread the list is rediscovered and the flashed device reselected, which
      // in turn reconnects to it.
      if (this.lbDevices.InvokeRequired)
      {
        this.lbDevices.Invoke(new FlasherCompleted(this.Flasher_OnCompeleted), dev, res, message);
      }
      else
      {
        this.RefreshDevices();
        this.SelectDevice(dev);
      }
    }

    public IPDevDescr SelectedDevice()
    {
      return this.DevDcr;
    }

    public bool IsLoggingEnabled()
    {
      return this.cbLogging.Checked;
    }

    private void THCControl_OnReceive(THCData data)
    {
      this.HasAnswer = true;
    }

    private void RefreshSelect()
    {
      // Select is enabled only when an entry is selected and the last connect got an answer.
      if (this.lbDevices.SelectedItem != null && this.HasAnswer)
        this.butSelect.Enabled = true;
      else
        this.butSelect.Enabled = false;
    }

    private void ButRefresh_Click(object sender, EventArgs e)
    {
      this.RefreshDevices();
      this.SelectDevice(this.DevDcr);
    }

    private void LbDevices_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Ignores the deselection caused by clearing the list; otherwise connects and updates the
      // Select button.
      if (this.lbDevices.SelectedItem == null)
        return;
      this.ConnectDevice((IPDevDescr) this.lbDevices.SelectedItem);
      this.RefreshSelect();
    }

    private void THCConfig_FormClosing(object sender, FormClosingEventArgs e)
    {
      this.cntrl.Disconnect();
      // Disconnects and reports OK however the form is closed, including through the window's
      // close box.
      this.DialogResult = DialogResult.OK;
    }

    private void ButChangeIP_Click(object sender, EventArgs e)
    {
      this.SendIPChange();
    }

    private void THCConfig_Load(object sender, EventArgs e)
    {
      // Load fills the list before Shown calls SelectDevice, so the initial device can be found
      // there.
      this.TryToRefresh();
      this.RefreshSelect();
    }

    private void THCConfig_Shown(object sender, EventArgs e)
    {
      this.SelectDevice(this.DevDcr);
    }

    private void ButResetIP_Click(object sender, EventArgs e)
    {
      this.SendDefaultIP();
    }

    private void ReprogramToolStripMenuItem_Click(object sender, EventArgs e)
    {
      this.DoUpload(this.DevDcr);
    }

    /// <summary>
    /// Owner-draws each entry as its text followed by its address in parentheses, e.g. "X (addr)".
    /// It adds a "(!) " prefix when the entry is the current device and the last connect got no
    /// answer, and skips a negative index.
    /// </summary>
    private void LbDevices_DrawItem(object sender, DrawItemEventArgs e)
    {
      if (e.Index < 0)
        return;
      ListBox listBox = (ListBox) sender;
      e.DrawBackground();
      string s = "";
      IPDevDescr dev = (IPDevDescr) listBox.Items[e.Index];
      if (dev == this.DevDcr && !this.HasAnswer)
        s = "(!) ";
      RectangleF bounds = e.Bounds;
      e.Graphics.DrawString(s + dev.ToString() + " (" + dev.Address.ToString() + ")", e.Font, Brushes.Black, bounds, StringFormat.GenericDefault);
      e.DrawFocusRectangle();
    }

    private void IPAddress_Leave(object sender, EventArgs e)
    {
      // Every time the address box loses focus the mask is overwritten, so a different mask must
      // be typed after the address.
      this.ipMask.Text = "255.255.255.0";
    }

    private void rbStatic_CheckedChanged(object sender, EventArgs e)
    {
      // The address and mask boxes are editable only in static mode.
      this.ipAddress.Enabled = this.rbStatic.Checked;
      this.ipMask.Enabled = this.rbStatic.Checked;
    }

    private void TbFeatureCode_TextChanged(object sender, EventArgs e)
    {
      // Activate is enabled only while the code box is non-empty.
      this.butActivate.Enabled = !(this.tbFeatureCode.Text == "");
    }

    private void ButActivate_Click(object sender, EventArgs e)
    {
      if (!FeatureActivator.activate(this.DevDcr, this.tbFeatureCode.Text))
        MessageBox.Show(this.resmgr.GetString("strFeatureError"));
      else
        MessageBox.Show(this.resmgr.GetString("strFeatureSuccess"));
      // Cleared whatever the outcome, which also disables Activate through
      // TbFeatureCode_TextChanged.
      this.tbFeatureCode.Text = "";
    }

    private void ButSelect_Click(object sender, EventArgs e)
    {
      // Closing runs THCConfig_FormClosing, which disconnects and sets DialogResult.
      this.Close();
    }
  }
}
