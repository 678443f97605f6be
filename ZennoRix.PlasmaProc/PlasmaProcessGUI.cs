/*
 * A flat set of static one-step accessors for the plasma process editor form. Each helper takes
 * its arguments as object, casts them to the WinForms control, collection, string or
 * PlasmaProcessDescr type it expects, and does one property read or write, event subscription or
 * call. The form can thus move values between a PlasmaProcessDescr and its editing controls,
 * converting between the descr's double and int fields and the decimal Value of NumericUpDown
 * controls. No helper keeps state of its own. An argument of the wrong type throws
 * InvalidCastException, and in most helpers a null argument throws NullReferenceException at the
 * member access.
 */
namespace ZennoRix.PlasmaProc
{
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;

	public partial class PlasmaProcessEditor : Form
	{
		internal static object GetResourceString(object manager, object name)
		{
			// ResourceManager.GetString looks the name up for the current UI culture and returns
			// null when no resource has that name, so a missing key reaches the caller as null
			// rather than as an exception.
			return ((System.Resources.ResourceManager)manager).GetString((string)name);
		}

		/// <summary>
		/// While a DataSource is set, the combo's Items are bound to it, and AddComboItem,
		/// RemoveComboItemAt or ClearComboItems on that combo throw ArgumentException.
		/// </summary>
		internal static void SetComboDataSource(object combo, object dataSource)
		{
			((ComboBox)combo).DataSource = dataSource;
		}

		/// <summary>
		/// Casts to ListControl, so it serves ComboBox and ListBox alike; the named property of
		/// each bound item supplies the text shown for it.
		/// </summary>
		internal static void SetComboDisplayMember(object control, object member)
		{
			((ListControl)control).DisplayMember = (string)member;
		}

		internal static object GetComboItems(object combo)
		{
			return ((ComboBox)combo).Items;
		}

		internal static int GetComboItemCount(object items)
		{
			return ((ComboBox.ObjectCollection)items).Count;
		}

		/// <summary>
		/// Passing -1 clears the selection, and any other index outside 0..Count-1 throws
		/// ArgumentOutOfRangeException. Setting the index here raises SelectedIndexChanged but not
		/// SelectionChangeCommitted.
		/// </summary>
		internal static void SetListSelectedIndex(object control, int index)
		{
			((ListControl)control).SelectedIndex = index;
		}

		/// <summary>
		/// SelectionChangeCommitted fires only when the user commits a choice, so handlers added
		/// here do not run when code sets SelectedIndex or SelectedItem.
		/// </summary>
		internal static void AddSelectionCommittedHandler(object combo, object handler)
		{
			((ComboBox)combo).SelectionChangeCommitted += (EventHandler)handler;
		}

		internal static void ClearComboItems(object items)
		{
			((ComboBox.ObjectCollection)items).Clear();
		}

		/// <summary>
		/// Returns the zero-based position of the new item; on a sorted combo this is its sorted
		/// place, not the end of the list.
		/// </summary>
		internal static int AddComboItem(object items, object item)
		{
			return ((ComboBox.ObjectCollection)items).Add(item);
		}

		/// <summary>
		/// Later items shift down by one: removing index 1 from [a, b, c] leaves [a, c]. A loop
		/// removing several indices must therefore run from the highest index down.
		/// </summary>
		internal static void RemoveComboItemAt(object items, int index)
		{
			((ComboBox.ObjectCollection)items).RemoveAt(index);
		}

		internal static object GetActiveControl(object container)
		{
			// Returns null when no child of the container has focus.
			return ((ContainerControl)container).ActiveControl;
		}

		internal static object GetMemberName(object member)
		{
			return ((System.Reflection.MemberInfo)member).Name;
		}

		internal static bool AreStringsEqual(object first, object second)
		{
			// The string == operator compares values ordinally and case-sensitively and returns
			// true when both are null. StringEquals below throws instead when its first argument
			// is null.
			return (string)first == (string)second;
		}

		internal static bool FocusControl(object control)
		{
			// Returns false when the control cannot take focus, for example when it is hidden or
			// disabled, so callers can tell whether the request took effect.
			return ((Control)control).Focus();
		}

		internal static object GetControlText(object control)
		{
			return ((Control)control).Text;
		}

