using System.Collections.Generic;

namespace ZennoRix.PlasmaProc
{
    public partial class PlasmaProcessEditor
    {
        // control names (the resource keys of their layout), their tool tips, and the form's texts
        private static readonly Dictionary<int, string> objectsById = new Dictionary<int, string>
        {
            { 164, "DefaultProcessName" }, { 202, "Name" }, { 214, "ID" },
            { 222, "The technology file could not be saved." }, { 308, "Save failed" },
            { 346, "A process with this name already exists." }, { 424, " (copy)" },
            { 484, "Technology files (*.xml)|*.xml|All files (*.*)|*.*" }, { 632, "processList" },
            { 658, "processList.ToolTip" }, { 700, "addVariantButton" }, { 716, "addVariantButton.ToolTip" },
            { 748, "removeButton" }, { 766, "removeButton.ToolTip" }, { 800, "deleteButton" },
            { 822, "deleteButton.ToolTip" }, { 860, "offsetLabel" }, { 890, "offsetLabel.ToolTip" },
            { 936, "durationValue" }, { 966, "durationValue.ToolTip" }, { 1012, "actionButton" },
            { 1026, "actionButton.ToolTip" }, { 1056, "variantBox" }, { 1094, "variantBox.Items" },
            { 1144, "variantBox.Items1" }, { 1196, "variantBox.ToolTip" }, { 1250, "nameTextBox" },
            { 1270, "nameTextBox.ToolTip" }, { 1306, "nameLabel2" }, { 1326, "nameLabel2.ToolTip" },
            { 1362, "machLabel" }, { 1400, "machLabel.ToolTip" }, { 1454, "altitudeNumeric" },
            { 1486, "altitudeNumeric.ToolTip" }, { 1534, "flowRateMax" }, { 1564, "flowRateMax.ToolTip" },
            { 1610, "cuttingHeightInput" }, { 1636, "cuttingHeightInput.ToolTip" }, { 1678, "temperatureLabel" },
            { 1708, "temperatureLabel.ToolTip" }, { 1754, "heatLabel" }, { 1786, "heatLabel.ToolTip" },
            { 1834, "pitchLabel" }, { 1860, "pitchLabel.ToolTip" }, { 1902, "fuelLabel" },
            { 1924, "fuelLabel.ToolTip" }, { 1962, "commentLabel" }, { 1978, "commentLabel.ToolTip" },
            { 2010, "commentTextBox" }, { 2026, "commentTextBox.ToolTip" }, { 2058, "unitLabel" },
            { 2094, "unitLabel.ToolTip" }, { 2146, "typeBox" }, { 2182, "typeBox.ToolTip" },
            { 2234, "clearButton" }, { 2256, "clearButton.ToolTip" }, { 2294, "saveButton" },
            { 2316, "saveButton.ToolTip" }, { 2354, "nameLabel" }, { 2382, "nameLabel.ToolTip" },
            { 2426, "pressureMin" }, { 2454, "pressureMin.ToolTip" }, { 2498, "pressureLabel" },
            { 2526, "pressureLabel.ToolTip" }, { 2570, "heightInput" }, { 2590, "heightInput.ToolTip" },
            { 2626, "temperatureInput" }, { 2654, "temperatureInput.ToolTip" }, { 2698, "densityNumeric" },
            { 2722, "densityNumeric.ToolTip" }, { 2762, "currentInput" }, { 2786, "currentInput.ToolTip" },
            { 2826, "densityLabel" }, { 2854, "densityLabel.ToolTip" }, { 2898, "gasLabel" },
            { 2922, "gasLabel.ToolTip" }, { 2962, "gasFlowMin" }, { 2990, "gasFlowMin.ToolTip" },
            { 3034, "currentLabel" }, { 3054, "currentLabel.ToolTip" }, { 3090, "gapLabel" },
            { 3114, "gapLabel.ToolTip" }, { 3154, "depthLabel" }, { 3182, "depthLabel.ToolTip" },
            { 3226, "infoLabel" }, { 3252, "infoLabel.ToolTip" }, { 3294, "enableCheckBox" },
            { 3312, "enableCheckBox.ToolTip" }, { 3346, "densityMin" }, { 3374, "densityMin.ToolTip" },
            { 3418, "efficiencyNumeric" }, { 3446, "efficiencyNumeric.ToolTip" }, { 3490, "angleLabel" },
            { 3518, "angleLabel.ToolTip" }, { 3562, "lossLabel" }, { 3590, "lossLabel.ToolTip" },
            { 3634, "exitNumeric" }, { 3660, "exitNumeric.ToolTip" }, { 3702, "angleInput" },
            { 3730, "angleInput.ToolTip" }, { 3774, "inletNumeric" }, { 3804, "inletNumeric.ToolTip" },
            { 3850, "densityMax" }, { 3872, "densityMax.ToolTip" }, { 3910, "pressureAverage" },
            { 3940, "pressureAverage.ToolTip" }, { 3986, "exitLabel" }, { 4016, "exitLabel.ToolTip" },
            { 4062, "inletTempNumeric" }, { 4098, "inletTempNumeric.ToolTip" }, { 4150, "speedLabel" },
            { 4186, "speedLabel.ToolTip" }, { 4238, "countInput" }, { 4272, "countInput.ToolTip" },
            { 4322, "countLabel" }, { 4356, "countLabel.ToolTip" }, { 4406, "variantLabel" },
            { 4444, "variantLabel.ToolTip" }, { 4498, "optionsGroupBox" }, { 4530, "optionsGroupBox.ToolTip" },
            { 4578, "$this" }, { 4592, "PlasmaProcessEditor" }, { 4634, "$this.ToolTip" }
        };

        /// <summary>
        /// Looks up a string by its numeric key. Some values are resource keys (164 is passed to
        /// resources.GetString). Some are member names for list binding (202 "Name", 214 "ID").
        /// Others are literal message text shown as is (222, 308, 346). Dialog filters and the
        /// layout's control names and tool-tip keys are stored here too.
        /// </summary>
        private static string GetObjectById(int id)
        {
            // The dictionary indexer throws KeyNotFoundException for a key not in the table, so
            // every id passed in must be one of the entries above.
            return objectsById[id];
        }
    }
}
