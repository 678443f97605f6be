using System;
using System.Windows.Forms;
namespace ZennoRix.PlasmaProc
{
	public partial class PlasmaProcessEditor : System.Windows.Forms.Form
	{
		#region GUI Auto Code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = this.componentResources;
			this.processList = new System.Windows.Forms.ListBox();
			this.addVariantButton = new System.Windows.Forms.Button();
			this.removeButton = new System.Windows.Forms.Button();
			this.deleteButton = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.offsetLabel = new System.Windows.Forms.Label();
			this.durationValue = new System.Windows.Forms.NumericUpDown();
			this.actionButton = new System.Windows.Forms.Button();
			this.variantBox = new System.Windows.Forms.ComboBox();
			this.nameTextBox = new System.Windows.Forms.TextBox();
			this.nameLabel2 = new System.Windows.Forms.Label();
			this.machLabel = new System.Windows.Forms.Label();
			this.altitudeNumeric = new System.Windows.Forms.NumericUpDown();
			this.flowRateMax = new System.Windows.Forms.NumericUpDown();
			this.cuttingHeightInput = new System.Windows.Forms.NumericUpDown();
			this.temperatureLabel = new System.Windows.Forms.Label();
			this.heatLabel = new System.Windows.Forms.Label();
			this.pitchLabel = new System.Windows.Forms.Label();
			this.fuelLabel = new System.Windows.Forms.Label();
			this.commentLabel = new System.Windows.Forms.Label();
			this.commentTextBox = new System.Windows.Forms.TextBox();
			this.unitLabel = new System.Windows.Forms.Label();
			this.typeBox = new System.Windows.Forms.ComboBox();
			this.clearButton = new System.Windows.Forms.Button();
			this.saveButton = new System.Windows.Forms.Button();
			this.nameLabel = new System.Windows.Forms.Label();
			this.pressureMin = new System.Windows.Forms.NumericUpDown();
			this.pressureLabel = new System.Windows.Forms.Label();
			this.heightInput = new System.Windows.Forms.NumericUpDown();
			this.temperatureInput = new System.Windows.Forms.NumericUpDown();
			this.densityNumeric = new System.Windows.Forms.NumericUpDown();
			this.currentInput = new System.Windows.Forms.NumericUpDown();
			this.densityLabel = new System.Windows.Forms.Label();
			this.gasLabel = new System.Windows.Forms.Label();
			this.gasFlowMin = new System.Windows.Forms.NumericUpDown();
			this.currentLabel = new System.Windows.Forms.Label();
			this.gapLabel = new System.Windows.Forms.Label();
			this.depthLabel = new System.Windows.Forms.Label();
			this.infoLabel = new System.Windows.Forms.Label();
			this.enableCheckBox = new System.Windows.Forms.CheckBox();
			this.densityMin = new System.Windows.Forms.NumericUpDown();
			this.efficiencyNumeric = new System.Windows.Forms.NumericUpDown();
			this.angleLabel = new System.Windows.Forms.Label();
			this.lossLabel = new System.Windows.Forms.Label();
			this.exitNumeric = new System.Windows.Forms.NumericUpDown();
			this.angleInput = new System.Windows.Forms.NumericUpDown();
			this.inletNumeric = new System.Windows.Forms.NumericUpDown();
			this.densityMax = new System.Windows.Forms.NumericUpDown();
			this.pressureAverage = new System.Windows.Forms.NumericUpDown();
			this.exitLabel = new System.Windows.Forms.Label();
			this.inletTempNumeric = new System.Windows.Forms.NumericUpDown();
			this.speedLabel = new System.Windows.Forms.Label();
			this.countInput = new System.Windows.Forms.NumericUpDown();
			this.countLabel = new System.Windows.Forms.Label();
			this.variantLabel = new System.Windows.Forms.Label();
			this.optionsGroupBox = new System.Windows.Forms.GroupBox();
			((System.ComponentModel.ISupportInitialize)(this.durationValue)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.altitudeNumeric)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.flowRateMax)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cuttingHeightInput)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pressureMin)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.heightInput)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.temperatureInput)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.densityNumeric)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.currentInput)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gasFlowMin)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.densityMin)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.efficiencyNumeric)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.exitNumeric)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.angleInput)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.inletNumeric)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.densityMax)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pressureAverage)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.inletTempNumeric)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.countInput)).BeginInit();
			this.optionsGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// processList
			// 
			resources.ApplyResources(this.processList, GetObjectById(632));
			this.processList.FormattingEnabled = true;
			this.processList.Name = GetObjectById(632);
			this.processList.Sorted = true;
			this.toolTip.SetToolTip(this.processList, resources.GetString(GetObjectById(658)));
			this.processList.Click += new System.EventHandler(this.HandleProcessListClick);
			// 
			// addVariantButton
			// 
			resources.ApplyResources(this.addVariantButton, GetObjectById(700));
			this.addVariantButton.Name = GetObjectById(700);
			this.toolTip.SetToolTip(this.addVariantButton, resources.GetString(GetObjectById(716)));
			this.addVariantButton.UseVisualStyleBackColor = true;
			this.addVariantButton.Click += new System.EventHandler(this.HandleNewClick);
			// 
			// removeButton
			// 
			resources.ApplyResources(this.removeButton, GetObjectById(748));
			this.removeButton.Name = GetObjectById(748);
			this.toolTip.SetToolTip(this.removeButton, resources.GetString(GetObjectById(766)));
			this.removeButton.UseVisualStyleBackColor = true;
			this.removeButton.Click += new System.EventHandler(this.HandleApplyClick);
			// 
			// deleteButton
			// 
			resources.ApplyResources(this.deleteButton, GetObjectById(800));
			this.deleteButton.Name = GetObjectById(800);
			this.toolTip.SetToolTip(this.deleteButton, resources.GetString(GetObjectById(822)));
			this.deleteButton.UseVisualStyleBackColor = true;
			this.deleteButton.Click += new System.EventHandler(this.RemoveSelectedProcess);
			// 
			// offsetLabel
			// 
			resources.ApplyResources(this.offsetLabel, GetObjectById(860));
			this.offsetLabel.Name = GetObjectById(860);
			this.toolTip.SetToolTip(this.offsetLabel, resources.GetString(GetObjectById(890)));
			// 
			// durationValue
			// 
			resources.ApplyResources(this.durationValue, GetObjectById(936));
			this.durationValue.DecimalPlaces = 1;
			this.durationValue.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			this.durationValue.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this.durationValue.Name = GetObjectById(936);
			this.toolTip.SetToolTip(this.durationValue, resources.GetString(GetObjectById(966)));
			this.durationValue.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// actionButton
			// 
			resources.ApplyResources(this.actionButton, GetObjectById(1012));
			this.actionButton.Name = GetObjectById(1012);
			this.toolTip.SetToolTip(this.actionButton, resources.GetString(GetObjectById(1026)));
			this.actionButton.UseVisualStyleBackColor = true;
			this.actionButton.Click += new System.EventHandler(this.HandleSelectClick);
			// 
			// variantBox
			// 
			resources.ApplyResources(this.variantBox, GetObjectById(1056));
			this.variantBox.FormattingEnabled = true;
			this.variantBox.Items.AddRange(new object[] {
            resources.GetString(GetObjectById(1094)),
            resources.GetString(GetObjectById(1144))});
			this.variantBox.Name = GetObjectById(1056);
			this.toolTip.SetToolTip(this.variantBox, resources.GetString(GetObjectById(1196)));
			// 
			// nameTextBox
			// 
			resources.ApplyResources(this.nameTextBox, GetObjectById(1250));
			this.nameTextBox.Name = GetObjectById(1250);
			this.toolTip.SetToolTip(this.nameTextBox, resources.GetString(GetObjectById(1270)));
			// 
			// nameLabel2
			// 
			resources.ApplyResources(this.nameLabel2, GetObjectById(1306));
			this.nameLabel2.Name = GetObjectById(1306);
			this.toolTip.SetToolTip(this.nameLabel2, resources.GetString(GetObjectById(1326)));
			// 
			// machLabel
			// 
			resources.ApplyResources(this.machLabel, GetObjectById(1362));
			this.machLabel.Name = GetObjectById(1362);
			this.toolTip.SetToolTip(this.machLabel, resources.GetString(GetObjectById(1400)));
			// 
			// altitudeNumeric
			// 
			resources.ApplyResources(this.altitudeNumeric, GetObjectById(1454));
			this.altitudeNumeric.DecimalPlaces = 1;
			this.altitudeNumeric.Increment = new decimal(new int[] {
            5,
            0,
            0,
            65536});
			this.altitudeNumeric.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this.altitudeNumeric.Minimum = new decimal(new int[] {
            10000,
            0,
            0,
            -2147483648});
			this.altitudeNumeric.Name = GetObjectById(1454);
			this.toolTip.SetToolTip(this.altitudeNumeric, resources.GetString(GetObjectById(1486)));
			this.altitudeNumeric.Value = new decimal(new int[] {
            8,
            0,
            0,
            0});
			// 
			// flowRateMax
			// 
			resources.ApplyResources(this.flowRateMax, GetObjectById(1534));
			this.flowRateMax.DecimalPlaces = 1;
			this.flowRateMax.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			this.flowRateMax.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this.flowRateMax.Name = GetObjectById(1534);
			this.toolTip.SetToolTip(this.flowRateMax, resources.GetString(GetObjectById(1564)));
			this.flowRateMax.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// cuttingHeightInput
			// 
			resources.ApplyResources(this.cuttingHeightInput, GetObjectById(1610));
			this.cuttingHeightInput.DecimalPlaces = 1;
			this.cuttingHeightInput.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			this.cuttingHeightInput.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this.cuttingHeightInput.Minimum = new decimal(new int[] {
            10000,
            0,
            0,
            -2147483648});
			this.cuttingHeightInput.Name = GetObjectById(1610);
			this.toolTip.SetToolTip(this.cuttingHeightInput, resources.GetString(GetObjectById(1636)));
			this.cuttingHeightInput.Value = new decimal(new int[] {
            32,
            0,
            0,
            65536});
			// 
			// temperatureLabel
			// 
			resources.ApplyResources(this.temperatureLabel, GetObjectById(1678));
			this.temperatureLabel.Name = GetObjectById(1678);
			this.toolTip.SetToolTip(this.temperatureLabel, resources.GetString(GetObjectById(1708)));
			// 
			// heatLabel
			// 
			resources.ApplyResources(this.heatLabel, GetObjectById(1754));
			this.heatLabel.Name = GetObjectById(1754);
			this.toolTip.SetToolTip(this.heatLabel, resources.GetString(GetObjectById(1786)));
			// 
			// pitchLabel
			// 
			resources.ApplyResources(this.pitchLabel, GetObjectById(1834));
			this.pitchLabel.Name = GetObjectById(1834);
			this.toolTip.SetToolTip(this.pitchLabel, resources.GetString(GetObjectById(1860)));
			// 
			// fuelLabel
			// 
			resources.ApplyResources(this.fuelLabel, GetObjectById(1902));
			this.fuelLabel.Name = GetObjectById(1902);
			this.toolTip.SetToolTip(this.fuelLabel, resources.GetString(GetObjectById(1924)));
			// 
			// commentLabel
			// 
			resources.ApplyResources(this.commentLabel, GetObjectById(1962));
			this.commentLabel.Name = GetObjectById(1962);
			this.toolTip.SetToolTip(this.commentLabel, resources.GetString(GetObjectById(1978)));
			// 
			// commentTextBox
			// 
			resources.ApplyResources(this.commentTextBox, GetObjectById(2010));
			this.commentTextBox.Name = GetObjectById(2010);
			this.toolTip.SetToolTip(this.commentTextBox, resources.GetString(GetObjectById(2026)));
			// 
			// unitLabel
			// 
			resources.ApplyResources(this.unitLabel, GetObjectById(2058));
			this.unitLabel.Name = GetObjectById(2058);
			this.toolTip.SetToolTip(this.unitLabel, resources.GetString(GetObjectById(2094)));
			// 
			// typeBox
			// 
			resources.ApplyResources(this.typeBox, GetObjectById(2146));
			this.typeBox.FormattingEnabled = true;
			this.typeBox.Name = GetObjectById(2146);
			this.toolTip.SetToolTip(this.typeBox, resources.GetString(GetObjectById(2182)));
			// 
			// clearButton
			// 
			resources.ApplyResources(this.clearButton, GetObjectById(2234));
			this.clearButton.Name = GetObjectById(2234);
			this.toolTip.SetToolTip(this.clearButton, resources.GetString(GetObjectById(2256)));
			this.clearButton.UseVisualStyleBackColor = true;
			this.clearButton.Click += new System.EventHandler(this.StartLoadDialog);
			// 
			// saveButton
			// 
			resources.ApplyResources(this.saveButton, GetObjectById(2294));
			this.saveButton.Name = GetObjectById(2294);
			this.toolTip.SetToolTip(this.saveButton, resources.GetString(GetObjectById(2316)));
			this.saveButton.UseVisualStyleBackColor = true;
			this.saveButton.Click += new System.EventHandler(this.StartSaveDialog);
			// 
			// nameLabel
			// 
			resources.ApplyResources(this.nameLabel, GetObjectById(2354));
			this.nameLabel.Name = GetObjectById(2354);
			this.toolTip.SetToolTip(this.nameLabel, resources.GetString(GetObjectById(2382)));
			// 
			// pressureMin
			// 
			resources.ApplyResources(this.pressureMin, GetObjectById(2426));
			this.pressureMin.DecimalPlaces = 1;
			this.pressureMin.Increment = new decimal(new int[] {
            5,
            0,
            0,
            65536});
			this.pressureMin.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
			this.pressureMin.Name = GetObjectById(2426);
			this.toolTip.SetToolTip(this.pressureMin, resources.GetString(GetObjectById(2454)));
			this.pressureMin.Value = new decimal(new int[] {
            20,
            0,
            0,
            0});
			// 
			// pressureLabel
			// 
			resources.ApplyResources(this.pressureLabel, GetObjectById(2498));
			this.pressureLabel.Name = GetObjectById(2498);
			this.toolTip.SetToolTip(this.pressureLabel, resources.GetString(GetObjectById(2526)));
			// 
			// heightInput
			// 
			resources.ApplyResources(this.heightInput, GetObjectById(2570));
			this.heightInput.DecimalPlaces = 1;
			this.heightInput.Increment = new decimal(new int[] {
            5,
            0,
            0,
            65536});
			this.heightInput.Maximum = new decimal(new int[] {
            30,
            0,
            0,
            0});
			this.heightInput.Name = GetObjectById(2570);
			this.toolTip.SetToolTip(this.heightInput, resources.GetString(GetObjectById(2590)));
			// 
			// temperatureInput
			// 
			resources.ApplyResources(this.temperatureInput, GetObjectById(2626));
			this.temperatureInput.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
			this.temperatureInput.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
			this.temperatureInput.Name = GetObjectById(2626);
			this.toolTip.SetToolTip(this.temperatureInput, resources.GetString(GetObjectById(2654)));
			this.temperatureInput.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
			// 
			// densityNumeric
			// 
			resources.ApplyResources(this.densityNumeric, GetObjectById(2698));
			this.densityNumeric.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
			this.densityNumeric.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
			this.densityNumeric.Name = GetObjectById(2698);
			this.toolTip.SetToolTip(this.densityNumeric, resources.GetString(GetObjectById(2722)));
			// 
			// currentInput
			// 
			resources.ApplyResources(this.currentInput, GetObjectById(2762));
			this.currentInput.DecimalPlaces = 1;
			this.currentInput.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			this.currentInput.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
			this.currentInput.Name = GetObjectById(2762);
			this.toolTip.SetToolTip(this.currentInput, resources.GetString(GetObjectById(2786)));
			this.currentInput.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// densityLabel
			// 
			resources.ApplyResources(this.densityLabel, GetObjectById(2826));
			this.densityLabel.Name = GetObjectById(2826);
			this.toolTip.SetToolTip(this.densityLabel, resources.GetString(GetObjectById(2854)));
			// 
			// gasLabel
			// 
			resources.ApplyResources(this.gasLabel, GetObjectById(2898));
			this.gasLabel.Name = GetObjectById(2898);
			this.toolTip.SetToolTip(this.gasLabel, resources.GetString(GetObjectById(2922)));
			// 
			// gasFlowMin
			// 
			resources.ApplyResources(this.gasFlowMin, GetObjectById(2962));
			this.gasFlowMin.DecimalPlaces = 1;
			this.gasFlowMin.Increment = new decimal(new int[] {
            5,
            0,
            0,
            65536});
			this.gasFlowMin.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
			this.gasFlowMin.Name = GetObjectById(2962);
			this.toolTip.SetToolTip(this.gasFlowMin, resources.GetString(GetObjectById(2990)));
			this.gasFlowMin.Value = new decimal(new int[] {
            150,
            0,
            0,
            0});
			// 
			// currentLabel
			// 
			resources.ApplyResources(this.currentLabel, GetObjectById(3034));
			this.currentLabel.Name = GetObjectById(3034);
			this.toolTip.SetToolTip(this.currentLabel, resources.GetString(GetObjectById(3054)));
			// 
			// gapLabel
			// 
			resources.ApplyResources(this.gapLabel, GetObjectById(3090));
			this.gapLabel.Name = GetObjectById(3090);
			this.toolTip.SetToolTip(this.gapLabel, resources.GetString(GetObjectById(3114)));
			// 
			// depthLabel
			// 
			resources.ApplyResources(this.depthLabel, GetObjectById(3154));
			this.depthLabel.Name = GetObjectById(3154);
			this.toolTip.SetToolTip(this.depthLabel, resources.GetString(GetObjectById(3182)));
			// 
			// infoLabel
			// 
			resources.ApplyResources(this.infoLabel, GetObjectById(3226));
			this.infoLabel.Name = GetObjectById(3226);
			this.toolTip.SetToolTip(this.infoLabel, resources.GetString(GetObjectById(3252)));
			// 
			// enableCheckBox
			// 
			resources.ApplyResources(this.enableCheckBox, GetObjectById(3294));
			this.enableCheckBox.Name = GetObjectById(3294);
			this.toolTip.SetToolTip(this.enableCheckBox, resources.GetString(GetObjectById(3312)));
			this.enableCheckBox.UseVisualStyleBackColor = true;
			// 
			// densityMin
			// 
			resources.ApplyResources(this.densityMin, GetObjectById(3346));
			this.densityMin.DecimalPlaces = 1;
			this.densityMin.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
			this.densityMin.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
			this.densityMin.Name = GetObjectById(3346);
			this.toolTip.SetToolTip(this.densityMin, resources.GetString(GetObjectById(3374)));
			// 
			// efficiencyNumeric
			// 
			resources.ApplyResources(this.efficiencyNumeric, GetObjectById(3418));
			this.efficiencyNumeric.DecimalPlaces = 1;
			this.efficiencyNumeric.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
			this.efficiencyNumeric.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
			this.efficiencyNumeric.Name = GetObjectById(3418);
			this.toolTip.SetToolTip(this.efficiencyNumeric, resources.GetString(GetObjectById(3446)));
			// 
			// angleLabel
			// 
			resources.ApplyResources(this.angleLabel, GetObjectById(3490));
			this.angleLabel.Name = GetObjectById(3490);
			this.toolTip.SetToolTip(this.angleLabel, resources.GetString(GetObjectById(3518)));
			// 
			// lossLabel
			// 
			resources.ApplyResources(this.lossLabel, GetObjectById(3562));
			this.lossLabel.Name = GetObjectById(3562);
			this.toolTip.SetToolTip(this.lossLabel, resources.GetString(GetObjectById(3590)));
			// 
			// exitNumeric
			// 
			resources.ApplyResources(this.exitNumeric, GetObjectById(3634));
			this.exitNumeric.DecimalPlaces = 1;
			this.exitNumeric.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			this.exitNumeric.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
			this.exitNumeric.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
			this.exitNumeric.Name = GetObjectById(3634);
			this.toolTip.SetToolTip(this.exitNumeric, resources.GetString(GetObjectById(3660)));
			// 
			// angleInput
			// 
			resources.ApplyResources(this.angleInput, GetObjectById(3702));
			this.angleInput.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
			this.angleInput.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
			this.angleInput.Name = GetObjectById(3702);
			this.toolTip.SetToolTip(this.angleInput, resources.GetString(GetObjectById(3730)));
			// 
			// inletNumeric
			// 
			resources.ApplyResources(this.inletNumeric, GetObjectById(3774));
			this.inletNumeric.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
			this.inletNumeric.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
			this.inletNumeric.Name = GetObjectById(3774);
			this.toolTip.SetToolTip(this.inletNumeric, resources.GetString(GetObjectById(3804)));
			// 
			// densityMax
			// 
			resources.ApplyResources(this.densityMax, GetObjectById(3850));
			this.densityMax.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
			this.densityMax.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
			this.densityMax.Name = GetObjectById(3850);
			this.toolTip.SetToolTip(this.densityMax, resources.GetString(GetObjectById(3872)));
			// 
			// pressureAverage
			// 
			resources.ApplyResources(this.pressureAverage, GetObjectById(3910));
			this.pressureAverage.DecimalPlaces = 1;
			this.pressureAverage.Increment = new decimal(new int[] {
            5,
            0,
            0,
            65536});
			this.pressureAverage.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this.pressureAverage.Minimum = new decimal(new int[] {
            10000,
            0,
            0,
            -2147483648});
			this.pressureAverage.Name = GetObjectById(3910);
			this.toolTip.SetToolTip(this.pressureAverage, resources.GetString(GetObjectById(3940)));
			this.pressureAverage.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// exitLabel
			// 
			resources.ApplyResources(this.exitLabel, GetObjectById(3986));
			this.exitLabel.Name = GetObjectById(3986);
			this.toolTip.SetToolTip(this.exitLabel, resources.GetString(GetObjectById(4016)));
			// 
			// inletTempNumeric
			// 
			resources.ApplyResources(this.inletTempNumeric, GetObjectById(4062));
			this.inletTempNumeric.DecimalPlaces = 1;
			this.inletTempNumeric.Increment = new decimal(new int[] {
            5,
            0,
            0,
            65536});
			this.inletTempNumeric.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.inletTempNumeric.Name = GetObjectById(4062);
			this.toolTip.SetToolTip(this.inletTempNumeric, resources.GetString(GetObjectById(4098)));
			this.inletTempNumeric.Value = new decimal(new int[] {
            15,
            0,
            0,
            65536});
			// 
			// speedLabel
			// 
			resources.ApplyResources(this.speedLabel, GetObjectById(4150));
			this.speedLabel.Name = GetObjectById(4150);
			this.toolTip.SetToolTip(this.speedLabel, resources.GetString(GetObjectById(4186)));
			// 
			// countInput
			// 
			resources.ApplyResources(this.countInput, GetObjectById(4238));
			this.countInput.DecimalPlaces = 1;
			this.countInput.Increment = new decimal(new int[] {
            5,
            0,
            0,
            65536});
			this.countInput.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this.countInput.Minimum = new decimal(new int[] {
            10000,
            0,
            0,
            -2147483648});
			this.countInput.Name = GetObjectById(4238);
			this.toolTip.SetToolTip(this.countInput, resources.GetString(GetObjectById(4272)));
			this.countInput.Value = new decimal(new int[] {
            8,
            0,
            0,
            0});
			// 
			// countLabel
			// 
			resources.ApplyResources(this.countLabel, GetObjectById(4322));
			this.countLabel.Name = GetObjectById(4322);
			this.toolTip.SetToolTip(this.countLabel, resources.GetString(GetObjectById(4356)));
			// 
			// variantLabel
			// 
			resources.ApplyResources(this.variantLabel, GetObjectById(4406));
			this.variantLabel.Name = GetObjectById(4406);
			this.toolTip.SetToolTip(this.variantLabel, resources.GetString(GetObjectById(4444)));
			// 
			// optionsGroupBox
			// 
			resources.ApplyResources(this.optionsGroupBox, GetObjectById(4498));
			this.optionsGroupBox.Controls.Add(this.countLabel);
			this.optionsGroupBox.Controls.Add(this.speedLabel);
			this.optionsGroupBox.Controls.Add(this.countInput);
			this.optionsGroupBox.Controls.Add(this.inletTempNumeric);
			this.optionsGroupBox.Controls.Add(this.exitLabel);
			this.optionsGroupBox.Controls.Add(this.pressureAverage);
			this.optionsGroupBox.Controls.Add(this.exitNumeric);
			this.optionsGroupBox.Controls.Add(this.angleInput);
			this.optionsGroupBox.Controls.Add(this.enableCheckBox);
			this.optionsGroupBox.Controls.Add(this.inletNumeric);
			this.optionsGroupBox.Controls.Add(this.densityMax);
			this.optionsGroupBox.Controls.Add(this.lossLabel);
			this.optionsGroupBox.Controls.Add(this.angleLabel);
			this.optionsGroupBox.Controls.Add(this.efficiencyNumeric);
			this.optionsGroupBox.Controls.Add(this.durationValue);
			this.optionsGroupBox.Controls.Add(this.densityMin);
			this.optionsGroupBox.Controls.Add(this.offsetLabel);
			this.optionsGroupBox.Controls.Add(this.heatLabel);
			this.optionsGroupBox.Controls.Add(this.currentLabel);
			this.optionsGroupBox.Controls.Add(this.flowRateMax);
			this.optionsGroupBox.Controls.Add(this.heightInput);
			this.optionsGroupBox.Controls.Add(this.unitLabel);
			this.optionsGroupBox.Controls.Add(this.typeBox);
			this.optionsGroupBox.Controls.Add(this.nameLabel);
			this.optionsGroupBox.Controls.Add(this.pressureMin);
			this.optionsGroupBox.Controls.Add(this.cuttingHeightInput);
			this.optionsGroupBox.Controls.Add(this.pitchLabel);
			this.optionsGroupBox.Controls.Add(this.altitudeNumeric);
			this.optionsGroupBox.Controls.Add(this.densityNumeric);
			this.optionsGroupBox.Controls.Add(this.gasLabel);
			this.optionsGroupBox.Controls.Add(this.temperatureLabel);
			this.optionsGroupBox.Controls.Add(this.machLabel);
			this.optionsGroupBox.Controls.Add(this.pressureLabel);
			this.optionsGroupBox.Controls.Add(this.densityLabel);
			this.optionsGroupBox.Controls.Add(this.gapLabel);
			this.optionsGroupBox.Controls.Add(this.currentInput);
			this.optionsGroupBox.Controls.Add(this.temperatureInput);
			this.optionsGroupBox.Controls.Add(this.fuelLabel);
			this.optionsGroupBox.Controls.Add(this.gasFlowMin);
			this.optionsGroupBox.Controls.Add(this.depthLabel);
			this.optionsGroupBox.Controls.Add(this.infoLabel);
			this.optionsGroupBox.Controls.Add(this.commentLabel);
			this.optionsGroupBox.Controls.Add(this.commentTextBox);
			this.optionsGroupBox.Name = GetObjectById(4498);
			this.optionsGroupBox.TabStop = false;
			this.toolTip.SetToolTip(this.optionsGroupBox, resources.GetString(GetObjectById(4530)));
			// 
			// PlasmaProcessEditor
			// 
			this.AcceptButton = this.actionButton;
			resources.ApplyResources(this, GetObjectById(4578));
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.optionsGroupBox);
			this.Controls.Add(this.nameLabel2);
			this.Controls.Add(this.nameTextBox);
			this.Controls.Add(this.variantLabel);
			this.Controls.Add(this.variantBox);
			this.Controls.Add(this.saveButton);
			this.Controls.Add(this.clearButton);
			this.Controls.Add(this.deleteButton);
			this.Controls.Add(this.removeButton);
			this.Controls.Add(this.actionButton);
			this.Controls.Add(this.addVariantButton);
			this.Controls.Add(this.processList);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = GetObjectById(4592);
			this.toolTip.SetToolTip(this, resources.GetString(GetObjectById(4634)));
			this.Activated += new System.EventHandler(this.HandleFormActivated);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.HandleFormClosing);
			this.Load += new System.EventHandler(this.HandleFormLoad);
			((System.ComponentModel.ISupportInitialize)(this.durationValue)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.altitudeNumeric)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.flowRateMax)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cuttingHeightInput)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pressureMin)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.heightInput)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.temperatureInput)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.densityNumeric)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.currentInput)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gasFlowMin)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.densityMin)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.efficiencyNumeric)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.exitNumeric)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.angleInput)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.inletNumeric)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.densityMax)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pressureAverage)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.inletTempNumeric)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.countInput)).EndInit();
			this.optionsGroupBox.ResumeLayout(false);
			this.optionsGroupBox.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