		internal static int GetStringLength(object text)
		{
			return ((string)text).Length;
		}

		/// <summary>
		/// Selects length characters of the up-down's text from start. For example, Select(0, 5) on
		/// the text "12.50" covers the whole entry, a length GetStringLength can give from
		/// GetControlText's result.
		/// </summary>
		internal static void SelectUpDownRange(object upDown, int start, int length)
		{
			((UpDownBase)upDown).Select(start, length);
		}

		internal static void SelectAllText(object textBox)
		{
			((TextBoxBase)textBox).SelectAll();
		}

		internal static void SelectAllComboText(object combo)
		{
			((ComboBox)combo).SelectAll();
		}

		/// <summary>
		/// Adding the same handler twice makes it run twice per change, and each added copy needs
		/// its own remove call.
		/// </summary>
		internal static void AddTextChangedHandler(object control, object handler)
		{
			((Control)control).TextChanged += (EventHandler)handler;
		}

		internal static void AddValueChangedHandler(object upDown, object handler)
		{
			((NumericUpDown)upDown).ValueChanged += (EventHandler)handler;
		}

		internal static void AddCheckedChangedHandler(object checkBox, object handler)
		{
			((CheckBox)checkBox).CheckedChanged += (EventHandler)handler;
		}

		internal static void AddDoubleClickHandler(object control, object handler)
		{
			((Control)control).DoubleClick += (EventHandler)handler;
		}

		/// <summary>
		/// Removing a handler that is not attached leaves the event unchanged and throws nothing,
		/// so a remove before the matching add is harmless.
		/// </summary>
		internal static void RemoveTextChangedHandler(object control, object handler)
		{
			((Control)control).TextChanged -= (EventHandler)handler;
		}

		internal static void RemoveSelectionCommittedHandler(object combo, object handler)
		{
			((ComboBox)combo).SelectionChangeCommitted -= (EventHandler)handler;
		}

		internal static void RemoveValueChangedHandler(object upDown, object handler)
		{
			((NumericUpDown)upDown).ValueChanged -= (EventHandler)handler;
		}

		internal static void RemoveCheckedChangedHandler(object checkBox, object handler)
		{
			((CheckBox)checkBox).CheckedChanged -= (EventHandler)handler;
		}

		internal static void RemoveDoubleClickHandler(object control, object handler)
		{
			((Control)control).DoubleClick -= (EventHandler)handler;
		}

		internal static object GetComboItemAt(object items, int index)
		{
			// The index must lie in 0..Count-1, otherwise ArgumentOutOfRangeException is thrown.
			return ((ComboBox.ObjectCollection)items)[index];
		}

		internal static void SetComboSelectedItem(object combo, object item)
		{
			((ComboBox)combo).SelectedItem = item;
		}

		internal static object TrimString(object text)
		{
			// Removes only leading and trailing white space: "  Steel 3 " becomes "Steel 3".
			return ((string)text).Trim();
		}

		internal static object GetListItems(object listBox)
		{
			return ((ListBox)listBox).Items;
		}

		internal static void ClearListItems(object items)
		{
			((ListBox.ObjectCollection)items).Clear();
		}

		/// <summary>
		/// Returns the zero-based start of the first match under the given comparison, or -1 when
		/// there is none. With OrdinalIgnoreCase, "steel" in "mild STEEL" gives 5.
		/// </summary>
		internal static int IndexOfString(object text, object value, StringComparison comparison)
		{
			return ((string)text).IndexOf((string)value, comparison);
		}

		internal static int AddListItem(object items, object item)
		{
			return ((ListBox.ObjectCollection)items).Add(item);
		}

		internal static int GetDescrCount(object list)
		{
			// The argument must be exactly a List<PlasmaProcessDescr>; a list of any other element
			// type fails the cast.
			return ((List<PlasmaProcessDescr>)list).Count;
		}

		internal static int GetSelectedIndex(object control)
		{
			// Returns -1 when nothing is selected.
			return ((ListControl)control).SelectedIndex;
		}

		internal static object GetComboSelectedItem(object combo)
		{
			// Returns null when nothing is selected.
			return ((ComboBox)combo).SelectedItem;
		}

