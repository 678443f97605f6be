/*
 * Switches the editor's fields and labels between visible and hidden by process type and by the
 * state of enableCheckBox, and loads a process descriptor into the form. UpdateFieldVisibility
 * picks a layout for a process type. HandleExternalAxisChanged reapplies only the
 * checkbox-dependent part of that layout and flags the form as modified. SetDescriptor stores a
 * descriptor in currentProcess, displays it and resets the button states and hasChanges. All
 * showing and hiding goes through ShowControl and HideControl, and the checkbox state is read
 * through GetCheckBoxChecked.
 */
using System;
using System.Windows.Forms;

namespace ZennoRix.PlasmaProc
{
    public partial class PlasmaProcessEditor : Form
    {
        /// <summary>
        /// Applies the visibility layout for one process type. Controls not named in the chosen
        /// branch keep their earlier visibility, so the result can depend on earlier calls.
        /// </summary>
        private void UpdateFieldVisibility(ProcessType processType)
        {
            switch (processType)
            {
                // For OxyFuel the checkbox itself is shown, and its current state picks one of two
                // sub-layouts. Both sub-layouts leave fuelLabel, densityMax and flowRateMax as
                // they were.
                case ProcessType.OxyFuel:
                    ShowControl(enableCheckBox);
                    // When the box is checked, almost every field is hidden. Only durationValue
                    // and offsetLabel stay visible beside the checkbox.
                    if (GetCheckBoxChecked(enableCheckBox))
                    {
                        HideControl(densityNumeric);
                        HideControl(gasLabel);
                        HideControl(temperatureInput);
                        HideControl(densityLabel);
                        HideControl(densityMin);
                        HideControl(angleLabel);
                        HideControl(efficiencyNumeric);
                        HideControl(lossLabel);
                        HideControl(gasFlowMin);
                        HideControl(depthLabel);
                        HideControl(heightInput);
                        HideControl(currentLabel);
                        HideControl(currentInput);
                        HideControl(gapLabel);
                        HideControl(pressureMin);
                        HideControl(pressureLabel);
                        HideControl(speedLabel);
                        HideControl(inletTempNumeric);
                        HideControl(cuttingHeightInput);
                        HideControl(pitchLabel);
                        HideControl(altitudeNumeric);
                        HideControl(heatLabel);
                        ShowControl(durationValue);
                        ShowControl(offsetLabel);
                        HideControl(countInput);
                        HideControl(countLabel);
                        HideControl(pressureAverage);
                        HideControl(exitLabel);
                        HideControl(inletNumeric);
                        HideControl(machLabel);
                        HideControl(angleInput);
                        HideControl(nameLabel);
                        HideControl(exitNumeric);
                        HideControl(infoLabel);
                    }
                    else
                    {
                        // When the box is unchecked, the OxyFuel fields are shown, including
                        // temperatureLabel. The group from gasFlowMin through inletTempNumeric
                        // stays hidden, because only the Plasma layout shows it.
                        ShowControl(densityNumeric);
                        ShowControl(gasLabel);
                        ShowControl(temperatureInput);
                        ShowControl(densityLabel);
                        ShowControl(densityMin);
                        ShowControl(angleLabel);
                        ShowControl(efficiencyNumeric);
                        ShowControl(lossLabel);
                        HideControl(gasFlowMin);
                        HideControl(depthLabel);
                        HideControl(heightInput);
                        HideControl(currentLabel);
                        HideControl(currentInput);
                        HideControl(gapLabel);
                        HideControl(pressureMin);
                        HideControl(pressureLabel);
                        HideControl(speedLabel);
                        HideControl(inletTempNumeric);
                        ShowControl(cuttingHeightInput);
                        ShowControl(pitchLabel);
                        ShowControl(altitudeNumeric);
                        ShowControl(heatLabel);
                        ShowControl(temperatureLabel);
                        ShowControl(durationValue);
                        ShowControl(offsetLabel);
                        ShowControl(countInput);
                        ShowControl(countLabel);
                        ShowControl(pressureAverage);
                        ShowControl(exitLabel);
                        ShowControl(inletNumeric);
                        ShowControl(machLabel);
                        ShowControl(angleInput);
                        ShowControl(nameLabel);
                        ShowControl(exitNumeric);
                        ShowControl(infoLabel);
                    }
                    break;
                // Plasma and any value without its own case share one layout. A new enum member
                // added without a case therefore gets the Plasma fields.
                case ProcessType.Plasma:
                default:
                    ShowControl(fuelLabel);
                    ShowControl(densityMax);
                    ShowControl(altitudeNumeric);
                    ShowControl(heatLabel);
                    ShowControl(flowRateMax);
                    ShowControl(temperatureLabel);
                    ShowControl(cuttingHeightInput);
                    ShowControl(pitchLabel);
                    ShowControl(inletNumeric);
                    ShowControl(machLabel);
                    ShowControl(angleInput);
                    ShowControl(nameLabel);
                    ShowControl(exitNumeric);
                    ShowControl(infoLabel);
                    ShowControl(densityNumeric);
                    ShowControl(gasLabel);
                    ShowControl(temperatureInput);
                    ShowControl(densityLabel);
                    ShowControl(densityMin);
                    ShowControl(angleLabel);
                    ShowControl(efficiencyNumeric);
                    ShowControl(lossLabel);
                    // The checkbox and the fields tied to it are hidden here: durationValue,
                    // offsetLabel, countInput and countLabel. Under this layout the checkbox state
                    // has no visible effect.
                    HideControl(enableCheckBox);
                    HideControl(durationValue);
                    HideControl(offsetLabel);
                    HideControl(countInput);
                    HideControl(countLabel);
                    // This shows the Plasma-only group, which both OxyFuel sub-layouts hide.
                    ShowControl(gasFlowMin);
                    ShowControl(depthLabel);
                    ShowControl(heightInput);
                    ShowControl(currentLabel);
                    ShowControl(currentInput);
                    ShowControl(gapLabel);
                    ShowControl(pressureMin);
                    ShowControl(pressureLabel);
                    ShowControl(exitLabel);
                    ShowControl(pressureAverage);
                    ShowControl(speedLabel);
                    ShowControl(inletTempNumeric);
                    break;
            }
        }

