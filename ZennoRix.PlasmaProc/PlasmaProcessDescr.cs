using System;

namespace ZennoRix.PlasmaProc
{
	/// <summary>
	/// Class describing plasma process parameters
	/// </summary>
	public class PlasmaProcessDescr : ICloneable
	{
		#region Members

		/// <summary>
		/// the id in dataset
		/// </summary>
		int m_ID = 0;
		/// <summary>
		/// name of the descriptor
		/// </summary>
		string m_strName;
		/// <summary>
		/// type of process
		/// </summary>
		ProcessType m_iType;

        #region parameters not indended for editing, they should me cosntant and defaulted
		/// <summary>
		/// height above the cutting level where tip should be kept during pierce, it will be translated to NC code
		/// </summary>
		double m_dblTipHeight = 0.0; 
		/// <summary>
		/// pierce height
		/// </summary>
		double m_dblPierceHeight = 0.0;
		/// <summary>
		/// Every field here is copied one by one in Clone and CopyFrom and set in both
		/// constructors; a new field must be added to all four.
		/// </summary>
		double m_dblJumpHeight = 0.0; 
		/// <summary>
		/// pierce delay
		/// </summary>
		double m_dblPierceDelay = 0.0;
		/// <summary>
		/// cutting height
		/// </summary>
		double m_dblCuttingHeight = 0.0;
		/// <summary>
		/// feed rate
		/// </summary>
		double m_dblFeedRate = 0.0; 
		/// <summary>
		/// speed of plunging
		/// </summary>
		double m_dblPlungeRate = 0.0;
		/// <summary>
		/// distance of probe check (up and down)
		/// </summary>
		double m_dblProbingDistance = 0.0;
		/// <summary>
		/// time to wait after arc ok is on before torch is placed to correct position (tip height for pierce)
		/// </summary>
		double m_dblArcOkDelayAfter = 0.0; 
		/// <summary>
		/// Cutting voltage
		/// </summary>
		double m_dblCuttingVoltage = 0.0;
		/// <summary>
		/// external Z axis for torch height control (it will be added to multiplier maybe informaion after scallop)
		/// </summary>
		bool m_bHasExternalAxisZ = false;
		/// <summary>
		/// This value will be added to pierce voltage during pierce sequence (pierce is done at cutting voltage too) 
		/// the pierce sequence will fail if the value of pierce voltage is not disponible
		/// </summary>
		double m_dblSafetyVoltDiff = 0.0;
		/// <summary>
		/// speed of thc
		/// </summary>
		int m_iTHCSpeed = 0;
		/// <summary>
		/// min. fee rate when regulation is on, it can be overriden when nozzle recommend special rate for rounded edge etc.
		/// </summary>
		int m_iRegFeedMin = 0;
		/// <summary>
		/// lower voltage when regulation is on
		/// </summary>
		double m_dblRegLowerLimit = 0.0;
		/// <summary>
		/// upper voltage when regulation is on
		/// </summary>
		double m_dblRegUpperLimit = 0.0;
		/// <summary>
		/// preheat time
		/// </summary>
		double m_dblPreheatTime = 0.0;
		/// <summary>
		/// preheat height
		/// </summary>
		double m_dblPreheatHeight = 0.0;
		/// <summary>
		/// moves height
		/// </summary>
		double m_dblMovesHeight = 0.0;
		/// <summary>
		/// divider of voltage
		/// </summary>
		double m_dblVoltageDivider = 0.0;

        #endregion
		#endregion