		/// <summary>
		/// Variants and descrs share the ProcessType enum, so this value and GetDescrProcessType's
		/// can be compared directly.
		/// </summary>
		internal static ProcessType GetVariantProcessType(object variant)
		{
			return ((ProcessVariant)variant).Type;
		}

		internal static ProcessType GetDescrProcessType(object descr)
		{
			return ((PlasmaProcessDescr)descr).ProcessType;
		}

		internal static int GetListItemCount(object items)
		{
			return ((ListBox.ObjectCollection)items).Count;
		}

		internal static object GetListEnumerator(object items)
		{
			return ((ListBox.ObjectCollection)items).GetEnumerator();
		}

		internal static object GetEnumeratorCurrent(object enumerator)
		{
			// Current is valid only after MoveEnumeratorNext has returned true, not before the
			// first call or after the end.
			return ((System.Collections.IEnumerator)enumerator).Current;
		}

		internal static object GetDescrName(object descr)
		{
			return ((PlasmaProcessDescr)descr).Name;
		}

		internal static void SetListSelectedItem(object listBox, object item)
		{
			((ListBox)listBox).SelectedItem = item;
		}

		internal static bool MoveEnumeratorNext(object enumerator)
		{
			return ((System.Collections.IEnumerator)enumerator).MoveNext();
		}

		/// <summary>
		/// The object must implement IDisposable, or the cast throws.
		/// </summary>
		internal static void DisposeObject(object disposable)
		{
			((IDisposable)disposable).Dispose();
		}

		internal static object GetListSelectedItem(object listBox)
		{
			// Returns null when the list has no selection.
			return ((ListBox)listBox).SelectedItem;
		}

		internal static void SetDescrName(object descr, object name)
		{
			((PlasmaProcessDescr)descr).Name = (string)name;
		}

		internal static object GetXmlOperationsInstance()
		{
			return XMLOperations.Instance;
		}

		internal static int GetXmlOperationsId(object operations)
		{
			return ((XMLOperations)operations).ID;
		}

		internal static void SetXmlOperationsId(object operations, int value)
		{
			((XMLOperations)operations).ID = value;
		}

		internal static void SetDescrId(object descr, int value)
		{
			((PlasmaProcessDescr)descr).ID = value;
		}

		internal static void SetDescrProcessType(object descr, ProcessType value)
		{
			((PlasmaProcessDescr)descr).ProcessType = value;
		}

		internal static object GetComboEnumerator(object items)
		{
			return ((ComboBox.ObjectCollection)items).GetEnumerator();
		}

		internal static double GetRegLowerLimit(object descr)
		{
			return ((PlasmaProcessDescr)descr).RegLowerLimit;
		}

		internal static void SetRegLowerLimit(object descr, double value)
		{
			((PlasmaProcessDescr)descr).RegLowerLimit = value;
		}

		internal static double GetRegUpperLimit(object descr)
		{
			return ((PlasmaProcessDescr)descr).RegUpperLimit;
		}

		internal static void SetRegUpperLimit(object descr, double value)
		{
			((PlasmaProcessDescr)descr).RegUpperLimit = value;
		}

		internal static object GetListItemAt(object items, int index)
		{
			return ((ListBox.ObjectCollection)items)[index];
		}

		internal static void SetListValueMember(object control, object member)
		{
			((ListControl)control).ValueMember = (string)member;
		}

		internal static DialogResult ShowMessageBox(object text, object caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			// Blocks until the user closes the box and returns the button used, such as
			// DialogResult.No with MessageBoxButtons.YesNo.
			return MessageBox.Show((string)text, (string)caption, buttons, icon);
		}

		internal static void SetControlEnabled(object control, bool enabled)
		{
			((Control)control).Enabled = enabled;
		}

		internal static bool StringEquals(object first, object second)
		{
			// Calls Equals on the first string, so a null first argument throws, while a null
			// second argument gives false. The comparison is ordinal and case-sensitive, as in
			// AreStringsEqual.
			return ((string)first).Equals((string)second);
		}

		internal static int GetDescrId(object descr)
		{
			return ((PlasmaProcessDescr)descr).ID;
		}

		internal static DialogResult ShowMessage(object text)
		{
			return MessageBox.Show((string)text);
		}

