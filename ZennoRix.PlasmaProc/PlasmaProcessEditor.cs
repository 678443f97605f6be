/*
 * A Windows Forms editor for plasma and oxy-fuel process descriptors. The constructor builds three
 * process variants, binds them to the variant filter box and copies them into the type box. It
 * then attaches the field-change handlers through SubscribeChangeHandlers, and
 * UnsubscribeChangeHandlers detaches exactly the same set, so the two should be called in pairs.
 * Pressing Enter in an input control selects its text and is not passed on. Typing in the name box
 * rebuilds the process list from the descriptions field, keeping only entries whose text contains
 * the typed name.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ZennoRix.Tools;
using System.Resources;

namespace ZennoRix.PlasmaProc
{
    public partial class PlasmaProcessEditor : Form {
        #region Fields

        /// <summary>
        /// Built in the constructor from the calling assembly, this form's assembly and the form
        /// type, before InitializeResources runs.
        /// </summary>
        CustomComponentRM componentResources;
        /// <summary>
        /// Read by the constructor through GetString for the variant names, so it must be set by
        /// InitializeResources before that point or those calls throw NullReferenceException.
        /// </summary>
        ResourceManager resources;

        PlasmaProcessDescr screensetProcess;
        PlasmaProcessDescr currentProcess;
        PlasmaProcessDescr selectedDescriptor;

        /// <summary>
        /// Filled in the fixed order Plasma, OxyFuel, All; the code relies on All being the last
        /// entry both for the filter box default and for trimming the type box.
        /// </summary>
        List<ProcessVariant> processVariants;
        /// <summary>
        /// Master list that FilterProcessesByName copies from; processList only ever shows a subset
        /// of it in the same order.
        /// </summary>
        List<PlasmaProcessDescr> descriptions;

        /// <summary>
        /// Starts at int.MinValue in the constructor.
        /// </summary>
        int pendingId;
        string fileName;
        string lastProcessName;
        bool hasChanges;

        /// <summary>
        /// Exposed through MachTHCMax; the setters store any value without range checks.
        /// </summary>
        double machTHCMax;
        double machTHCMin;

        IContainer components;
        ListBox processList;
        Button addVariantButton;
        Button removeButton;
        Button deleteButton;
        ToolTip toolTip;
        Button actionButton;
        Button clearButton;
        Button closeButton;
        Button saveButton;
        ComboBox variantBox;
        Label variantLabel;
        TextBox nameTextBox;
        Label nameLabel2;
        Label machLabel;
        Label nameLabel;
        NumericUpDown pressureMin;
        Label pressureLabel;
        NumericUpDown heightInput;
        NumericUpDown altitudeNumeric;
        NumericUpDown temperatureInput;
        NumericUpDown densityNumeric;
        NumericUpDown flowRateMax;
        NumericUpDown cuttingHeightInput;
        NumericUpDown currentInput;
        Label temperatureLabel;
        Label densityLabel;
        Label heatLabel;
        Label gasLabel;
        NumericUpDown gasFlowMin;
        Label currentLabel;
        Label pitchLabel;
        Label fuelLabel;
        Label gapLabel;
        Label depthLabel;
        Label infoLabel;
        Label commentLabel;
        TextBox commentTextBox;
        GroupBox optionsGroupBox;
        Label offsetLabel;
        NumericUpDown durationValue;
        CheckBox enableCheckBox;
        Label unitLabel;
        ComboBox typeBox;
        Label angleLabel;
        NumericUpDown efficiencyNumeric;
        NumericUpDown densityMin;
        Label lossLabel;
        NumericUpDown densityMax;
        NumericUpDown inletNumeric;
        NumericUpDown angleInput;
        NumericUpDown exitNumeric;
        NumericUpDown inletTempNumeric;
        Label exitLabel;
        NumericUpDown pressureAverage;
        Label speedLabel;
        NumericUpDown countInput;
        Label countLabel;

        #endregion
        
        #region Properties

        /// <summary>
        /// The constructor resets this to null after the controls are created.
        /// </summary>
        public PlasmaProcessDescr ScreensetProcess { 
            get { return screensetProcess; } 
            set { screensetProcess = value; } 
        }
        public PlasmaProcessDescr SelectedDescriptor { get { return selectedDescriptor; } }

        public double MachTHCMin { get { return machTHCMin; } set { machTHCMin = value; } }
        public double MachTHCMax { get { return machTHCMax; } set { machTHCMax = value; } }

        #endregion

        #region Constructor and Destructor
        /// <summary>
        /// Order matters: both lists exist before the designer code runs, resources are loaded
        /// before GetString is used, and the handlers are attached only after every control has its
        /// initial contents.
        /// </summary>
        public PlasmaProcessEditor(string a_filename, string a_lastproc, Assembly callingAssembly) {
            processVariants = new List<ProcessVariant>();
            descriptions = new List<PlasmaProcessDescr>();
            pendingId = int.MinValue;
            componentResources = new CustomComponentRM(callingAssembly, 
                        typeof(PlasmaProcessEditor).Assembly, 
                        typeof(PlasmaProcessEditor));
            InitializeResources(callingAssembly);
            InitializeComponent();
            ScreensetProcess = null;
            fileName = a_filename;
            lastProcessName = a_lastproc;
            // Index 0 is Plasma, 1 is OxyFuel and 2 is All.
            processVariants.Add(new ProcessVariant(ProcessType.Plasma, resources.GetString("VARPLASMA")));
            processVariants.Add(new ProcessVariant(ProcessType.OxyFuel, resources.GetString("VAROXYFUEL")));
            processVariants.Add(new ProcessVariant(ProcessType.All, resources.GetString("VARALL")));
            variantBox.DataSource = processVariants;
            variantBox.DisplayMember = "TypeName";
            // With three variants this selects index 3 - 1 = 2, the All entry, so the list starts
            // unfiltered.
            variantBox.SelectedIndex = variantBox.Items.Count - 1;
            // SelectionChangeCommitted fires only when the user commits a choice, so the
            // programmatic selection above and the one in FilterProcessesByName do not call
            // RefreshProcessList.
            variantBox.SelectionChangeCommitted += new EventHandler(RefreshProcessList);
            typeBox.Items.Clear();
            // The type box gets the same ProcessVariant objects as items rather than a shared
            // DataSource, so its selection is independent of the filter box.
            foreach (ProcessVariant pv in processVariants) {
                typeBox.Items.Add(pv);
            }
            typeBox.DisplayMember = "TypeName";
            // Drops the trailing All entry, leaving Plasma and OxyFuel as the only types a process
            // can be given.
            typeBox.Items.RemoveAt(typeBox.Items.Count - 1);
            // Attached last so the setup steps above do not raise change notifications.
            SubscribeChangeHandlers();
        }
        #endregion
        #region Method
        /// <summary>
        /// Mirrors SubscribeChangeHandlers handler for handler; removing a delegate that is not
        /// attached does nothing, but subscribing twice without this call would run each handler
        /// twice per event.
        /// </summary>
        private void UnsubscribeChangeHandlers() {
            gasFlowMin.ValueChanged -= 
                HandleFieldChanged;
            densityMin.ValueChanged -= 
                HandleFieldChanged;
            cuttingHeightInput.ValueChanged -= 
                HandleFieldChanged;
            currentInput.ValueChanged -= 
                HandleFieldChanged;
            inletNumeric.ValueChanged -= 
                HandleFieldChanged;
            countInput.ValueChanged -= 
                HandleFieldChanged;
            flowRateMax.ValueChanged -= 
                HandleFieldChanged;
            densityNumeric.ValueChanged -= 
                HandleFieldChanged;
            heightInput.ValueChanged -= 
                HandleFieldChanged;
            pressureMin.ValueChanged -= 
                HandleFieldChanged;
            altitudeNumeric.ValueChanged -= 
                HandleFieldChanged;
            temperatureInput.ValueChanged -= 
                HandleFieldChanged;
            exitNumeric.ValueChanged -= 
                HandleFieldChanged;
            durationValue.ValueChanged -= 
                HandleFieldChanged;
            angleInput.ValueChanged -= 
                HandleFieldChanged;
            pressureAverage.ValueChanged -= 
                HandleFieldChanged;
            efficiencyNumeric.ValueChanged -= 
                HandleFieldChanged;
            inletTempNumeric.ValueChanged -= 
                HandleFieldChanged;
            densityMax.ValueChanged -= 
                HandleFieldChanged;
            // The checkbox has its own handler instead of the shared field handler.
            enableCheckBox.CheckedChanged -= 
                HandleExternalAxisChanged;
            // The name box drives filtering, not the shared field-change handler.
            nameTextBox.TextChanged -= 
                FilterProcessesByName;
            commentTextBox.TextChanged -= 
                HandleFieldChanged;
            processList.DoubleClick -= 
                HandleProcessListDoubleClick;
            typeBox.SelectionChangeCommitted -= 
                HandleFieldChanged;
        }
        /// <summary>
        /// Every numeric field, the comment box and the type box feed the same HandleFieldChanged
        /// handler.
        /// </summary>
        private void SubscribeChangeHandlers() {
            inletNumeric.ValueChanged += 
                HandleFieldChanged;
            altitudeNumeric.ValueChanged += 
                HandleFieldChanged;
            densityNumeric.ValueChanged += 
                HandleFieldChanged;
            processList.DoubleClick += 
                HandleProcessListDoubleClick;
            temperatureInput.ValueChanged += 
                HandleFieldChanged;
            commentTextBox.TextChanged += 
                HandleFieldChanged;
            countInput.ValueChanged += 
                HandleFieldChanged;
            currentInput.ValueChanged += 
                HandleFieldChanged;
            gasFlowMin.ValueChanged += 
                HandleFieldChanged;
            efficiencyNumeric.ValueChanged += 
                HandleFieldChanged;
            inletTempNumeric.ValueChanged += 
                HandleFieldChanged;
            typeBox.SelectionChangeCommitted += 
                HandleFieldChanged;
            densityMax.ValueChanged += 
                HandleFieldChanged;
            angleInput.ValueChanged += 
                HandleFieldChanged;
            exitNumeric.ValueChanged += 
                HandleFieldChanged;
            durationValue.ValueChanged += 
                HandleFieldChanged;
            pressureAverage.ValueChanged += 
                HandleFieldChanged;
            flowRateMax.ValueChanged += 
                HandleFieldChanged;
            enableCheckBox.CheckedChanged += 
                HandleExternalAxisChanged;
            densityMin.ValueChanged += 
                HandleFieldChanged;
            nameTextBox.TextChanged += 
                FilterProcessesByName;
            pressureMin.ValueChanged += 
                HandleFieldChanged;
            cuttingHeightInput.ValueChanged += 
                HandleFieldChanged;
            heightInput.ValueChanged += 
                HandleFieldChanged;
        }

        
        /// <summary>
        /// Обработчик нажатия на клавиатуру
        /// При нажатии Enter текст в активном элементе ввода
        /// выделяется, а нажатие дальше не передается
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
            
            // Reads the runtime type of whichever control currently has focus.
            Type t = this.ActiveControl.GetType();
            if (keyData == Keys.Return)
            {
                string sName = t.Name;
                // Matches the exact type name, so a control derived from TextBox, NumericUpDown or
                // ComboBox under another name falls through without selecting its text.
                switch(sName)
                {
                    case "TextBox":
                        this.ActiveControl.Focus();
                        ((TextBox)this.ActiveControl).SelectAll();
                        break;
                    case "NumericUpDown":
                        this.ActiveControl.Focus();
                        ((NumericUpDown)this.ActiveControl).Select(0,
                            this.ActiveControl.Text.Length);
                        break;
                    case "ComboBox":
                        this.ActiveControl.Focus();
                        ((ComboBox)this.ActiveControl).SelectAll();
                        break;
                }
                // Enter is consumed for every active control, including those not matched above,
                // so it never reaches the base handling.
                return true;
            }
            // Keys other than Enter take the normal form processing.
            return base.ProcessCmdKey(ref msg, keyData);
        }
        #endregion


        #region Event
        // Фильтрация списка процессов по введенному имени
        void FilterProcessesByName(object sender, EventArgs e) {
            // Forces the filter box back to the last entry, All, so name filtering always runs
            // across every process type.
            variantBox.SelectedItem = variantBox.Items[variantBox.Items.Count - 1];
            // Trimming makes a name made only of spaces count as empty.
            string sName = nameTextBox.Text.Trim();
            // With an empty name the whole descriptions list is shown again.
            if (sName.Length <= 0) {
                processList.Items.Clear();
                for (int x = 0; x < descriptions.Count; x++) {
                    processList.Items.Add(descriptions[x]);
                }
                return;
            }
            processList.Items.Clear();
            for (int i = 0; i < descriptions.Count; i++) {
                // Matching uses each descriptor's ToString text as a case-insensitive ordinal
                // substring, so typing "ox" keeps an entry shown as "OXY 20" and drops "PLASMA
                // 40".
                string sDescription = descriptions[i].ToString();
                if (sDescription.IndexOf(sName, 
                        StringComparison.OrdinalIgnoreCase) < 0)
                    continue;
                processList.Items.Add(descriptions[i]);
            }
        }
        #endregion
    }
}