		#region Props
		/// <summary>
		/// ID used in database
		/// </summary>
		public int ID
		{
			// Both constructors set ID to 0; a nonzero ID comes only through this setter or
			// CopyFrom.
			get { return m_ID; }
			set { m_ID = value; }
		}
		/// <summary>
		/// name of the descriptor
		/// </summary>
		public string Name
		{
			get { return this.m_strName; }
			set { this.m_strName = value; }
		}
		public ProcessType ProcessType
		{
			get { return this.m_iType; }
			set { this.m_iType = value; }
		}
		#endregion
		#region Accessors
		public double FeedRate
		{
			get { return this.m_dblFeedRate; }
			set { this.m_dblFeedRate = value; }
		}
		public double PierceHeight
		{
			get { return this.m_dblPierceHeight; }
			set { this.m_dblPierceHeight = value; }
		}
		public double PierceDelay
		{
			get { return this.m_dblPierceDelay; }
			set { this.m_dblPierceDelay = value; }
		}
		public double CuttingHeight
		{
			get { return this.m_dblCuttingHeight; }
			set { this.m_dblCuttingHeight = value; }
		}
		public double JumpHeight
		{
			get { return this.m_dblJumpHeight; }
			set { this.m_dblJumpHeight = value; }
		}
		public double PreheatTime
		{
			get { return this.m_dblPreheatTime; }
			set { this.m_dblPreheatTime = value; }
		}
		public double PreheatHeight
		{
			get { return this.m_dblPreheatHeight; }
			set { this.m_dblPreheatHeight = value; }
		}
		public double MovesHeight
		{
			get { return this.m_dblMovesHeight; }
			set { this.m_dblMovesHeight = value; }
		}
		/// <summary>
		/// Backed by m_dblPlungeRate; the property and field names differ.
		/// </summary>
		public double PlungeFeed
		{
			get { return this.m_dblPlungeRate; }
			set { this.m_dblPlungeRate = value; }
		}
		public double ProbingDistance
		{
			get { return this.m_dblProbingDistance; }
			set { this.m_dblProbingDistance = value; }
		}
		public double TipHeight
		{
			get { return this.m_dblTipHeight; }
			set { this.m_dblTipHeight = value; }
		}
		public double CuttingVoltage
		{
			get { return this.m_dblCuttingVoltage; }
			set { this.m_dblCuttingVoltage = value; }
		}
		public bool HasExternalAxisZ
		{
			get { return this.m_bHasExternalAxisZ; }
			set { this.m_bHasExternalAxisZ = value; }
		}
		public double SafetyVoltDiff
		{
			get { return this.m_dblSafetyVoltDiff; }
			set { this.m_dblSafetyVoltDiff = value; }
		}
		public double ArcOkDelayAfter
		{
			get { return this.m_dblArcOkDelayAfter; }
			set { this.m_dblArcOkDelayAfter = value; }
		}
		/// <summary>
		/// RegFeedMin and THCSpeed hold whole numbers, unlike the other process values.
		/// </summary>
		public int RegFeedMin
		{
			get { return this.m_iRegFeedMin; }
			set { this.m_iRegFeedMin = value; }
		}
		public double RegLowerLimit
		{
			get { return this.m_dblRegLowerLimit; }
			set { this.m_dblRegLowerLimit = value; }
		}
		public double RegUpperLimit
		{
			get { return this.m_dblRegUpperLimit; }
			set { this.m_dblRegUpperLimit = value; }
		}
		public int THCSpeed
		{
			get { return this.m_iTHCSpeed; }
			set { this.m_iTHCSpeed = value; }
		}
		public double VoltageDivider
		{
			get { return this.m_dblVoltageDivider; }
			set { this.m_dblVoltageDivider = value; }
		}
		#endregion

		#region ICloneable Members

		/// <summary>
		/// Field-by-field copy that keeps the same ID. The name string is shared, but strings are
		/// immutable, so changing either object never affects the other.
		/// </summary>
		public object Clone()
		{
			PlasmaProcessDescr o;

			o = new PlasmaProcessDescr();
			o.m_ID = this.m_ID;
			o.m_strName = this.m_strName;
			o.m_iType = this.m_iType;
			o.m_dblTipHeight = this.m_dblTipHeight;
			o.m_dblPierceHeight = this.m_dblPierceHeight;
			o.m_dblJumpHeight = this.m_dblJumpHeight;
			o.m_dblPierceDelay = this.m_dblPierceDelay;
			o.m_dblCuttingHeight = this.m_dblCuttingHeight;
			o.m_dblFeedRate = this.m_dblFeedRate;
			o.m_dblPlungeRate = this.m_dblPlungeRate;
			o.m_dblProbingDistance = this.m_dblProbingDistance;
			o.m_dblArcOkDelayAfter = this.m_dblArcOkDelayAfter;
			o.m_dblCuttingVoltage = this.m_dblCuttingVoltage;
			o.m_dblSafetyVoltDiff = this.m_dblSafetyVoltDiff;
			o.m_iRegFeedMin = this.m_iRegFeedMin;
			o.m_dblRegLowerLimit = this.m_dblRegLowerLimit;
			o.m_dblRegUpperLimit = this.m_dblRegUpperLimit;
			o.m_dblPreheatTime = this.m_dblPreheatTime;
			o.m_dblPreheatHeight = this.m_dblPreheatHeight;
			o.m_bHasExternalAxisZ = this.m_bHasExternalAxisZ;
			o.m_dblMovesHeight = this.m_dblMovesHeight;
			o.m_iTHCSpeed = this.m_iTHCSpeed;
			o.m_dblVoltageDivider = this.m_dblVoltageDivider;
			return o;
		}