		internal static void SetControlText(object control, object text)
		{
			((Control)control).Text = (string)text;
		}

		/// <summary>
		/// Most descr fields handled by these getters and setters are double. THCSpeed and
		/// RegFeedMin are int and HasExternalAxisZ is bool, so those need the int and bool paths.
		/// </summary>
		internal static double GetTipHeight(object descr)
		{
			return ((PlasmaProcessDescr)descr).TipHeight;
		}

		internal static decimal ConvertToDecimal(double value)
		{
			// The explicit double-to-decimal cast keeps at most 15 significant digits, so
			// 1.2345678901234568 becomes 1.23456789012346m. NaN, infinity and magnitudes beyond
			// decimal's range throw OverflowException.
			return (decimal)value;
		}

		/// <summary>
		/// Throws ArgumentOutOfRangeException outside Minimum..Maximum, which GetNumericMinimum
		/// partly exposes. A real change raises ValueChanged, so attached handlers run when code
		/// sets the value.
		/// </summary>
		internal static void SetNumericValue(object upDown, decimal value)
		{
			((NumericUpDown)upDown).Value = value;
		}

		internal static double GetFeedRate(object descr)
		{
			return ((PlasmaProcessDescr)descr).FeedRate;
		}

		internal static double GetPlungeFeed(object descr)
		{
			return ((PlasmaProcessDescr)descr).PlungeFeed;
		}

		internal static double GetProbingDistance(object descr)
		{
			return ((PlasmaProcessDescr)descr).ProbingDistance;
		}

		internal static double GetPierceDelay(object descr)
		{
			return ((PlasmaProcessDescr)descr).PierceDelay;
		}

		internal static double GetPierceHeight(object descr)
		{
			return ((PlasmaProcessDescr)descr).PierceHeight;
		}

		internal static double GetJumpHeight(object descr)
		{
			return ((PlasmaProcessDescr)descr).JumpHeight;
		}

		internal static double GetCuttingHeight(object descr)
		{
			return ((PlasmaProcessDescr)descr).CuttingHeight;
		}

		internal static double GetCuttingVoltage(object descr)
		{
			return ((PlasmaProcessDescr)descr).CuttingVoltage;
		}

		internal static double GetSafetyVoltDiff(object descr)
		{
			return ((PlasmaProcessDescr)descr).SafetyVoltDiff;
		}

		internal static double GetArcOkDelayAfter(object descr)
		{
			return ((PlasmaProcessDescr)descr).ArcOkDelayAfter;
		}

		internal static int GetThcSpeed(object descr)
		{
			return ((PlasmaProcessDescr)descr).THCSpeed;
		}

		/// <summary>
		/// Every int converts to decimal exactly, so this cast never rounds or overflows.
		/// </summary>
		internal static decimal ConvertIntToDecimal(int value)
		{
			return (decimal)value;
		}

		internal static decimal GetNumericMinimum(object upDown)
		{
			return ((NumericUpDown)upDown).Minimum;
		}

		internal static int GetRegFeedMin(object descr)
		{
			return ((PlasmaProcessDescr)descr).RegFeedMin;
		}

		internal static double GetMovesHeight(object descr)
		{
			return ((PlasmaProcessDescr)descr).MovesHeight;
		}

		internal static double GetPreheatTime(object descr)
		{
			return ((PlasmaProcessDescr)descr).PreheatTime;
		}

		internal static double GetPreheatHeight(object descr)
		{
			return ((PlasmaProcessDescr)descr).PreheatHeight;
		}

		internal static bool GetHasExternalAxisZ(object descr)
		{
			return ((PlasmaProcessDescr)descr).HasExternalAxisZ;
		}

		/// <summary>
		/// Raises CheckedChanged when the state actually changes, so attached handlers also run
		/// when code sets the box.
		/// </summary>
		internal static void SetCheckBoxChecked(object checkBox, bool value)
		{
			((CheckBox)checkBox).Checked = value;
		}

		internal static double GetVoltageDivider(object descr)
		{
			return ((PlasmaProcessDescr)descr).VoltageDivider;
		}

		internal static void ShowControl(object control)
		{
			((Control)control).Show();
		}

