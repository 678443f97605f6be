/*
 * Edits a list of plasma-cutting process descriptions in a form, keeping the process list, the
 * descriptions collection and the input controls in step. New entries take ids from a counter on
 * the XML operations object, and a suffix is appended to their names until they are unique. On
 * load and on each activation, a pending ScreensetProcess is either added as a new entry or merged
 * into an existing one with the same name. Applying rebuilds currentProcess from the controls and
 * copies it into the selected list item and into the description with the same id. Closing may
 * prompt to save, then writes the file unless the user declined or cancelled.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace ZennoRix.PlasmaProc
{
    public partial class PlasmaProcessEditor : Form
    {
        /// <summary>
        /// Returns false, leaving the change flag set, when there is no current process or
        /// SetUniqueName fails. CopyDescrFrom takes the target first and the source second, as in
        /// AddProcess.
        /// </summary>
        private bool SynchronizeProcesses()
        {
            if (currentProcess == null)
            {
                return false;
            }
            // CreateDefaultProcess returns a fresh object, so the id is kept aside and put back on
            // it.
            int processId = GetDescrId(currentProcess);
            currentProcess = CreateDefaultProcess();
            SetDescrId(currentProcess, processId);
            if (!SetUniqueName())
            {
                return false;
            }
            if (GetListSelectedItem(processList) != null)
            {
                PlasmaProcessDescr selected = GetListSelectedItem(processList) as PlasmaProcessDescr;
                CopyDescrFrom(selected, currentProcess);
                // Writes the selected item back into its own slot of the list.
                SetListItemAt(GetListItems(processList), GetSelectedIndex(processList), GetListItemAt(GetListItems(processList), GetSelectedIndex(processList)));
                // The list item and the descriptions entry are separate objects matched by id, so
                // both get the copy.
                foreach (PlasmaProcessDescr Proc in descriptions)
                {
                    if (GetDescrId(Proc) != GetDescrId(selected))
                    {
                        continue;
                    }
                    CopyDescrFrom(Proc, selected);
                    break;
                }
            }
            // The change state is cleared only after a successful apply.
            SetControlEnabled(removeButton, false);
            hasChanges = false;
            return true;
        }

        #region Методы
        private void HandleFormLoad(object sender, EventArgs e)
        {
            LoadFile(fileName);
            RefreshScreenset();
        }

        private void HandleFormActivated(object sender, EventArgs e)
        {
            RefreshScreenset();
        }
        #endregion

        /// <summary>
        /// An id above -1 makes the pending screenset a new entry; otherwise it is matched to an
        /// existing entry by name. Clearing it at the end keeps later activations from applying it
        /// again.
        /// </summary>
        private void RefreshScreenset()
        {
            if (ScreensetProcess == null)
            {
                return;
            }
            ShowProcess(ScreensetProcess);
            if (GetDescrId(ScreensetProcess) > -1)
            {
                AddProcess(true);
            }
            else
            {
                SelectScreensetProcess();
            }
            ScreensetProcess = null;
        }

        /// <summary>
        /// With copyScreenset the new entry copies ScreensetProcess; otherwise it is built from the
        /// controls.
        /// </summary>
        private void AddProcess(bool copyScreenset)
        {
            PlasmaProcessDescr Process;
            if (copyScreenset)
            {
                Process = new PlasmaProcessDescr();
                CopyDescrFrom(Process, ScreensetProcess);
            }
            else
            {
                Process = CreateDefaultProcess();
            }
            object xmlOperations = GetXmlOperationsInstance();
            // The entry takes the counter's current value and the counter is bumped. For example,
            // a counter of 7 gives id 7 and leaves 8.
            int newId = GetXmlOperationsId(xmlOperations);
            SetXmlOperationsId(xmlOperations, newId + 1);
            SetDescrId(Process, newId);
            // pendingId lets the closing handler find this entry in the list again.
            pendingId = GetDescrId(Process);
            // The suffix is appended again on each pass until the name matches no existing
            // description.
            while (ContainsName((string)GetDescrName(Process)))
            {
                SetDescrName(Process, ConcatStrings(GetDescrName(Process), GetObjectById(424)));
            }
            AddListItem(GetListItems(processList), Process);
            SetListSelectedItem(processList, Process);
            descriptions.Add(Process);
        }

        /// <summary>
        /// If any control read throws, the partly filled object is still returned. It keeps the
        /// values set before the failure and defaults for the rest.
        /// </summary>
        private PlasmaProcessDescr CreateDefaultProcess()
        {
            PlasmaProcessDescr Process = new PlasmaProcessDescr();
            try
            {
                SetDescrName(Process, GetControlText(commentTextBox));
                // The selected index of typeBox is used directly as the ProcessType value. An
                // index of -1 (nothing selected) becomes 255 under the default unchecked
                // conversion.
                SetDescrProcessType(Process, (ProcessType)(byte)GetSelectedIndex(typeBox));
                SetTipHeight(Process, ConvertDecimalToDouble(GetNumericValue(exitNumeric)));
                SetPlungeFeed(Process, ConvertDecimalToDouble(GetNumericValue(angleInput)));
                SetFeedRate(Process, ConvertDecimalToDouble(GetNumericValue(densityMax)));
                SetProbingDistance(Process, ConvertDecimalToDouble(GetNumericValue(inletNumeric)));
                SetPierceHeight(Process, ConvertDecimalToDouble(GetNumericValue(altitudeNumeric)));
                SetPierceDelay(Process, ConvertDecimalToDouble(GetNumericValue(flowRateMax)));
                SetJumpHeight(Process, ConvertDecimalToDouble(GetNumericValue(heightInput)));
                SetCuttingHeight(Process, ConvertDecimalToDouble(GetNumericValue(cuttingHeightInput)));
                SetCuttingVoltage(Process, ConvertDecimalToDouble(GetNumericValue(gasFlowMin)));
                SetSafetyVoltDiff(Process, ConvertDecimalToDouble(GetNumericValue(pressureMin)));
                SetArcOkDelayAfter(Process, ConvertDecimalToDouble(GetNumericValue(currentInput)));
                // THC speed and minimum feed are stored as integers, while the other numeric
                // fields are stored as doubles.
                SetThcSpeed(Process, ConvertDecimalToInt(GetNumericValue(densityNumeric)));
                SetRegFeedMin(Process, ConvertDecimalToInt(GetNumericValue(temperatureInput)));
                SetHasExternalAxisZ(Process, GetCheckBoxChecked(enableCheckBox));
                SetPreheatTime(Process, ConvertDecimalToDouble(GetNumericValue(durationValue)));
                SetPreheatHeight(Process, ConvertDecimalToDouble(GetNumericValue(countInput)));
                SetRegLowerLimit(Process, ConvertDecimalToDouble(GetNumericValue(densityMin)));
                SetRegUpperLimit(Process, ConvertDecimalToDouble(GetNumericValue(efficiencyNumeric)));
                SetMovesHeight(Process, ConvertDecimalToDouble(GetNumericValue(pressureAverage)));
                SetVoltageDivider(Process, ConvertDecimalToDouble(GetNumericValue(inletTempNumeric)));
                return Process;
            }
            catch
            {
                return Process;
            }
        }

        /// <summary>
        /// Matches the screenset to a description by name. On a match the screenset takes that id,
        /// and its values overwrite the description and the list item with the same id; that item
        /// is then selected and made current. Without a match the screenset is added as a new
        /// entry.
        /// </summary>
        private void SelectScreensetProcess()
        {
            bool found;
            int foundId;
            // currentProcess stays an empty description if no list item carries the found id.
            currentProcess = new PlasmaProcessDescr();
            found = false;
            // -1 means no description matched the name.
            foundId = -1;
            foreach (PlasmaProcessDescr Proc in descriptions)
            {
                if (!StringEquals(GetDescrName(Proc), GetDescrName(ScreensetProcess)))
                {
                    continue;
                }
                SetDescrId(ScreensetProcess, GetDescrId(Proc));
                foundId = GetDescrId(Proc);
                pendingId = GetDescrId(Proc);
                CopyDescrFrom(Proc, ScreensetProcess);
                found = true;
                break;
            }
            if (foundId > -1)
            {
                foreach (PlasmaProcessDescr Proc in (IEnumerable)GetListItems(processList))
                {
                    if (GetDescrId(Proc) != foundId)
                    {
                        continue;
                    }
                    CopyDescrFrom(Proc, ScreensetProcess);
                    SetListSelectedItem(processList, Proc);
                    currentProcess = Proc;
                    break;
                }
            }
            if (!found)
            {
                AddProcess(true);
            }
        }

        private void HandleProcessListDoubleClick(object sender, EventArgs e)
        {
            // A double click with nothing selected does nothing.
            if (GetListSelectedItem(processList) != null)
            {
                RefreshSelection();
            }
        }

        private void HandleFormClosing(object sender, FormClosingEventArgs e)
        {
            bool saveOnClose;
            DialogResult Result;
            saveOnClose = true;
            // The prompt appears only when there are unsaved changes and a list item is selected.
            if (hasChanges && GetListSelectedItem(processList) != null)
            {
                Result = ShowMessageBox(GetResourceString(resources, "SaveCurrentConfigPr"), GetResourceString(resources, "SaveCurrentConfig"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (Result == DialogResult.Cancel)
                {
                    e.Cancel = true;
                }
                else if (Result == DialogResult.Yes)
                {
                    // If applying fails, the handlers are detached and the form stays open.
                    if (!SynchronizeProcesses())
                    {
                        UnsubscribeChangeHandlers();
                        e.Cancel = true;
                    }
                }
                else if (Result == DialogResult.No)
                {
                    // Choosing No skips saving; selectedDescriptor is cleared below.
                    UnsubscribeChangeHandlers();
                    saveOnClose = false;
                }
            }
            if (!e.Cancel && saveOnClose)
            {
                // int.MinValue means no id is pending. The loop has no break, so if several items
                // carry that id the last one wins.
                if (selectedDescriptor == null && pendingId != int.MinValue)
                {
                    foreach (PlasmaProcessDescr Proc in (IEnumerable)GetListItems(processList))
                    {
                        if (GetDescrId(Proc) != pendingId)
                        {
                            continue;
                        }
                        selectedDescriptor = Proc;
                    }
                }
                SaveFile(fileName);
            }
            else
            {
                // Reached when closing is cancelled or saving was declined.
                selectedDescriptor = null;
            }
        }

        #region Методы
        /// <summary>
        /// Any edit marks the form changed. A change in typeBox also shows or hides fields to suit
        /// the process type of the selected variant.
        /// </summary>
        private void HandleFieldChanged(object sender, EventArgs e)
        {
            ComboBox TempCombo = sender as ComboBox;
            if (TempCombo != null && TempCombo == typeBox)
            {
                UpdateFieldVisibility(GetVariantProcessType((ProcessVariant)GetComboSelectedItem(TempCombo)));
            }
            MarkChanged();
        }

        private void HandleApplyClick(object sender, EventArgs e)
        {
            SynchronizeProcesses();
        }

        private void HandleNewClick(object sender, EventArgs e)
        {
            AddProcess(false);
        }
        #endregion

        /// <summary>
        /// Linear scan that stops at the first equal name; an empty descriptions collection gives
        /// false.
        /// </summary>
        private bool ContainsName(string name)
        {
            bool Found = false;
            foreach (PlasmaProcessDescr Proc in descriptions)
            {
                if (!StringEquals(GetDescrName(Proc), name))
                {
                    continue;
                }
                Found = true;
                break;
            }
            return Found;
        }

        /// <summary>
        /// Change handlers are detached while SetDescriptor fills the controls from the clicked
        /// item, so loading it does not count as an edit. They are attached again afterwards.
        /// </summary>
        private void HandleProcessListClick(object sender, EventArgs e)
        {
            PlasmaProcessDescr Process;
            UnsubscribeChangeHandlers();
            Process = GetListSelectedItem(processList) as PlasmaProcessDescr;
            SetDescriptor(Process);
            SubscribeChangeHandlers();
        }
    }
}