        /// <summary>
        /// Event handler that reapplies only the checkbox-dependent fields. It does not touch the
        /// Plasma-only group or the checkbox itself, so it relies on UpdateFieldVisibility having
        /// already set those for the current process type.
        /// </summary>
        private void HandleExternalAxisChanged(object sender, EventArgs e)
        {
            // Hides the same fields as the OxyFuel checked branch, except for the Plasma-only
            // group. durationValue and offsetLabel are not shown here, so they keep their earlier
            // visibility.
            if (GetCheckBoxChecked(enableCheckBox))
            {
                HideControl(densityNumeric);
                HideControl(gasLabel);
                HideControl(temperatureInput);
                HideControl(densityLabel);
                HideControl(densityMin);
                HideControl(angleLabel);
                HideControl(efficiencyNumeric);
                HideControl(lossLabel);
                HideControl(altitudeNumeric);
                HideControl(heatLabel);
                HideControl(cuttingHeightInput);
                HideControl(pitchLabel);
                HideControl(countInput);
                HideControl(countLabel);
                HideControl(pressureAverage);
                HideControl(exitLabel);
                HideControl(inletNumeric);
                HideControl(machLabel);
                HideControl(angleInput);
                HideControl(nameLabel);
                HideControl(exitNumeric);
                HideControl(infoLabel);
            }
            else
            {
                // The unchecked branch also shows flowRateMax, temperatureLabel, durationValue and
                // offsetLabel, which the checked branch leaves untouched.
                ShowControl(densityNumeric);
                ShowControl(gasLabel);
                ShowControl(temperatureInput);
                ShowControl(densityLabel);
                ShowControl(densityMin);
                ShowControl(angleLabel);
                ShowControl(efficiencyNumeric);
                ShowControl(lossLabel);
                ShowControl(altitudeNumeric);
                ShowControl(heatLabel);
                ShowControl(flowRateMax);
                ShowControl(temperatureLabel);
                ShowControl(cuttingHeightInput);
                ShowControl(pitchLabel);
                ShowControl(durationValue);
                ShowControl(offsetLabel);
                ShowControl(countInput);
                ShowControl(countLabel);
                ShowControl(pressureAverage);
                ShowControl(exitLabel);
                ShowControl(inletNumeric);
                ShowControl(machLabel);
                ShowControl(angleInput);
                ShowControl(nameLabel);
                ShowControl(exitNumeric);
                ShowControl(infoLabel);
            }

            // Runs after the layout change in both branches, so toggling the checkbox counts as an
            // edit even when nothing else changed.
            MarkChanged();
        }

        /// <summary>
        /// Makes a descriptor the one being edited. A null argument is replaced by a new
        /// PlasmaProcessDescr, so this method never leaves currentProcess null.
        /// </summary>
        private void SetDescriptor(PlasmaProcessDescr descriptor)
        {
            if (descriptor != null)
            {
                currentProcess = descriptor;
            }
            else
            {
                currentProcess = new PlasmaProcessDescr();
            }

            // Displays the stored instance rather than the argument, so the null case still shows
            // the default descriptor.
            ShowProcess(currentProcess);
            // Action, delete and save are enabled only while processList has a selected item. The
            // selection is read separately for each of the three buttons.
            SetControlEnabled(actionButton, !(GetListSelectedItem(processList) == null));
            SetControlEnabled(deleteButton, !(GetListSelectedItem(processList) == null));
            SetControlEnabled(saveButton, !(GetListSelectedItem(processList) == null));
            // removeButton is always disabled after loading, whatever the selection.
            SetControlEnabled(removeButton, false);
            // Cleared last, after the descriptor is shown, so the editor starts in the unchanged
            // state for the newly loaded descriptor.
            hasChanges = false;
        }
    }
}