		internal static bool GetCheckBoxChecked(object checkBox)
		{
			return ((CheckBox)checkBox).Checked;
		}

		internal static void HideControl(object control)
		{
			((Control)control).Hide();
		}

		/// <summary>
		/// The first argument is the object CopyFrom is called on and the second is passed to it,
		/// so swapping them copies the other way.
		/// </summary>
		internal static void CopyDescrFrom(object target, object source)
		{
			((PlasmaProcessDescr)target).CopyFrom((PlasmaProcessDescr)source);
		}

		/// <summary>
		/// Replaces the item in place without changing Count; an index outside 0..Count-1 throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		internal static void SetListItemAt(object items, int index, object item)
		{
			((ListBox.ObjectCollection)items)[index] = item;
		}

		internal static object ConcatStrings(object first, object second)
		{
			// string.Concat treats null as empty, so ("Cut ", null) yields "Cut ".
			return string.Concat((string)first, (string)second);
		}

		internal static decimal GetNumericValue(object upDown)
		{
			return ((NumericUpDown)upDown).Value;
		}

		internal static double ConvertDecimalToDouble(decimal value)
		{
			// A decimal with more digits than a double holds is rounded, but values such as 12.5m
			// convert exactly.
			return Convert.ToDouble(value);
		}

		internal static void SetTipHeight(object descr, double value)
		{
			((PlasmaProcessDescr)descr).TipHeight = value;
		}

		internal static void SetPlungeFeed(object descr, double value)
		{
			((PlasmaProcessDescr)descr).PlungeFeed = value;
		}

		internal static void SetFeedRate(object descr, double value)
		{
			((PlasmaProcessDescr)descr).FeedRate = value;
		}

		internal static void SetProbingDistance(object descr, double value)
		{
			((PlasmaProcessDescr)descr).ProbingDistance = value;
		}

		internal static void SetPierceHeight(object descr, double value)
		{
			((PlasmaProcessDescr)descr).PierceHeight = value;
		}

		internal static void SetPierceDelay(object descr, double value)
		{
			((PlasmaProcessDescr)descr).PierceDelay = value;
		}

		internal static void SetJumpHeight(object descr, double value)
		{
			((PlasmaProcessDescr)descr).JumpHeight = value;
		}

		internal static void SetCuttingHeight(object descr, double value)
		{
			((PlasmaProcessDescr)descr).CuttingHeight = value;
		}
		internal static void SetCuttingVoltage(object descr, double value)
		{
			((PlasmaProcessDescr)descr).CuttingVoltage = value;
		}

		internal static void SetSafetyVoltDiff(object descr, double value)
		{
			((PlasmaProcessDescr)descr).SafetyVoltDiff = value;
		}

		internal static void SetArcOkDelayAfter(object descr, double value)
		{
			((PlasmaProcessDescr)descr).ArcOkDelayAfter = value;
		}

		internal static void SetThcSpeed(object descr, int value)
		{
			((PlasmaProcessDescr)descr).THCSpeed = value;
		}

		internal static void SetRegFeedMin(object descr, int value)
		{
			((PlasmaProcessDescr)descr).RegFeedMin = value;
		}

		internal static void SetHasExternalAxisZ(object descr, bool value)
		{
			((PlasmaProcessDescr)descr).HasExternalAxisZ = value;
		}

		internal static void SetPreheatTime(object descr, double value)
		{
			((PlasmaProcessDescr)descr).PreheatTime = value;
		}

		internal static void SetPreheatHeight(object descr, double value)
		{
			((PlasmaProcessDescr)descr).PreheatHeight = value;
		}

		internal static void SetMovesHeight(object descr, double value)
		{
			((PlasmaProcessDescr)descr).MovesHeight = value;
		}

		internal static void SetVoltageDivider(object descr, double value)
		{
			((PlasmaProcessDescr)descr).VoltageDivider = value;
		}

		internal static int ConvertDecimalToInt(decimal value)
		{
			// Convert.ToInt32 rounds to the nearest integer with ties to even, so 2.5m gives 2 and
			// 3.5m gives 4. Values outside the int range throw OverflowException. The int setters
			// SetThcSpeed and SetRegFeedMin need such an int.
			return Convert.ToInt32(value);
		}
	}
}
