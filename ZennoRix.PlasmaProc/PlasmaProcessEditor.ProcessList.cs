/*
 * Event handlers and helpers of the plasma process editor form that load, save, filter, display
 * and rename process descriptors. LoadFile fills the shared descriptions list and processList from
 * XML, and RefreshProcessList rebuilds processList from that list using the variant filter. Both
 * try to reselect the entry whose name equals lastProcessName. SetDescriptor receives the chosen
 * entry, or a fresh descriptor when the filter leaves nothing. SetUniqueName and SaveFile write
 * edits back through currentProcess and the XML writer.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ZennoRix.PlasmaProc
{
   public partial class PlasmaProcessEditor : System.Windows.Forms.Form
   {
      private void RefreshProcessList(object sender, EventArgs e)
      {
         processList.Items.Clear();

         foreach (PlasmaProcessDescr pd in descriptions)
         {
            // Selecting the last variantBox entry shows every descriptor; any other entry keeps
            // only descriptors whose process type matches that variant.
            if (variantBox.SelectedIndex != variantBox.Items.Count - 1
               && GetVariantProcessType(variantBox.SelectedItem as ProcessVariant) != GetDescrProcessType(pd))
               continue;

            processList.Items.Add(pd);
         }

         if (processList.Items.Count > 0)
         {
            // The first item is the fallback when no entry is named lastProcessName; the loop
            // below stops at the first name match.
            processList.SelectedIndex = 0;

            if (lastProcessName != null)
            {
               foreach (PlasmaProcessDescr pd in processList.Items)
               {
                  if (!string.Equals(GetDescrName(pd), lastProcessName))
                     continue;

                  processList.SelectedItem = pd;
                  break;
               }
            }

            SetDescriptor(processList.SelectedItem as PlasmaProcessDescr);
         }
         else
         {
            currentProcess = new PlasmaProcessDescr();
            SetDescrName(currentProcess, resources.GetString(GetObjectById(164)));

            object xmlOps = GetXmlOperationsInstance();
            // The next id is read from the shared XML operations counter and then incremented, so
            // each new descriptor gets a distinct id.
            int id = GetXmlOperationsId(xmlOps);
            SetXmlOperationsId(xmlOps, id + 1);
            SetDescrId(currentProcess, id);

            SetDescrProcessType(currentProcess, ProcessType.Plasma);

            // Copies the process type of every typeBox variant that matches the selected filter
            // variant, replacing the Plasma default set just above.
            foreach (ProcessVariant v in typeBox.Items)
            {
               if (GetVariantProcessType(v) != GetVariantProcessType((ProcessVariant)variantBox.SelectedItem))
                  continue;

               SetDescrProcessType(currentProcess, GetVariantProcessType(v));
            }

            SetDescriptor(currentProcess);
         }
      }

      private void LoadFile(string fileName)
      {
         // The editor is cleared before reading, so a null name or a failed read leaves no stale
         // descriptor on screen.
         SetDescriptor(null);

         PlasmaProcessDescr selected = null;

         processList.Items.Clear();

         if (fileName == null)
            return;

         try
         {
            descriptions = ((XMLOperations)GetXmlOperationsInstance()).ReadXml(fileName);
            if (descriptions == null)
            { descriptions = new List<PlasmaProcessDescr>(); }
         }
         catch (Exception ex)
         {
            MessageBox.Show(ex.Message, fileName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            // Only the form's fileName field is reset here, not the parameter; the editor
            // continues with an empty list.
            this.fileName = null;
            descriptions = new List<PlasmaProcessDescr>();
         }

         foreach (PlasmaProcessDescr pd in descriptions)
         {
            // double.MinValue marks a limit absent from the file, and it is replaced with the
            // machine THC bound. For example, a missing lower limit becomes MachTHCMin.
            if (GetRegLowerLimit(pd) == double.MinValue)
            {
               SetRegLowerLimit(pd, MachTHCMin);
            }

            if (GetRegUpperLimit(pd) == double.MinValue)
            {
               SetRegUpperLimit(pd, MachTHCMax);
            }

            processList.Items.Add(pd);
         }

         if (processList.Items.Count > 0)
         {
            processList.SelectedItem = processList.Items[0];
         }

         processList.DisplayMember = GetObjectById(202);
         processList.ValueMember = GetObjectById(214);

         // Unlike RefreshProcessList, this loop does not stop at the first match, so the last
         // descriptor with that name is the one selected.
         if (lastProcessName != null)
         {
            foreach (PlasmaProcessDescr pd in processList.Items)
            {
               if (!string.Equals(GetDescrName(pd), lastProcessName))
                  continue;

               selected = pd;
            }
         }

         if (selected == null)
            return;

         try
         {
            // Any exception from selecting the remembered entry is discarded, which leaves the
            // first item selected.
            processList.SelectedItem = selected;
         }
         catch
         {
         }
      }

      private void SaveFile(string fileName)
      {
         try
         {
            ((XMLOperations)GetXmlOperationsInstance()).WriteXml(fileName, descriptions);
         }
         catch
         {
            // Any write exception is reported with a fixed message instead of its own text, and
            // the in-memory list is left unchanged.
            MessageBox.Show(GetObjectById(222), GetObjectById(308), MessageBoxButtons.OK, MessageBoxIcon.Hand);
         }
      }

      private void MarkChanged()
      {
         hasChanges = true;
         // Removal is allowed only while a list entry is selected.
         removeButton.Enabled = (processList.SelectedItem != null);
      }

      private bool SetUniqueName()
      {
         bool result = true;

         // Another descriptor with the same name counts as a clash, but the current process
         // matched by id does not. A message is shown for each clash.
         foreach (PlasmaProcessDescr pd in descriptions)
         {
            if (!string.Equals(GetDescrName(pd), commentTextBox.Text))
               continue;

            if (GetDescrId(pd) == GetDescrId(currentProcess))
               continue;

            commentTextBox.Focus();
            commentTextBox.SelectAll();
            MessageBox.Show(GetObjectById(346));

            result = false;
         }

         // On any clash the name of currentProcess is left unchanged and the caller gets false.
         if (!result)
            return false;

         SetDescrName(currentProcess, commentTextBox.Text);
         return true;
      }

      private void ShowProcess(PlasmaProcessDescr pd)
      {
         if (pd == null)
            return;

         commentTextBox.Text = (string)GetDescrName(pd);

         foreach (ProcessVariant v in typeBox.Items)
         {
            if (GetVariantProcessType(v) != GetDescrProcessType(pd))
               continue;

            typeBox.SelectedItem = v;
            break;
         }

         // NumericUpDown.Value throws when a value falls outside Minimum..Maximum, so these fields
         // rely on the stored values being in range.
         exitNumeric.Value = (decimal)GetTipHeight(pd);
         densityMax.Value = (decimal)GetFeedRate(pd);
         angleInput.Value = (decimal)GetPlungeFeed(pd);
         inletNumeric.Value = (decimal)GetProbingDistance(pd);
         flowRateMax.Value = (decimal)GetPierceDelay(pd);
         altitudeNumeric.Value = (decimal)GetPierceHeight(pd);
         heightInput.Value = (decimal)GetJumpHeight(pd);
         cuttingHeightInput.Value = (decimal)GetCuttingHeight(pd);
         gasFlowMin.Value = (decimal)GetCuttingVoltage(pd);
         pressureMin.Value = (decimal)GetSafetyVoltDiff(pd);
         currentInput.Value = (decimal)GetArcOkDelayAfter(pd);

         // For these three fields an out-of-range or unconvertible value falls back to the
         // control's minimum instead of aborting the display.
         try { densityNumeric.Value = (decimal)GetThcSpeed(pd); }
         catch { densityNumeric.Value = densityNumeric.Minimum; }

         try { temperatureInput.Value = (decimal)GetRegFeedMin(pd); }
         catch { temperatureInput.Value = temperatureInput.Minimum; }

         try { pressureAverage.Value = (decimal)GetMovesHeight(pd); }
         catch { pressureAverage.Value = pressureAverage.Minimum; }

         durationValue.Value = (decimal)GetPreheatTime(pd);
         countInput.Value = (decimal)GetPreheatHeight(pd);
         enableCheckBox.Checked = GetHasExternalAxisZ(pd);
         densityMin.Value = (decimal)GetRegLowerLimit(pd);
         efficiencyNumeric.Value = (decimal)GetRegUpperLimit(pd);
         inletTempNumeric.Value = (decimal)GetVoltageDivider(pd);

         // Runs last so that field visibility follows the descriptor's process type once every
         // value is loaded.
         UpdateFieldVisibility(GetDescrProcessType(pd));
      }
   }

}