		/// <summary>
		/// Overwrites every field including ID and Name, so this object takes on the source's
		/// identity. A null a_src throws NullReferenceException.
		/// </summary>
		public void CopyFrom(PlasmaProcessDescr a_src)
		{
			this.m_ID = a_src.m_ID;
			this.m_strName = a_src.m_strName;
			this.m_iType = a_src.m_iType;
			this.m_dblTipHeight = a_src.m_dblTipHeight;
			this.m_dblPierceHeight = a_src.m_dblPierceHeight;
			this.m_dblJumpHeight = a_src.m_dblJumpHeight;
			this.m_dblPierceDelay = a_src.m_dblPierceDelay;
			this.m_dblCuttingHeight = a_src.m_dblCuttingHeight;
			this.m_dblFeedRate = a_src.m_dblFeedRate;
			this.m_dblPlungeRate = a_src.m_dblPlungeRate;
			this.m_dblProbingDistance = a_src.m_dblProbingDistance;
			this.m_dblArcOkDelayAfter = a_src.m_dblArcOkDelayAfter;
			this.m_dblCuttingVoltage = a_src.m_dblCuttingVoltage;
			this.m_dblSafetyVoltDiff = a_src.m_dblSafetyVoltDiff;
			this.m_iRegFeedMin = a_src.m_iRegFeedMin;
			this.m_dblRegLowerLimit = a_src.m_dblRegLowerLimit;
			this.m_dblRegUpperLimit = a_src.m_dblRegUpperLimit;
			this.m_dblPreheatTime = a_src.m_dblPreheatTime;
			this.m_dblPreheatHeight = a_src.m_dblPreheatHeight;
			this.m_bHasExternalAxisZ = a_src.m_bHasExternalAxisZ;
			this.m_dblMovesHeight = a_src.m_dblMovesHeight;
			this.m_iTHCSpeed = a_src.m_iTHCSpeed;
			this.m_dblVoltageDivider = a_src.m_dblVoltageDivider;
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Defaults: name NoName, type Plasma, every value 0 except VoltageDivider. That is set to
		/// 1.0 here although its field initializer is 0.0, and this assignment wins.
		/// </summary>
		public PlasmaProcessDescr()
		{
			m_ID = 0;
			m_strName = "NoName";
			m_iType = ProcessType.Plasma;
			m_dblTipHeight = 0.0;
			m_dblPierceHeight = 0.0;
			m_dblJumpHeight = 0.0;
			m_dblPierceDelay = 0.0;
			m_dblCuttingHeight = 0.0;
			m_dblFeedRate = 0.0;
			m_dblPlungeRate = 0.0;
			m_dblProbingDistance = 0.0;
			m_dblArcOkDelayAfter = 0.0;
			m_dblCuttingVoltage = 0.0;
			m_dblSafetyVoltDiff = 0.0;
			m_iRegFeedMin = 0;
			m_dblRegLowerLimit = 0.0;
			m_dblRegUpperLimit = 0.0;
			m_dblPreheatTime = 0.0;
			m_dblPreheatHeight = 0.0;
			m_dblMovesHeight = 0.0;
			m_iTHCSpeed = 0;
			m_dblVoltageDivider = 1.0;
		}

		/// <summary>
		/// Parameters are positional and their order differs from the fields: a_thc_speed comes
		/// before a_reg_feed_min, and a_external_axis follows the preheat values. Callers must
		/// follow this list. The new object always has ID 0.
		/// </summary>
		public PlasmaProcessDescr(string a_name, ProcessType a_type, 
			double a_tip_height, double a_pierce_height, double a_jump_height, double a_pierce_delay, 
			double a_cutting_height, double a_feed_rate, double a_plunge_rate, double a_probing_distance,
			double a_arc_ok_delay_after, double a_cutting_voltage, double a_safety_diff, 
			int a_thc_speed, int a_reg_feed_min, double a_reg_lower_limit, double a_reg_upper_limit,
			double a_preheat_time, double a_preheat_height, bool a_external_axis, double a_moves_heigth, 
			double a_voltage_divider)
		{
			m_ID = 0;
			// Unlike the default constructor, no name is substituted, so a null a_name stays null.
			m_strName = a_name;
			m_iType = a_type;
			m_dblTipHeight = a_tip_height;
			m_dblPierceHeight = a_pierce_height;
			m_dblJumpHeight = a_jump_height;
			m_dblPierceDelay = a_pierce_delay;
			m_dblCuttingHeight = a_cutting_height;
			m_dblFeedRate = a_feed_rate;
			m_dblPlungeRate = a_plunge_rate;
			m_dblProbingDistance = a_probing_distance;
			m_dblArcOkDelayAfter = a_arc_ok_delay_after;
			m_dblCuttingVoltage = a_cutting_voltage;
			m_dblSafetyVoltDiff = a_safety_diff;
			m_iRegFeedMin = a_reg_feed_min;
			m_dblRegLowerLimit = a_reg_lower_limit;
			m_dblRegUpperLimit = a_reg_upper_limit;
			m_dblPreheatTime = a_preheat_time;
			m_dblPreheatHeight = a_preheat_height;
			m_bHasExternalAxisZ = a_external_axis;
			m_dblMovesHeight = a_moves_heigth;
			m_iTHCSpeed = a_thc_speed;
			m_dblVoltageDivider = a_voltage_divider;
		}
		#endregion

		#region Public methods
		/// <summary>
		/// ListBox and ComboBox show items through ToString, so the name is what appears in the
		/// list.
		/// </summary>
		public override string ToString()
		{
			return m_strName;
		}
		#endregion
	}
}
