/*
 * Manages the editor's process list and its file dialogs. Removing a process drops it from both
 * the list box and the descriptions collection, then keeps a nearby item selected. Save and load
 * each show their dialog on a separate STA thread. Save blocks the caller until the dialog closes,
 * while load returns at once and passes the chosen path back to the list's thread before LoadFile
 * runs.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace ZennoRix.PlasmaProc
{
  public partial class PlasmaProcessEditor : Form
  {
    private void RemoveSelectedProcess(object sender, EventArgs e)
    {
      if (processList.SelectedItem == null)
      {
        return;
      }
      int index = processList.SelectedIndex;
      PlasmaProcessDescr selected = processList.SelectedItem as PlasmaProcessDescr;
      // Only the first description with a matching ID is removed, and breaking right after Remove
      // stops enumerating the collection that was just changed.
      foreach (PlasmaProcessDescr descr in descriptions)
      {
        if (descr.ID != selected.ID)
        {
          continue;
        }
        descriptions.Remove(descr);
        break;
      }
      processList.Items.Remove(processList.SelectedItem);
      // Keeps the selection at the same position, stepping back one when the last item was
      // removed: with 3 items and index 2 removed, the count becomes 2 and index becomes 1.
      // Removing the only item gives -1, so nothing is selected.
      if (index >= processList.Items.Count)
      {
        index--;
      }

      if (index < 0)
      {
        return;
      }
      processList.SelectedIndex = index;
    }

    private void HandleSelectClick(object sender, EventArgs e)
    {
      RefreshSelection();
    }

    private void RefreshSelection()
    {
      actionButton.Focus();
      if (processList.SelectedItem != null)
      {
        selectedDescriptor = processList.SelectedItem as PlasmaProcessDescr;
        // pendingId changes only when an item is selected; clearing the selection leaves its
        // previous value.
        pendingId = selectedDescriptor.ID;
      }
      else
      {
        selectedDescriptor = null;
      }

      Refresh();
    }

    private void SaveProcessesToFile()
    {
      SaveFileDialog dialog = new SaveFileDialog();
      dialog.Filter = GetObjectById(484);
      dialog.FilterIndex = 1;
      if (dialog.ShowDialog() != DialogResult.OK)
      {
        return;
      }

      SaveFile(dialog.FileName);
    }

    private void StartSaveDialog(object sender, EventArgs e)
    {
      Thread thread = new Thread(SaveProcessesToFile);
      // File dialogs need a single-threaded apartment, so each dialog runs on its own STA thread.
      thread.SetApartmentState(ApartmentState.STA);
      thread.Start();
      // Join blocks the calling thread until the user closes the save dialog.
      thread.Join();
    }

    private void LoadProcessesFromFile()
    {
      OpenFileDialog dialog = new OpenFileDialog();
      dialog.Filter = GetObjectById(484);
      dialog.FilterIndex = 1;
      dialog.Multiselect = false;
      if (dialog.ShowDialog() != DialogResult.OK)
      {
        return;
      }

      // LoadFile is invoked on the list's thread because this method runs on the dialog thread.
      if (processList.InvokeRequired)
      {
        processList.Invoke(new FileHandler(LoadFile), new object[] { dialog.FileName });
      }
      else
      {
        LoadFile(dialog.FileName);
      }
    }

    private void StartLoadDialog(object sender, EventArgs e)
    {
      Thread thread = new Thread(LoadProcessesFromFile);
      thread.SetApartmentState(ApartmentState.STA);
      thread.Start();
    }

    private void InitializeResources(System.Reflection.Assembly assembly)
    {
      try
      {
        System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentUICulture;
        resources = new System.Resources.ResourceManager("ZennoRix.PlasmaProc.PlasmaProcessEditor", assembly);
        // Reading the icon checks that the given assembly holds these resources. Any exception
        // switches to this form's own assembly.
        resources.GetObject("$this.Icon", culture);
      }
      catch
      {
        resources = new System.Resources.ResourceManager("ZennoRix.PlasmaProc.PlasmaProcessEditor", typeof(PlasmaProcessEditor).Assembly);
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }
  }
}
