/*
 * Builds and edits a Windows Forms parameter panel: entry fields (ParamField) sit in rows inside
 * frames (GroupBox or Panel, each tagged with FrameSettings), and frames nest inside panels named
 * "FrameRow" and "FrameCol" or inside tab controls. FromXML builds the tree and NormalizeFrames
 * simplifies the nesting. UpdateDependencies then evaluates each formula string through
 * FormulaInterpreter and the formula provider, which shows, hides or enables fields and frames and
 * resets values to their defaults. Layout then runs in a fixed order: frame widths, then frame
 * heights, then field positions in each visible frame. In edit mode, mouse, drag-and-drop and
 * context-menu handlers add, move, rename and delete frames and fields, and ToXML writes the tree
 * back out. Three shared collections (m_colFrames, m_colFrameDependency, m_colDefinedParams) and
 * the dirty flag must be kept in step whenever a control is created, replaced or removed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
	/// <summary>
	/// Dynamic Parameter Display
	/// </summary>
	public partial class DynamicParameterDisplay : System.Windows.Forms.UserControl
	{

		#region Enums
		private enum MsgIds
		{
			ValidationError = 0,
			ValidationCap = 1,
			VerifyDeleteFrame = 2
		};
		#endregion

		#region Constants
		/// <summary>
		/// Per-frame settings stored in the frame control's Tag; the rest of the class recognises a
		/// frame only by testing whether Tag is a FrameSettings, so a replacement control must
		/// carry the same Tag object over.
		/// </summary>
		private class FrameSettings
		{

			#region Variables

			/// <summary>
			/// Caption shown on the frame and written back as the caption attribute.
			/// </summary>
			public string Name;
			/// <summary>
			/// Formula text; when set, the frame is shown only while the formula evaluates to "1".
			/// </summary>
			public string Dependency;
			/// <summary>
			/// True means the frame is drawn as a captioned GroupBox, false as a plain Panel.
			/// </summary>
			public bool ShowBorder;
			/// <summary>
			/// Percentage of the parent row's width; -1 means no weight, and the frame then shares
			/// whatever width is left.
			/// </summary>
			public int Weight;
			/// <summary>
			/// Height floor used by AdjustFrameHeights outside edit mode; both constructors set it
			/// to 0.
			/// </summary>
			public int MinHeight;
			/// <summary>
			/// Runtime visibility computed by UpdateDependencies; layout code skips frames where
			/// this is false.
			/// </summary>
			public bool Visible;
			/// <summary>
			/// Raw unlock attribute text, kept only so ToXML can write it back unchanged.
			/// </summary>
			public string Unlock;
			#endregion

			/// <summary>
			/// Reads the frame's attributes from an XML node; each attribute that is missing falls
			/// back to a default.
			/// </summary>
			public FrameSettings(XmlNode nodeFrame)
			{

				XmlNode nodeType = null;

				//Get the frame name
				nodeType = nodeFrame.Attributes.GetNamedItem("caption");
				if (nodeType != null)
				{
					Name = nodeType.Value;
				}
				else
				{
					// Uses the class-wide static counter, so the first frame without a caption is
					// named "Frame1" and the next "Frame2" across all instances; Clear resets
					// m_iFrameIndex but not this counter.
					Name = "Frame" + iFrame++;
				}

				//Get the dependency
				nodeType = nodeFrame.Attributes.GetNamedItem("dependency");
				// Dependency stays null when the attribute is missing (the string constructor uses
				// Empty), so readers test it with IsNullOrEmpty.
				if (nodeType != null)
				{
					Dependency = nodeType.Value;
				}

				//Get the border status
				nodeType = nodeFrame.Attributes.GetNamedItem("border");
				// Only the exact value "0" turns the border off; a missing attribute or any other
				// text such as "no" keeps it on.
				if (nodeType != null && nodeType.Value == "0")
				{
					ShowBorder = false;
				}
				else
				{
					ShowBorder = true;
				}

				Weight = -1;
				nodeType = nodeFrame.Attributes.GetNamedItem("weight");
				if (nodeType != null)
				{
					// TryParse writes 0 into Weight when it fails, so the value is put back to -1;
					// "abc" yields -1 while "0" yields a real weight of 0.
					if (!int.TryParse(nodeType.Value, out Weight))
					{
						Weight = -1;
					}
				}

				MinHeight = 0;

				Visible = true;

				Unlock = string.Empty;
				nodeType = nodeFrame.Attributes.GetNamedItem("unlock");
				if (nodeType != null)
				{
					Unlock = nodeType.Value;
				}
			}

			/// <summary>
			/// Builds default settings for a frame created at runtime: bordered, no weight and no
			/// dependency; Unlock is left null.
			/// </summary>
			public FrameSettings(string name)
			{
				Name = name;
				Dependency = string.Empty;
				ShowBorder = true;
				Weight = -1;
				MinHeight = 0;
				Visible = true;
			}
		}
		#endregion

		#region Events
		/// <summary>
		/// bNew carries the new on/off state of dependency evaluation after it is toggled from the
		/// context menu.
		/// </summary>
		public delegate void ApplyDependenciesChangedEventHandler(object sender, bool bNew);

		public event DPDValueChangedEventHandler ValueChanged;
		public event EventHandler DirtyChanged;
		public event ApplyDependenciesChangedEventHandler ApplyDependenciesChanged;

		/// <summary>
		/// Copies the delegate to a local before testing it, so a handler removed between the null
		/// check and the call cannot cause a null invocation.
		/// </summary>
		protected void raise_ValueChanged(object sender, DPDValueChangedEventArgs e)
		{
			DPDValueChangedEventHandler handler = ValueChanged;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		/// <summary>
		/// Raised after every change to m_bDirty; listeners read IsDirty for the new state.
		/// </summary>
		protected void raise_DirtyChanged(object sender, EventArgs e)
		{
			EventHandler handler = DirtyChanged;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		/// <summary>
		/// Same copy-then-invoke pattern as the other raise helpers.
		/// </summary>
		protected void raise_ApplyDependenciesChanged(object sender, bool bNew)
		{
			ApplyDependenciesChangedEventHandler handler = ApplyDependenciesChanged;
			if (handler != null)
			{
				handler(sender, bNew);
			}
		}

		#endregion

		#region Variables
		/// <summary>
		/// Shared by every instance; it numbers frames that have no caption.
		/// </summary>
		static int iFrame = 1;

		private ToolTip toolTips;
		private System.ComponentModel.IContainer components;

		#region Public
		/// <summary>
		/// Every frame control (GroupBox or Panel) that visibility and layout passes walk; any code
		/// that swaps a frame control for a new one must swap this entry too.
		/// </summary>
		public List<Control> m_colFrames;
		/// <summary>
		/// Frame control to formula text; IsControlVisible hides a field when its container's
		/// formula does not give "1".
		/// </summary>
		public Dictionary<Control, string> m_colFrameDependency;
		/// <summary>
		/// All fields, keyed by their Tag string: the field name for ordinary fields, or
		/// name{OptionN} for each radio option, so several entries can share one Name.
		/// </summary>
		public Dictionary<string, ParamField> m_colDefinedParams;
		public IFormulaValueProvider m_formulaDataProvider;
		/// <summary>
		/// Set to true for the duration of UpdateDependencies and cleared in its finally block.
		/// </summary>
		public bool SupressUpdate;

		#endregion

		#region Private
		/// <summary>
		/// Drop-position codes used by OnDragDrop and AddFrame: Before and After stack frames
		/// vertically, Left and Right place them side by side.
		/// </summary>
		private const int FrameMoveBefore = 0;
		private const int FrameMoveAfter = 1;
		private const int FrameMoveLeft = 2;
		private const int FrameMoveRight = 3;

		private bool m_bDirty;
		private bool m_bEditMode;
		private bool m_bReload;
		/// <summary>
		/// When false, UpdateDependencies ignores every formula and simply shows and enables
		/// everything.
		/// </summary>
		private bool m_bEditApplyDependencies;
		/// <summary>
		/// Mouse-down point of a pending frame drag; a drag starts once the pointer moves 3 pixels
		/// away from it.
		/// </summary>
		private Point frameMoveStart;
		private bool bFrameMove;
		private int m_iFrameIndex;
		/// <summary>
		/// Passed into ParameterDataEntry when a field is edited.
		/// </summary>
		private bool m_bSoftEvents;
		private bool m_bReadOnly;
		private Localize m_localize;
		private Options m_options;

		#endregion

		#endregion

		#region Properties
		public bool AllowSoftEvents
		{
			get
			{
				return m_bSoftEvents;
			}
			set
			{
				m_bSoftEvents = value;
			}
		}

		/// <summary>
		/// Leaving edit mode turns dependency evaluation back on; entering it turns evaluation off
		/// so hidden fields can be reached. Setting the same value again does nothing, so the
		/// right-click handler is never attached twice.
		/// </summary>
		public bool EditMode
		{
			get
			{
				return m_bEditMode;
			}
			set
			{
				if (m_bEditMode != value)
				{
					m_bEditMode = value;
					if (!m_bEditMode)
					{
						m_bEditApplyDependencies = true;
					}
					else
					{
						m_bEditApplyDependencies = false;
					}
					if (m_bEditMode)
					{
						// Right-click on the bare control itself opens the top-level menu, which
						// offers only Add frame.
						MouseUp += new MouseEventHandler(OnFrameMouseUp);
					}
					else
					{
						MouseUp -= new MouseEventHandler(OnFrameMouseUp);
					}
				}
			}
		}

		public bool IsDirty
		{
			get
			{
				return m_bDirty;
			}
			set
			{
				m_bDirty = value;
			}
		}
		/// <summary>
		/// Toggles Enabled on each frame currently in m_colFrames; frames added later keep their
		/// own state until this value changes again.
		/// </summary>
		public bool ReadOnly
		{
			get
			{
				return m_bReadOnly;
			}
			set
			{
				if (m_bReadOnly != value)
				{
					m_bReadOnly = value;
					foreach (Control ctrl in m_colFrames)
					{
						ctrl.Enabled = !m_bReadOnly;
					}
				}
			}
		}
		/// <summary>
		/// Assigning it re-runs UpdateDependencies at once, even when the value is unchanged.
		/// </summary>
		public bool ApplyDependencies
		{
			get
			{
				return m_bEditApplyDependencies;
			}
			set
			{
				m_bEditApplyDependencies = value;
				UpdateDependencies();
			}
		}

		public Localize LocalizationSource
		{
			get
			{
				return m_localize;
			}
			set
			{
				m_localize = value;
			}
		}
		#endregion


		#region Constructor
		/// <summary>
		/// Fields are set before InitializeComponent, as the comment below explains. If any step
		/// throws, bOk stays false and the finally block disposes the half-built control before the
		/// exception goes on to the caller.
		/// </summary>
		public DynamicParameterDisplay(IFormulaValueProvider formulaDataProvider, Options opt)
		{
			bool bOk = false;
			try
			{
				m_bReload = false;
				SupressUpdate = false;
				m_options = opt;
				//Initialize variables first then add components
				//This fixes a bug where the painting occurs before initialization is done
				m_bEditMode = false;
				m_bEditApplyDependencies = true;
				bFrameMove = false;
				m_bSoftEvents = false;
				m_bReadOnly = false;

				m_localize = null;
				InitializeComponent();
				// Localize is created only after InitializeComponent, from the Base member of the
				// supplied options.
				m_localize = new Localize(opt.Base);

				m_colFrames = new List<Control>();
				m_colFrameDependency = new Dictionary<Control, string>();
				m_colDefinedParams = new Dictionary<string, ParamField>();

				m_bDirty = false;
				// No handler can be attached while the constructor is still running, so this raise
				// only resets the flag's visible state.
				raise_DirtyChanged(this, null);

				m_iFrameIndex = 1;

				m_formulaDataProvider = formulaDataProvider;

				bOk = true;
			}
			finally
			{
				if (!bOk)
				{
					base.Dispose(true);
				}
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Marks the panel dirty, moves the field into the target container, then positions it next
		/// to a sibling. AdjustControlPositions afterwards recomputes each Top from the field's Row
		/// and orders the fields in a row by their Left, so the Left adjustments here decide
		/// left-to-right order.
		/// </summary>
		public void MoveControl(ParamField ctrl, ParamField ctrlSibling, Control container, RelMoveCodes moveType)
		{
			Control oldContainer = null;
			ParamField otherParamField = null;
			ParamField testCtrlSibling = null;
			otherParamField = null;
			oldContainer = null;
			m_bDirty = true;
			raise_DirtyChanged(this, null);
			if (ctrl.Container != null)
			{
				oldContainer = ctrl.Container;
			}
			// When the field changes container, the old container is laid out again so the gap it
			// leaves is closed.
			if ((object)oldContainer != (object)container)
			{
				ctrl.Container = container;
				if (oldContainer != null)
				{
					AdjustControlPositions(oldContainer);
				}
			}
			// MoveToEnd, or MoveAfter with no sibling, looks for the field with the largest Top in
			// the target container; the moved field already belongs to it and is counted. An empty
			// container puts the field at Top 40.
			if (moveType == RelMoveCodes.constMoveToEnd || ctrlSibling == null && moveType == RelMoveCodes.constMoveAfter)
			{
				ctrlSibling = null;
				int iVal = -1;
				foreach (ParamField cp in m_colDefinedParams.Values)
				{
					if ((object)cp.Container == (object)container)
					{
						if (iVal == -1 || cp.Top > iVal)
						{
							ctrlSibling = cp;
							iVal = ctrlSibling.Top;
						}
					}
				}

				if (ctrlSibling != null)
				{
					ctrl.Top = ctrlSibling.Top + 1;
				}
				else
				{
					ctrl.Top = 40;
				}

				AdjustControlPositions(container);
			}
			else if (moveType == RelMoveCodes.constMoveToStart || ctrlSibling != null && moveType == RelMoveCodes.constMoveBefore)
			{
				ctrlSibling = null;
				int iVal = -1;
				foreach (ParamField cp in m_colDefinedParams.Values)
				{
					if ((object)cp.Container == (object)container)
					{
						if (iVal == -1 || cp.Top < iVal)
						{
							ctrlSibling = cp;
							iVal = ctrlSibling.Top;
						}
					}
				}
				if (ctrlSibling != null)
				{
					ctrl.Top = ctrlSibling.Top - 1;
				}
				else
				{
					ctrl.Top = 40;
				}
				AdjustControlPositions(container);

			}
			else if (moveType == RelMoveCodes.constMoveAfter) //after a particular field
			{
				ctrl.Top = ctrlSibling.Top + 1;
				AdjustControlPositions(container);

			}
			else if (moveType == RelMoveCodes.constMoveBefore) //before a particular field
			{
				ctrl.Top = ctrlSibling.Top - 1;
				AdjustControlPositions(container);

			}
			else if (moveType == RelMoveCodes.constMoveLeft && ctrlSibling != null) //left of a particular field
			{
				ctrl.Top = ctrlSibling.Top;
				ctrl.Left = ctrlSibling.Left;
				ctrlSibling.Left = ctrlSibling.Left + 1;
				AdjustControlPositions(container);
			}
			else if (moveType == RelMoveCodes.constMoveRight && ctrlSibling != null) //right of a particular field
			{
				ctrl.Top = ctrlSibling.Top;
				ctrl.Left = ctrlSibling.Left + 1;
				AdjustControlPositions(container);
			}
		}

		/// <summary>
		/// Empties the panel completely: tooltips, child controls, frame lists and fields. Handlers
		/// are detached first so the removed fields no longer call back into this control, and the
		/// panel is marked dirty because its content changed.
		/// </summary>
		public void Clear()
		{
			ParamField param = null;

			toolTips.RemoveAll();
			Controls.Clear();

			m_bDirty = true;
			raise_DirtyChanged(this, null);
			m_colFrames.Clear();
			m_colFrameDependency.Clear();
			foreach (ParamField parameter in m_colDefinedParams.Values)
			{
				parameter.ParamMouseUp -= new MouseEventHandler(OnParamMouseUp);
				parameter.FieldValueChanged -= new ParamField.FieldValueChangedDelegate(OnFieldValueChanged);
			}
			m_colDefinedParams.Clear();
			m_iFrameIndex = 1;
		}

		/// <summary>
		/// Returns each field's Name rather than its key, so a radio group named Mode with three
		/// options contributes "Mode" three times.
		/// </summary>
		public List<string> GetParameterNames()
		{
			List<string> rtn = null;
			string sKey = null;
			rtn = new List<string>();
			foreach (string entry in m_colDefinedParams.Keys)
			{
				rtn.Add(m_colDefinedParams[entry].Name);
			}

			return rtn;
		}

		/// <summary>
		/// Tries the dictionary key first, then the first field whose Name matches in enumeration
		/// order; for a radio group that returns one of its options. Returns null when nothing
		/// matches.
		/// </summary>
		public ParamField findParam(string sVariableName)
		{
			ParamField rtn = null;
			string sKey = null;
			rtn = null;
			if (m_colDefinedParams.ContainsKey(sVariableName))
			{
				rtn = m_colDefinedParams[sVariableName];
			}
			if (rtn == null)
			{
				foreach (string entry in m_colDefinedParams.Keys)
				{
					if (m_colDefinedParams[entry].Name == sVariableName)
					{
						rtn = m_colDefinedParams[entry];
						break;
					}
				}
			}

			return rtn;
		}

		/// <summary>
		/// Collects either the field with that exact key or every field with that Name. A candidate
		/// counts as visible when its own Dependency is empty or gives "1" and its container's
		/// frame formula (if one is registered) is empty or gives "1". Returns true at the first
		/// visible candidate, and false for an unknown name.
		/// </summary>
		public bool IsControlVisible(string sName)
		{
			bool rtn;
			ParamField ctrl;
			List<ParamField> dictParams = null;
			string sFrameDependency;
			string sValue = null;
			ctrl = null;
			sFrameDependency = null;
			dictParams = new List<ParamField>();
			rtn = false;
			if (m_colDefinedParams.ContainsKey(sName))
			{
				dictParams.Add(m_colDefinedParams[sName]);
			}
			else
			{
				foreach (var entry in m_colDefinedParams.Keys)
				{
					if (m_colDefinedParams[entry].Name == sName)
					{
						dictParams.Add(m_colDefinedParams[entry]);
					}
				}
			}
			foreach (ParamField loopVar in dictParams)
			{
				ctrl = loopVar;
				rtn = true;
				if (!string.IsNullOrEmpty(ctrl.Dependency))
				{
					rtn = (FormulaInterpreter.ComputeValue(ctrl.Dependency, m_formulaDataProvider, true) == "1");
				}
				if (rtn && m_colFrameDependency.ContainsKey(ctrl.Container))
				{
					sFrameDependency = m_colFrameDependency[ctrl.Container];
					rtn = false;
					if (string.IsNullOrEmpty(sFrameDependency) || (FormulaInterpreter.ComputeValue(sFrameDependency, m_formulaDataProvider, true) == "1"))
					{
						rtn = true;
					}
				}
				if (rtn)
				{
					break;
				}
			}

			return rtn;
		}

		/// <summary>
		/// Builds inside SuspendLayout/ResumeLayout so the many child additions are laid out once.
		/// The load itself raises the dirty flag, so the flag is cleared afterwards; a null node
		/// adds nothing but still clears it.
		/// </summary>
		public void FromXML(XmlNode xmlNode)
		{
			SuspendLayout();
			if (xmlNode != null)
			{
				FromXml(xmlNode, this);
				NormalizeFrames(this);
				UpdateDependencies();
			}

			m_bDirty = false;
			raise_DirtyChanged(this, null);
			ResumeLayout(true);
		}

		public bool Reloading
		{
			get
			{
				return m_bReload;
			}
			set
			{
				m_bReload = value;
			}
		}

		/// <summary>
		/// Same lookup order as findParam (key, then first matching Name); returns null when the
		/// variable is unknown.
		/// </summary>
		public string GetVariableValue(string sVarName)
		{
			string sRtn = null;
			ParamField param;
			ParamField paramTest = null;
			param = null;
			sRtn = null;
			paramTest = null;
			if (m_colDefinedParams.TryGetValue(sVarName, out paramTest))
			{
				sRtn = paramTest.Value;
			}
			else
			{
				foreach (ParamField loopVar in m_colDefinedParams.Values)
				{
					param = loopVar;
					if (param.Name == sVarName)
					{
						sRtn = param.Value;
						break;
					}
				}
			}
			return sRtn;
		}
		/// <summary>
		/// Matches by Name only and sets just the first match; an unknown name is ignored silently.
		/// </summary>
		public void SetVariableValue(string sVarName, string sVarValue)
		{
			ParamField param = null;
			foreach (ParamField loopVar in m_colDefinedParams.Values)
			{
				param = loopVar;
				if (param.Name == sVarName)
				{
					param.Value = sVarValue;
					break;
				}
			}
		}

		/// <summary>
		/// Compares as text after padding the shorter string with a decimal point (if it has none)
		/// and trailing zeros, with no numeric parsing. Both null gives true, one null gives false.
		/// "2" vs "2.00" gives "2.00" on both sides and true; "1" vs "01" gives "1." vs "01" and
		/// false.
		/// </summary>
		public bool CompareNumericStrings(string _a, string _b)
		{
			if (_a == null && _b != null)
				return false;

			if (_a != null && _b == null)
				return false;

			if (_a == null && _b == null)
				return true;

			if (_a.Length > _b.Length)
			{
				if (_b.IndexOf('.') < 0)
				{
					_b += ".";
				}
				_b+= new string('0', _a.Length - _b.Length);
			}
			else if (_b.Length > _a.Length)
			{
				if (_a.IndexOf('.') < 0)
				{
					_a += ".";
				}
				_a += new string('0', _b.Length - _a.Length);
			}

			return _a == _b;
		}

		/// <summary>
		/// Re-evaluates visibility, enabled state and defaults for every field and frame, then lays
		/// everything out. Returns a (Name, new value) pair for each value it overwrote, and a name
		/// can appear more than once. SupressUpdate and each field's BatchUpdate stay set until the
		/// finally block, which also runs if a formula throws.
		/// </summary>
		public List<KeyValuePair<string, string>> UpdateDependencies(bool _applyDefault)
		{
			ParamField param;
			string sDependency;
			string sValue;
			string sCurValue;
			string sDefValue;
			Control ctrl;
			Dictionary<string, string> dictDependencies;
			Control cp;
			bool rpt;
			List<KeyValuePair<string, string>> rtn = null;
			ParamField clsParam;
			bool bVisible;
			param = null;
			sDependency = null;
			dictDependencies = null;
			cp = null;
			clsParam = null;
			sCurValue = null;
			sDefValue = null;
			sValue = null;
			ctrl = null;
			cp = null;
			clsParam = null;
			rtn = new List<KeyValuePair<string, string>>();
			try
			{
				SupressUpdate = true;
				SuspendLayout();
				foreach (ParamField loopVar in m_colDefinedParams.Values)
				{
					loopVar.BatchUpdate = true;
				}
				// With evaluation off, which is the state while editing, every field and frame is
				// forced visible and enabled.
				if (!m_bEditApplyDependencies)
				{
					foreach (ParamField loopVar in m_colDefinedParams.Values)
					{
						clsParam = loopVar;
						clsParam.Visible = true;
						clsParam.Enabled = true;
					}
					foreach (Control loopVar in m_colFrames)
					{
						cp = loopVar;
						cp.Visible = true;
					}

				}
				else
				{

					// Caches formula results by formula text for the rest of this call, so a
					// formula shared by many fields is computed once.
					dictDependencies = new Dictionary<string, string>();
					rpt = true;
					// Repeats while a pass overwrites any value, because a changed value can
					// change the result of other fields' formulas.
					while (rpt)
					{
						rpt = false;
						foreach (ParamField loopVar in m_colDefinedParams.Values)
						{
							param = loopVar;
							// Label fields take no part in visibility or default resets; they are
							// still checked for IsEnabled below.
							if (param.ValidationType != ValidationTypes.Label)
							{
								sDependency = param.Dependency;
								if (!string.IsNullOrEmpty(sDependency))
								{
									if (!dictDependencies.TryGetValue(sDependency, out sValue))
									{
										sValue = FormulaInterpreter.ComputeValue(sDependency, m_formulaDataProvider, true);
										dictDependencies.Add(sDependency, sValue);
									}
									// A hidden field whose Tag has no '{' (so not a radio option)
									// is reset to its default. DefaultDependency is first expanded
									// into a fresh Default, True/False are normalised to 1/0, and
									// the value is overwritten only when the two still differ;
									// "True" against "1" counts as equal.
									param.Visible = (sValue == "1");
									if (sValue != "1" && param.Tag != null && 0 > param.Tag.ToString().IndexOf('{'))
									{
										sDependency = param.DefaultDependency;
										if (!string.IsNullOrEmpty(sDependency))
										{
											if (!dictDependencies.TryGetValue(sDependency, out sValue))
											{
												sValue = ExpandEmbeddedFunctions(sDependency, m_formulaDataProvider, m_bEditMode);
												dictDependencies.Add(sDependency, sValue);
											}
											param.Default = sValue;
										}
										sCurValue = param.Value;
										if (string.Compare(sCurValue, "True", true) == 0)
											sCurValue = "1";
										else if (string.Compare(sCurValue, "False", true) == 0)
											sCurValue = "0";

										sDefValue = param.Default;
										if (string.Compare(sDefValue, "True", true) == 0)
											sDefValue = "1";
										else if (string.Compare(sDefValue, "False", true) == 0)
											sDefValue = "0";


										if (!CompareNumericStrings(sCurValue, sDefValue))
										{
											param.Value = param.Default;
											rpt = true;

											KeyValuePair<string, string> kvp = new KeyValuePair<string, string>(param.Name, param.Value);
											rtn.Add(kvp);
										}
									}
								}
							}
							// IsEnabled is a separate formula; its "1" result enables the field
							// and anything else disables it.
							sDependency = param.IsEnabled;
							if (!string.IsNullOrEmpty(sDependency))
							{
								if (!dictDependencies.TryGetValue(sDependency, out sValue))
								{
									sValue = FormulaInterpreter.ComputeValue(sDependency, m_formulaDataProvider, true);
									dictDependencies.Add(sDependency, sValue);
								}
								param.Enabled = (sValue == "1");
							}
							// With _applyDefault, a value that still equals the old default
							// follows the new default: old default "5", value "5", new default "7"
							// makes the value "7", while a value of "6" that the user entered is
							// left alone. Default always becomes the new result.
							if (_applyDefault)
							{
								sDependency = param.DefaultDependency;
								if (!string.IsNullOrEmpty(sDependency))
								{
									if (!dictDependencies.TryGetValue(sDependency, out sValue))
									{
										sValue = ExpandEmbeddedFunctions(sDependency, m_formulaDataProvider, m_bEditMode);
										dictDependencies.Add(sDependency, sValue);
									}
									sCurValue = param.Value;

									if (string.Compare(sCurValue, "True", true) == 0)
										sCurValue = "1";
									else if (string.Compare(sCurValue, "False", true) == 0)
										sCurValue = "0";

									sDefValue = param.Default;
									if (string.Compare(sDefValue, "True", true) == 0)
										sDefValue = "1";
									else if (string.Compare(sDefValue, "False", true) == 0)
										sDefValue = "0";

									if (!CompareNumericStrings(sCurValue, sValue) && CompareNumericStrings(sCurValue, sDefValue))
									{
										param.Value = sValue;
										rpt = true;

										KeyValuePair<string, string> kvp = new KeyValuePair<string, string>(param.Name, param.Value);
										rtn.Add(kvp);
									}
									param.Default = sValue;
								}
							}
						}
						// Frames are evaluated on every pass without the cache. A frame is hidden
						// only when it has FrameSettings with a non-empty Dependency that does not
						// give "1"; other frames stay visible.
						foreach (Control loopVar in m_colFrames)
						{
							ctrl = loopVar;
							if (ctrl.Tag != null && typeof(FrameSettings).IsInstanceOfType(ctrl.Tag) && !string.IsNullOrEmpty(((FrameSettings)ctrl.Tag).Dependency) && !(FormulaInterpreter.ComputeValue(((FrameSettings)ctrl.Tag).Dependency, m_formulaDataProvider, true) == "1"))
							{
								bVisible = false;
							}
							else
							{
								bVisible = true;
							}
							if (ctrl.Tag != null && typeof(FrameSettings).IsInstanceOfType(ctrl.Tag))
							{
								((FrameSettings)ctrl.Tag).Visible = bVisible;
							}
							ctrl.Visible = bVisible;
						}
					}
				}
				// The order matters: field positions are computed from the frames' final widths
				// and heights, so frame sizing comes first.
				AdjustFrameWidths(this);
				AdjustFrameHeights(this);
				foreach (Control loopVar in m_colFrames)
				{
					ctrl = loopVar;
					if (ctrl.Tag == null || !typeof(FrameSettings).IsInstanceOfType(ctrl.Tag) || ((FrameSettings)ctrl.Tag).Visible)
					{
						AdjustControlPositions(ctrl);
					}
				}
			}
			finally
			{
				foreach (ParamField loopVar in m_colDefinedParams.Values)
				{
					loopVar.BatchUpdate = false;
				}
				ResumeLayout(true);
				SupressUpdate = false;
			}

			return rtn;
		}

		/// <summary>
		/// The usual call: reapplies visibility and enabled state but does not push new defaults
		/// into unchanged values.
		/// </summary>
		public List<KeyValuePair<string, string>> UpdateDependencies()
		{
			List<KeyValuePair<string, string>> retVal = UpdateDependencies(false);
			return retVal;
		}

		/// <summary>
		/// Checks the candidate against both Name and Tag, which is how AddParameter picks free
		/// name{OptionN} keys.
		/// </summary>
		public bool IsNameDuplicated(string sName)
		{
			ParamField param = null;
			bool bDuplicateName = false;
			foreach (ParamField loopVar in m_colDefinedParams.Values)
			{
				param = loopVar;
				if (param.Name == sName || param.Tag == sName)
				{
					bDuplicateName = true;
					break;
				}
			}
			return bDuplicateName;
		}



		/// <summary>
		/// Places the fields of one container. Fields are grouped by Row, and rows are visited from
		/// 0 upward while consecutive numbers exist, so a row after a gap in the numbering is not
		/// moved. Each row gets a Top, and its fields get Left and Width in order of their current
		/// Left. A second pass then copies position and width from any field named in AlignField.
		/// </summary>
		void AdjustControlPositions(Control container)
		{
			ParamField param;
			Dictionary<int, List<ParamField>> dictRows = null;
			param = null;
			int iRow;
			int iTop;
			int iAvg;
			int iIncr;
			bool bMore;
			int iLeft;
			int iLeastLeft;
			int iCount;
			List<ParamField> listProcessed = null;
			ParamField nextParam = null;
			dictRows = new Dictionary<int, List<ParamField>>();
			foreach (ParamField loopVar in m_colDefinedParams.Values)
			{
				param = loopVar;
				if ((object)param.Container == (object)container)
				{
					if (!dictRows.ContainsKey(param.Row))
					{
						dictRows.Add(param.Row, new List<ParamField>());
					}
					dictRows[param.Row].Add(param);
				}
			}
			//Get the average height and set position

			double dAvg;

			// A GroupBox spaces rows Height/(rows+1) apart, starting half a step down plus 4 to
			// clear the caption: Height 120 with 2 rows gives 40, so the rows sit at 24 and 64.
			// Other containers use (Height-4)/rows from Top 4: Height 104 with 2 rows puts them at
			// 4 and 54.
			if (container.GetType().Name == "GroupBox")
			{
				dAvg = (double)container.Height / (dictRows.Count + 1);
				iTop = (int)(dAvg / 2) + 4;
			}
			else
			{
				if (dictRows.Count > 0)
				{
					dAvg = (container.Height - 4d) / dictRows.Count;
				}
				else
				{
					dAvg = container.Height - 4d;
				}
				iTop = 4;
			}

			for (iRow = 0; dictRows.ContainsKey(iRow); iRow++)
			{
				listProcessed = new List<ParamField>();
				foreach (ParamField loopVar in dictRows[iRow])
				{
					param = loopVar;
					param.Top = iTop;
				}
				iTop = (int)(iTop + dAvg);

				//Get the average width
				iAvg = (container.Width - 12) / dictRows[iRow].Count;

				//Adjust the width
				iLeft = 6;
				bMore = true;
				iCount = 0;
				// Each pass picks the unprocessed field with the smallest Left and assigns its
				// Left and Width; a nonzero SetCtlWidth overrides the computed width.
				while (bMore)
				{
					bMore = false;
					iLeastLeft = -1;
					foreach (ParamField loopVar in dictRows[iRow])
					{
						param = loopVar;
						if (!listProcessed.Contains(param))
						{
							if (iLeastLeft == -1 || param.Left < iLeastLeft)
							{
								iLeastLeft = param.Left;
								nextParam = param;
								bMore = true;
							}
						}
					}
					if (bMore)
					{
						iCount += 1;
						nextParam.Left = iLeft;
						if (iCount < dictRows[iRow].Count)
						{
							if (nextParam.SetCtlWidth != 0)
							{
								nextParam.Width = nextParam.SetCtlWidth;
							}
							else
							{
								// Leaves an 8-pixel gap after the field and clamps at 0 so a
								// narrow container cannot produce a negative width.
								nextParam.Width = iAvg > 8 ? iAvg - 8 : 0;
							}
						}
						else
						{
							// A right-anchored field is moved so its right edge sits 6 pixels
							// inside the container's Bounds.Right.
							if (nextParam.AnchorSetting == AnchorSettings.Right)
							{
								nextParam.Left = (container.Bounds.Right - (nextParam.Width + 6));
							}
							if (nextParam.SetCtlWidth != 0)
							{
								nextParam.Width = nextParam.SetCtlWidth;
							}
							else
							{
								nextParam.Width = iAvg > 0 ? iAvg : 0;
							}
							iLeft += iAvg;
							listProcessed.Add(nextParam);
						}
					}
				}
			}
			//Do the alignment
			foreach (ParamField loopVar in m_colDefinedParams.Values)
			{
				param = loopVar;
				int iNextWidth;
				if (!string.IsNullOrEmpty(param.AlignField) && m_colDefinedParams.ContainsKey(param.AlignField))
				{
					nextParam = m_colDefinedParams[param.AlignField];
					iLeft = nextParam.Left + nextParam.Container.Left - param.Container.Left;
					if (nextParam.Container.Parent != null && nextParam.Container.Parent.Parent != null && param.Container.Parent != null && param.Container.Parent.Parent != null)
					{
						// When either container sits in a tab page, the offsets of the tab page
						// and the tab control are added or removed as well, because the two Lefts
						// are otherwise relative to different parents.
						if (nextParam.Container.Parent.Name.StartsWith("TabPage"))
						{
							iLeft += nextParam.Container.Parent.Parent.Left + nextParam.Container.Parent.Left;
						}
						if (param.Container.Parent.Name.StartsWith("TabPage"))
						{
							iLeft -= param.Container.Parent.Parent.Left + param.Container.Parent.Left;
						}
					}

					iNextWidth = nextParam.Width;
					param.Left = iLeft;
					param.Width = iNextWidth;
				}

			}
		}

		/// <summary>
		/// Builds the right-click menu. sender pairs the clicked control with the click point and
		/// is stored in each item's Tag for the handlers. index always points at the item just
		/// added, so its Enabled or Checked state can be set through Items[index].
		/// </summary>
		ContextMenuStrip CreateContextMenu(KeyValuePair<object, Point> sender, object paramField)
		{
			int index;
			ContextMenuStrip panelContextMenu = null;
			FrameSettings settings = null;
			panelContextMenu = new ContextMenuStrip();
			index = -1;
			// On the bare panel only "Add frame" works; the other entries are added disabled so
			// the menu keeps the same shape.
			if (sender.Key == (object)this)
			{
				index += 1;
				panelContextMenu.Items.Add("Add frame", null, new EventHandler(OnMenuAddFrameClick)).Tag = sender;
				index += 1;
				panelContextMenu.Items.Add("Delete").Enabled = false;
				index += 1;
				panelContextMenu.Items.Add("Rename").Enabled = false;
				index += 1;
				panelContextMenu.Items.Add("Border").Enabled = false;
				index += 1;
				panelContextMenu.Items.Add("Add parameter").Enabled = false;

			}
			else
			{
				settings = null;
				// settings stays null when the clicked control carries no FrameSettings, which
				// disables Rename and Border below.
				if (typeof(Control).IsInstanceOfType(sender.Key) && typeof(FrameSettings).IsInstanceOfType(((Control)sender.Key).Tag))
				{
					settings = (FrameSettings)((Control)sender.Key).Tag;
				}
				index += 1;
				panelContextMenu.Items.Add("Add Frame");
				((ToolStripMenuItem)panelContextMenu.Items[index]).DropDown.Items.Add("Above", null, new EventHandler(OnMenuAddFrameClick)).Tag = sender;
				((ToolStripMenuItem)panelContextMenu.Items[index]).DropDown.Items.Add("Below", null, new EventHandler(OnMenuAddFrameClick)).Tag = sender;
				((ToolStripMenuItem)panelContextMenu.Items[index]).DropDown.Items.Add("Left", null, new EventHandler(OnMenuAddFrameClick)).Tag = sender;
				((ToolStripMenuItem)panelContextMenu.Items[index]).DropDown.Items.Add("Right", null, new EventHandler(OnMenuAddFrameClick)).Tag = sender;
				index += 1;
				panelContextMenu.Items.Add("Delete", null, new EventHandler(OnMenuDeleteFrameClick)).Tag = sender;
				index += 1;
				// Enabled only when the menu was opened from a field, in which case that field is
				// the item's Tag.
				panelContextMenu.Items.Add("Delete parameter", null, new EventHandler(OnMenuDeleteParameterClick)).Tag = paramField;
				panelContextMenu.Items[index].Enabled = paramField != null;
				index += 1;
				panelContextMenu.Items.Add("Rename", null, new EventHandler(OnMenuRenameFrameClick)).Tag = sender;
				// Rename needs a visible caption, so it is offered only for bordered frames.
				panelContextMenu.Items[index].Enabled = settings != null && settings.ShowBorder;
				index += 1;
				panelContextMenu.Items.Add("Border", null, new EventHandler(OnMenuSetFrameBorderClick)).Tag = sender;
				((ToolStripMenuItem)panelContextMenu.Items[index]).Checked = settings != null && settings.ShowBorder;
				((ToolStripMenuItem)panelContextMenu.Items[index]).Enabled = settings != null;
				index += 1;
				panelContextMenu.Items.Add("Add parameter", null, new EventHandler(OnMenuAddParameterClick)).Tag = sender;
			}
			index += 1;
			// The check mark shows the current evaluation state; clicking it toggles that state in
			// OnMenuSetApplyDependencies.
			panelContextMenu.Items.Add("Apply dependencies", null, new EventHandler(OnMenuSetApplyDependencies)).Tag = sender;
			((ToolStripMenuItem)panelContextMenu.Items[index]).Checked = m_bEditApplyDependencies;


			index += 1;

			panelContextMenu.Items.Add(new ToolStripSeparator());
			index += 1;
			// Has no handler; choosing it just closes the menu.
			panelContextMenu.Items.Add("Cancel");

			return panelContextMenu;

		}

		/// <summary>
		/// Arms a frame drag on a left press over a Panel or GroupBox frame. As in the other
		/// handlers, exceptions are logged through Tracer and not rethrown, so a UI event cannot
		/// crash the host.
		/// </summary>
		void OnFrameMouseDown(object sender, MouseEventArgs e)
		{
			Exception exception = null;
			try
			{
				if (typeof(Panel).IsInstanceOfType(sender) || typeof(GroupBox).IsInstanceOfType(sender))
				{
					if (e.Button == MouseButtons.Left)
					{
						bFrameMove = true;
						Point loc = e.Location;
						frameMoveStart = loc;

					}
				}
			}
			catch (Exception ex)
			{
				exception = ex;
				Tracer.Exception(exception);
			}
		}

		void OnFrameMouseMove(object sender, MouseEventArgs e)
		{
			Exception exception = null;
			try
			{
				if (typeof(Panel).IsInstanceOfType(sender) || typeof(GroupBox).IsInstanceOfType(sender))
				{
					if (e.Button == MouseButtons.Left && bFrameMove)
					{
						float val;
						Point loc, loc2;
						loc = e.Location;
						loc2 = e.Location;

						// Starts the drag only after a move of at least 3 pixels: a move of (2,2)
						// is about 2.83 and is ignored, while (3,0) starts it. DoDragDrop does not
						// return until the drop ends, so the flag is cleared afterwards.
						val = (float)Math.Sqrt(Math.Pow(loc.X - frameMoveStart.X, 2) + Math.Pow(loc2.Y - frameMoveStart.Y, 2));
						if (val >= 3)
						{
							DoDragDrop(sender, DragDropEffects.Move);
							bFrameMove = false;
						}
					}
				}
			}
			catch (Exception ex)
			{
				exception = ex;
				Tracer.Exception(exception);
			}
		}

		/// <summary>
		/// A right click opens the frame menu at the click point converted to screen coordinates.
		/// Any button release ends a pending frame drag.
		/// </summary>
		void OnFrameMouseUp(object sender, MouseEventArgs e)
		{
			ContextMenuStrip panelContextMenu = null;
			Exception exception = null;
			try
			{
				if (e.Button == MouseButtons.Right)
				{
					Point loc;
					Point loc2;
					KeyValuePair<object, Point> kvp;
					loc2 = e.Location;
					kvp = new KeyValuePair<object, Point>(sender, loc2);
					panelContextMenu = CreateContextMenu(kvp, null);
					panelContextMenu.Tag = sender;
					loc = e.Location;
					Point loc3 = ((Control)sender).PointToScreen(loc);
					panelContextMenu.Show(loc3);
				}
				bFrameMove = false;
			}
			catch (Exception ex)
			{
				exception = ex;
				Tracer.Exception(exception);
			}
		}

		/// <summary>
		/// Same as the frame menu, but opened for the field's container with the field passed
		/// along, which enables "Delete parameter".
		/// </summary>
		void OnParamMouseUp(object sender, MouseEventArgs e)
		{
			ContextMenuStrip panelContextMenu = null;
			Exception exception = null;
			try
			{
				if (e.Button == MouseButtons.Right)
				{
					Point loc;
					Point loc2;
					KeyValuePair<object, Point> kvp;
					loc2 = e.Location;
					kvp = new KeyValuePair<object, Point>(((ParamField)sender).Container, loc2);
					panelContextMenu = CreateContextMenu(kvp, sender);
					panelContextMenu.Tag = ((ParamField)sender).Container;
					loc = e.Location;
					Point loc3 = ((ParamField)sender).Container.PointToScreen(loc);
					panelContextMenu.Show(loc3);
				}
				bFrameMove = false;
			}
			catch (Exception ex)
			{
				exception = ex;
				Tracer.Exception(exception);
			}
		}

		/// <summary>
		/// Allows a Move when the dragged data is a GroupBox, Panel or ParamField and the target is
		/// not the dragged object itself; otherwise Effect keeps its default, which refuses the
		/// drop. Formats are matched by full type name.
		/// </summary>
		void OnDragOver(object sender, DragEventArgs e)
		{
			List<string> formats = null;
			Exception exception = null;
			try
			{
				formats = new List<string>(e.Data.GetFormats());
				if (formats.Contains(typeof(GroupBox).FullName))
				{
					if (!typeof(GroupBox).IsInstanceOfType(sender) || (GroupBox)e.Data.GetData(typeof(GroupBox)) != (GroupBox)sender)
					{
						e.Effect = DragDropEffects.Move;
					}
				}
				else if (formats.Contains(typeof(Panel).FullName))
				{
					if (!typeof(Panel).IsInstanceOfType(sender) || (Panel)e.Data.GetData(typeof(Panel)) != (Panel)sender)
					{
						e.Effect = DragDropEffects.Move;
					}
				}
				else if (formats.Contains(typeof(ParamField).FullName))
				{
					if (!typeof(ParamField).IsInstanceOfType(sender) || (ParamField)e.Data.GetData(typeof(ParamField)) != (ParamField)sender)
					{
						e.Effect = DragDropEffects.Move;
					}
				}
			}
			catch (Exception ex)
			{
				exception = ex;
				Tracer.Exception(exception);
			}
		}

		/// <summary>
		/// Handles both kinds of drop. A frame is re-inserted around the frame it was dropped on,
		/// and the tree is then normalised and laid out. A field is moved into the target frame,
		/// into a new row or beside another field, and the old container's rows are closed up.
		/// </summary>
		void OnDragDrop(object sender, DragEventArgs e)
		{
			Control moveFrame;
			ParamField moveParameter;
			Control moveFrameTo;
			int iVal;
			Control moveFrameFrom;
			ParamField moveParameterFrom;
			Control containerFrom;
			List<string> formats = null;
			moveFrameTo = null;
			moveFrameFrom = null;
			moveParameter = null;
			moveParameterFrom = null;
			moveFrame = null;
			containerFrom = null;
			moveParameterFrom = null;
			int iOldRow;
			ParamField otherParamField;
			ParamField oldParamField = null;
			moveParameterFrom = null;
			otherParamField = null;
			int iNextLeft;
			Exception exception = null;
			try
			{
				formats = new List<string>(e.Data.GetFormats());
				if (formats.Contains(typeof(GroupBox).FullName) || formats.Contains(typeof(Panel).FullName))
				{
					if (formats.Contains(typeof(GroupBox).FullName))
					{
						moveFrame = (GroupBox)e.Data.GetData(typeof(GroupBox));
						if (typeof(GroupBox).IsInstanceOfType(sender) && (object)sender == (object)moveFrame)
						{
							moveFrame = null;
						}
					}
					else
					{
						moveFrame = (Panel)e.Data.GetData(typeof(Panel));
						if (typeof(Panel).IsInstanceOfType(sender) && (object)sender == (object)moveFrame)
						{
							moveFrame = null;
						}
					}
					if (null != moveFrame)
					{
						moveFrameFrom = (Control)sender;
						Point loc = new Point(e.X, e.Y);
						Point loc4 = moveFrameFrom.PointToClient(loc);
						int iMove;
						// Drop zones inside the target frame: left third means Left, right third
						// Right, and the middle is split into an upper half (Before) and a lower
						// half (After). Width 300, height 100, point (150,70): 150 falls in the
						// middle third and 70 ≥ 50, so After.
						if (loc4.X < moveFrameFrom.Width / 3)
						{
							iMove = FrameMoveLeft;
						}
						else if (loc4.X > moveFrameFrom.Width * 2 / 3)
						{
							iMove = FrameMoveRight;
						}
						else if (loc4.Y < moveFrameFrom.Height / 2)
						{
							iMove = FrameMoveBefore;
						}
						else
						{
							iMove = FrameMoveAfter;
						}

						AddFrame(moveFrameFrom, moveFrame, iMove);
						m_bDirty = true;
						raise_DirtyChanged(this, null);
						NormalizeFrames(this);

						Refresh(true);
					}
				}
				else if (formats.Contains(typeof(ParamField).FullName))
				{
					moveParameter = (ParamField)e.Data.GetData(typeof(ParamField));
					if (!typeof(ParamField).IsInstanceOfType(sender) || (object)moveParameter != (object)(ParamField)sender)
					{
						moveParameterFrom = null;
						moveFrameTo = null;
						containerFrom = moveParameter.Container;
						if (typeof(Control).IsInstanceOfType(sender))
						{
							moveFrameTo = (Control)sender;
						}
						else if (typeof(ParamField).IsInstanceOfType(sender))
						{
							moveParameterFrom = (ParamField)sender;
							moveFrameTo = moveParameterFrom.Container;
						}
						if (moveFrameTo != null)
						{
							iOldRow = moveParameter.Row;
							Point loc2 = new Point(e.X, e.Y);
							Point loc5 = moveFrameTo.PointToClient(loc2);
							moveParameter.Container = moveFrameTo;
							if (moveParameterFrom == null)
							{
								// For a drop on empty frame space, the new row goes just below the
								// last row whose field Top lies above the drop point, and rows at
								// or below it shift down one. With rows 0,1,2 at tops 10,40,70 and
								// a drop at Y 50, the field becomes row 2 and the old row 2
								// becomes 3. Above every field gives row 0.
								iVal = -1;
								foreach (ParamField loopVar in m_colDefinedParams.Values)
								{
									oldParamField = loopVar;
									if ((object)oldParamField.Container == (object)moveFrameTo && oldParamField.Row > iVal && oldParamField.Top < loc5.Y)
									{
										iVal = oldParamField.Row;
									}
								}
								iVal += 1;
								foreach (ParamField loopVar in m_colDefinedParams.Values)
								{
									otherParamField = loopVar;
									if ((object)otherParamField.Container == (object)moveFrameTo && otherParamField.Row >= iVal)
									{
										otherParamField.Row += 1;
									}
								}
								moveParameter.Row = iVal;
								AdjustControlPositions(moveFrameTo);
							}
							else
							{
								// For a drop on a field, the moved field joins that row and goes
								// before or after it, depending on which horizontal half of that
								// field the pointer was in.
								moveParameter.Row = moveParameterFrom.Row;
								RelMoveCodes iMove;
								if (loc5.X - moveParameterFrom.Left < moveParameterFrom.Width / 2)
								{
									iMove = RelMoveCodes.constMoveBefore;
								}
								else
								{
									iMove = RelMoveCodes.constMoveAfter;
								}
								MoveControl(moveParameter, moveParameterFrom, moveFrameTo, iMove);
							}
							// After a move out of another frame, if no field is left in the old
							// row, the rows below it move up one so the numbering stays gapless;
							// AdjustControlPositions stops at the first missing row.
							if ((object)moveFrameTo != (object)containerFrom)
							{
								iNextLeft = -1;
								foreach (ParamField loopVar in m_colDefinedParams.Values)
								{
									moveParameterFrom = loopVar;
									if ((object)moveParameterFrom.Container == (object)containerFrom && moveParameterFrom.Row == iOldRow)
									{
										iNextLeft = moveParameterFrom.Row;
										break;
									}
								}
								if (iNextLeft == -1)
								{
									foreach (ParamField loopVar in m_colDefinedParams.Values)
									{
										oldParamField = loopVar;
										if ((object)oldParamField.Container == (object)containerFrom && oldParamField.Row > iOldRow)
										{
											oldParamField.Row -= 1;
										}
									}
								}
								AdjustControlPositions(containerFrom);
							}
							m_bDirty = true;
							raise_DirtyChanged(this, null);


						}
					}
				}
			}
			catch (Exception ex)
			{
				exception = ex;
				Tracer.Exception(exception);
			}
		}

		/// <summary>
		/// Detaches the field, drops it from the dictionary, and disposes it when it is
		/// IDisposable. All tooltips are cleared, and each remaining field's Tooltip is then
		/// assigned again so its tooltip is set once more. The layout is then normalised and
		/// dependencies re-run.
		/// </summary>
		void OnMenuDeleteParameterClick(object sender, EventArgs e)
		{
			ParamField param;
			ToolStripMenuItem opt = null;
			param = null;
			Exception exception = null;
			try
			{
				if (typeof(ToolStripMenuItem).IsInstanceOfType(sender))
				{
					opt = (ToolStripMenuItem)sender;
					if (opt.Tag != null && typeof(ParamField).IsInstanceOfType(opt.Tag))
					{
						param = (ParamField)opt.Tag;

						param.Container = null;
						param.ParamMouseUp -= new MouseEventHandler(OnParamMouseUp);
						m_colDefinedParams.Remove(param.Name);
						if (param is IDisposable)
						{
							((IDisposable)param).Dispose();
						}

						toolTips.RemoveAll();
						ParamField curParamField = null;
						foreach (ParamField loopVar in m_colDefinedParams.Values)
						{
							curParamField = loopVar;
							curParamField.Tooltip = curParamField.Tooltip;
						}

						m_bDirty = true;
						raise_DirtyChanged(this, null);
						NormalizeFrames(this);
						UpdateDependencies();
					}
				}
			}
			catch (Exception ex)
			{
				exception = ex;
				Tracer.Exception(exception);
			}
		}

		/// <summary>
		/// Resizes the inline rename box as text is typed: the text is measured with "gW" appended
		/// as spare room, then half a pixel per character is taken off. Ten characters measuring 80
		/// wide give a width of 75. The Graphics object is disposed in finally.
		/// </summary>
		void OnRenameFrameTextChanged(object sender, EventArgs e)
		{
			Control ctrl = null;
			Graphics g = null;
			Exception exception = null;
			try
			{
				if (typeof(Control).IsInstanceOfType(sender))
				{
					ctrl = (Control)sender;
					g = null;
					try
					{
						g = ctrl.CreateGraphics();
						SizeF sz = g.MeasureString(ctrl.Text + "gW", ctrl.Font);
						SizeF offset = new SizeF((float)(ctrl.Text.Length / 2d), 0);
						Size iSize = new Size((int)(sz.Width - offset.Width), (int)Math.Ceiling(sz.Height));
						ctrl.Size = iSize;
					}
					finally
					{
						if (g != null)
						{
							((IDisposable)g).Dispose();
						}
					}
				}
			}
			catch (Exception ex)
			{
				exception = ex;
				Tracer.Exception(exception);
			}
		}

		/// <summary>
		/// Key handling for the inline rename box, whose Tag is the frame being renamed. Enter
		/// detaches both handlers before accepting, because accepting removes the box, which can
		/// raise LostFocus and would accept a second time. Escape puts back the caption stored in
		/// FrameSettings.Name and discards the box.
		/// </summary>
		void OnRenameFrameKeyDown(object sender, KeyEventArgs e)
		{
			Control ctrl = null;
			Control otherControl = null;
			Exception exception = null;
			try
			{
				if ((typeof(Control).IsInstanceOfType(sender) && typeof(Control).IsInstanceOfType(((Control)sender).Tag)))
				{
					ctrl = (Control)sender;
					if (e.KeyCode == Keys.Return)
					{
						ctrl.KeyDown -= new KeyEventHandler(OnRenameFrameKeyDown);
						ctrl.LostFocus -= new EventHandler(OnAcceptRenameFrame);
						OnAcceptRenameFrame(sender, e);
						e.SuppressKeyPress = true;
					}
					else if (e.KeyCode == Keys.Escape)
					{
						otherControl = (Control)ctrl.Tag;
						if (typeof(FrameSettings).IsInstanceOfType(otherControl.Tag))
						{
							otherControl.Text = ((FrameSettings)otherControl.Tag).Name;
						}

						ctrl.KeyDown -= new KeyEventHandler(OnRenameFrameKeyDown);
						ctrl.LostFocus -= new EventHandler(OnAcceptRenameFrame);
						ctrl.Parent.Controls.Remove(ctrl);
						if (ctrl is IDisposable)
						{
							((IDisposable)ctrl).Dispose();
						}
						e.SuppressKeyPress = true;
					}
				}
			}
			catch (Exception ex)
			{
				exception = ex;
				Tracer.Exception(exception);
			}
		}

		/// <summary>
		/// Commits the rename to both FrameSettings.Name (saved by ToXML) and the frame's visible
		/// Text, then marks the panel dirty and redraws. The box is always removed and disposed,
		/// even when the frame has no FrameSettings.
		/// </summary>
		void OnAcceptRenameFrame(object sender, EventArgs e)
		{
			TextBox ctrl = null;
			Control otherControl = null;
			Exception exception = null;
			try
			{
				if (typeof(TextBox).IsInstanceOfType(sender) && typeof(Control).IsInstanceOfType(((Control)sender).Tag))
				{
					ctrl = (TextBox)sender;
					otherControl = (Control)ctrl.Tag;
					if (typeof(FrameSettings).IsInstanceOfType(otherControl.Tag))
					{
						((FrameSettings)otherControl.Tag).Name = ctrl.Text;
						otherControl.Text = ctrl.Text;
						m_bDirty = true;
						raise_DirtyChanged(this, null);
						Refresh(true);
					}
					ctrl.Parent.Controls.Remove(ctrl);
					if (ctrl is IDisposable)
					{
						((IDisposable)ctrl).Dispose();
					}
				}
			}
			catch (Exception ex)
			{
				exception = ex;
				Tracer.Exception(exception);
			}
		}

		/// <summary>
		/// Flips dependency evaluation, re-applies it at once, and reports the new state to
		/// listeners.
		/// </summary>
		void OnMenuSetApplyDependencies(object sender, EventArgs e)
		{
			Exception exception = null;
			try
			{
				m_bEditApplyDependencies = !m_bEditApplyDependencies;
				UpdateDependencies();
				raise_ApplyDependenciesChanged(this, m_bEditApplyDependencies);
			}
			catch (Exception ex)
			{
				exception = ex;
				Tracer.Exception(exception);
			}
		}

		/// <summary>
		/// Opens ParameterDataEntry pre-filled from the field and, on OK, rebuilds the field
		/// through AddParameter with bUpdate set. The formula provider must also be an
		/// IMethodEditor; otherwise the cast throws and the exception is logged. The dialog's
		/// ValueList is passed as both the value and name lists.
		/// </summary>
		void OnParamFieldDoubleClick(object sender, EventArgs e)
		{
			ParameterDataEntry dlg;
			ParamField clsParamField = null;
			string[] arrParamNames = null;
			dlg = null;
			Exception exception = null;
			try
			{
				if (typeof(ParamField).IsInstanceOfType(sender))
				{
					clsParamField = (ParamField)sender;
					arrParamNames = new string[m_colDefinedParams.Count];
					m_colDefinedParams.Keys.CopyTo(arrParamNames, 0);
					dlg = new ParameterDataEntry((IMethodEditor)m_formulaDataProvider, m_options, m_bSoftEvents);
					dlg.ParameterName = clsParamField.Name;
					dlg.Caption = clsParamField.Caption;
					dlg.Tooltip = clsParamField.Tooltip;
					dlg.ValueType = clsParamField.ValueType;
					dlg.ValidationType = clsParamField.ValidationType;
					dlg.ValueList = clsParamField.ValueList;
					dlg.DefaultValue = clsParamField.Default;
					dlg.Alignment = clsParamField.Align;
					dlg.AlignWithList = arrParamNames;
					dlg.AlignWith = clsParamField.AlignField;
					dlg.Dependency = clsParamField.Dependency;
					dlg.IsEnabled = clsParamField.IsEnabled;
					dlg.IsLocked = clsParamField.UnlockType;
					dlg.Indent = clsParamField.Indent;
					if (DialogResult.OK == dlg.ShowDialog(this))
					{
						AddParameter(ref clsParamField, clsParamField.Container, clsParamField.Row, dlg.ParameterName, dlg.Caption, dlg.Tooltip, dlg.ValueType, dlg.ValidationType, dlg.ValueList, dlg.ValueList, dlg.DefaultValue, dlg.Alignment, dlg.AlignWith, dlg.Dependency, dlg.IsEnabled, dlg.IsLocked, dlg.Indent, true);
					}
					if (dlg != null)
					{
						((IDisposable)dlg).Dispose();
					}
				}
			}
			catch (Exception ex)
			{
				exception = ex;
				Tracer.Exception(exception);
			}
		}

		/// <summary>
		/// Creates or rebuilds a field and registers it under sName. With bUpdate, the entry under
		/// the field's old Name is removed first, so a rename does not leave a stale key. The
		/// control type is chosen from value and validation types, radio groups are expanded into
		/// one field per option, and the container is then laid out again.
		/// </summary>
		void AddParameter(ref ParamField clsParamField, Control container, int iRow, string sName, string sCaption, string sToolTip, ValueTypes vtType, ValidationTypes validType, List<string> listValues, List<string> listNames, string sDefaultValue, AlignTypes atAlign, string sAlignField, string sDependency, string sEnabled, ParamField.UnlockTypeCode objIsLocked, int iIndent, bool bUpdate)
		{
			ParamField addParam;
			int i;
			ControlTypes nextControlType;
			ParamField loopParam;
			ParamField nextParam;
			List<string> lstOriginalNames;
			string sKey;
			List<string> listRadioNames;
			string sName2;
			string sValue;
			List<string> listRadioButtonEntries;
			nextParam = null;
			sKey = null;
			nextParam = null;
			addParam = null;
			listRadioButtonEntries = null;
			sName2 = null;
			loopParam = null;
			i = -1;
			nextParam = null;
			sKey = null;
			nextControlType = ControlTypes.None;
			m_bDirty = true;
			raise_DirtyChanged(this, null);
			if (bUpdate && m_colDefinedParams.ContainsKey(clsParamField.Name))
			{
				m_colDefinedParams[clsParamField.Name].ParamMouseUp -= new MouseEventHandler(OnParamMouseUp);
				m_colDefinedParams.Remove(clsParamField.Name);
			}
			if (m_bEditMode)
			{
				clsParamField.ParamMouseUp += new MouseEventHandler(OnParamMouseUp);
			}

			// Dictionary.Add throws when sName is already a key, for example when renaming onto
			// another field's name; the caller's handler logs it.
			m_colDefinedParams.Add(sName, clsParamField);

			// Boolean values become a checkbox, and discrete lists become a listbox when they have
			// more than 3 entries or radio buttons otherwise (4 values give a listbox, 3 give
			// radios); everything else is a textbox.
			if (vtType == ValueTypes.Boolean)
				nextControlType = ControlTypes.Checkbox;
			else if (validType == ValidationTypes.Discrete && listValues.Count > 3)
				nextControlType = ControlTypes.Listbox;
			else if (validType == ValidationTypes.Discrete)
				nextControlType = ControlTypes.Radio;
			else
				nextControlType = ControlTypes.Textbox;

			clsParamField.Name = sName;
			clsParamField.ValueType = vtType;
			clsParamField.ValidationType = validType;
			clsParamField.Default = sDefaultValue;
			// A new control is created only when the type changes. When the new type is radio,
			// every existing radio field in this container is unloaded and its key removed, so the
			// option set can be rebuilt from scratch.
			if (!clsParamField.IsOfType(nextControlType))
			{
				clsParamField.CreateControl(container, nextControlType);
				if (clsParamField.IsOfType(ControlTypes.Radio))
				{
					lstOriginalNames = new List<string>();
					foreach (ParamField loopVar in m_colDefinedParams.Values)
					{
						loopParam = loopVar;
						if (loopParam.IsOfType(ControlTypes.Radio) && (object)loopParam.Container == (object)container)
						{
							lstOriginalNames.Add(loopParam.Tag);
							loopParam.UnloadCtrls();
						}
					}
					foreach (string entry in lstOriginalNames)
					{
						sKey = entry;
						m_colDefinedParams[sKey].ParamMouseUp -= new MouseEventHandler(OnParamMouseUp);
						m_colDefinedParams.Remove(sKey);
					}
				}
			}
			clsParamField.Name = sName;
			clsParamField.ValueType = vtType;
			clsParamField.ValidationType = validType;
			clsParamField.Default = sDefaultValue;
			clsParamField.Row = iRow;
			clsParamField.Tag = sName;
			clsParamField.Caption = sCaption;
			clsParamField.Tooltip = sToolTip;
			clsParamField.SetValueList(listNames, listValues);
			clsParamField.Value = sDefaultValue;
			clsParamField.Align = atAlign;
			clsParamField.AlignField = sAlignField;
			clsParamField.Dependency = sDependency;
			clsParamField.IsEnabled = sEnabled;
			clsParamField.UnlockType = objIsLocked;
			clsParamField.Indent = iIndent;
			clsParamField.LabelAdjust = 0;

			if (nextControlType == ControlTypes.Listbox)
			{
				// A listbox is refilled in list order; listNames must hold at least as many
				// entries as listValues.
				clsParamField.Clear();

				for (i = 0; i < listValues.Count; i++)
				{
					clsParamField.AddValue(listValues[i], listNames[i]);
				}
			}
			else if (nextControlType == ControlTypes.Textbox && vtType == ValueTypes.Numeric && validType == ValidationTypes.Range)
			{
				// Numeric range textboxes get a label offset of 7.
				clsParamField.LabelAdjust = 7;
			}
			else if (nextControlType == ControlTypes.Radio)
			{
				// Radio groups become one field per caption. Existing radio fields in this
				// container are reused for the first captions, extra ones are unloaded, and new
				// fields are created for any captions left over. Every option keeps Name = sName
				// but gets its own key name{OptionN}.
				Dictionary<string, ParamField> dictNe = new Dictionary<string, ParamField>();
				i = 1;

				//create a list of strings driven by the captions
				listRadioNames = new List<string>((string[])listValues.ToArray());

				//create a list to hold the names of the controls we are goin to remove from
				//our List of controls we currently know about

				listRadioButtonEntries = new List<string>();

				//Loop thru the current list of controls with this container
				foreach (ParamField loopVar in m_colDefinedParams.Values)
				{

					loopParam = loopVar;

					if (loopParam.IsOfType(ControlTypes.Radio) && (object)loopParam.Container == (object)container)
					{
						//add the current existing control to the listRadioButtonEntries to remove
						//our old list
						listRadioButtonEntries.Add(loopParam.Tag);

						//check if our list of new caption items to insert for the radio array has
						//any entries
						if (listRadioNames.Count > 0)
						{
							//get the new fist item to use to populate into the existing radio array
							sName2 = listRadioNames[0];

							//then remove the item form the list so it doesn't get populated more than once.
							listRadioNames.RemoveAt(0);

							//add the current control to our new dictionary of radio buttons.
							dictNe.Add(loopParam.Tag, loopParam);

							//populate the new caption into the current existing control
							loopParam.Caption = sName2;
							// Name is the group name shared by every option, which is why lookups
							// by Name can return any one option.
							loopParam.Name = sName; //actual value when click

							//Now we need to generate a unique id.  This id will not be associated with
							//an actual field instance, but rather used as a key in the dictionary of 
							//all Dynamic parameter display controls

							while (IsNameDuplicated(sName + "{Option" + i + "}") || dictNe.ContainsKey(sName + "{Option" + i + "}"))
							{
								i++;
							}

							//Now we can get the tag value for the control
							loopParam.Tag = sName + "{Option" + i + "}";

							//Populate the rest of the properties
							loopParam.Tooltip = sToolTip;
							loopParam.ValueType = vtType;
							loopParam.ValidationType = validType;
							loopParam.SetValueList(listNames, listValues);
							loopParam.Default = sDefaultValue;
							// Only the option whose caption equals the default starts selected:
							// captions A, B, C with default B give values 0, 1, 0.
							loopParam.Value = loopParam.Caption == sDefaultValue ? "1" : "0";
							loopParam.Dependency = sDependency;
							loopParam.IsEnabled = sEnabled;
							loopParam.Indent = iIndent;


							loopParam.Visible = true;
							clsParamField = loopParam;
						}
						else
						{
							//there are more controls than items to insert, so unload this one.
							loopParam.UnloadCtrls();
						}
					}
				}

				//remove the entries from our original list
				foreach (string entry in listRadioButtonEntries)
				{
					sKey = entry;
					m_colDefinedParams[sKey].ParamMouseUp -= new MouseEventHandler(OnParamMouseUp);
					m_colDefinedParams.Remove(sKey);
				}

				//List of our New controls
				foreach (ParamField loopVar in dictNe.Values)
				{
					nextParam = loopVar;
					if (m_bEditMode)
					{
						nextParam.ParamMouseUp += new MouseEventHandler(OnParamMouseUp);
					}
					m_colDefinedParams.Add(nextParam.Tag, nextParam);
					clsParamField = nextParam;
				}
				//Add in any fresh controls and append them to the current list
				foreach (string entry in listRadioNames)
				{
					sValue = entry;

					
					// Fresh options get the shared tooltip setter and formula provider; in edit
					// mode they also get the drag, drop and double-click handlers that created
					// fields normally have.
					addParam = new ParamField(toolTips.SetToolTip, m_formulaDataProvider);
					addParam.CreateControl(container, ControlTypes.Radio);
					addParam.Caption = sValue;
					addParam.Name = sName; //actual value when click


					while (IsNameDuplicated(sName + "{Option" + i + "}") || dictNe.ContainsKey(sName + "{Option" + i + "}"))
					{
						i++;
					}
					addParam.Tag = sName + "{Option" + i + "}";


					//Populate the rest of the properties
					addParam.Tooltip = sToolTip;
					addParam.ValueType = vtType;
					addParam.ValidationType = validType;
					addParam.SetValueList(listNames, listValues);
					addParam.Default = sDefaultValue;
					addParam.Value = addParam.Caption == sDefaultValue ? "1" : "0";
					addParam.Visible = true;
					addParam.Dependency = sDependency;
					addParam.IsEnabled = sEnabled;
					addParam.Indent = iIndent;
					if (m_bEditMode)
					{
						addParam.DragMode = true;
						addParam.DoubleClick += new EventHandler(OnParamFieldDoubleClick);
						addParam.DragOver += new DragEventHandler(OnDragOver);
						addParam.DragDrop += new DragEventHandler(OnDragDrop);
					}
					if (m_bEditMode)
					{
						addParam.ParamMouseUp += new MouseEventHandler(OnParamMouseUp);
					}
					m_colDefinedParams.Add(addParam.Tag, addParam);
					clsParamField = addParam;
				}



			}

			clsParamField.Value = sDefaultValue;
			clsParamField.Visible = true;
			// The width pass has to run before positioning, because field widths are derived from
			// the container width.
			AdjustFrameWidths(container);
			AdjustControlPositions(container);
		}

		/// <summary>
		/// Places frame gpNew relative to frame ctrl (or as a new row when ctrl is the panel
		/// itself), wrapping ctrl in a direction panel when needed. A borderless Panel frame is
		/// first turned into a GroupBox when it is bordered or lands inside tabs; its m_colFrames
		/// entry is swapped and the old control is detached.
		/// </summary>
		void AddFrame(Control ctrl, Control gpNew, int iType)
		{
			GroupBox newGP = null;
			Panel newPanel;
			int index;
			Panel containerPanel = null;
			string sPanelName = null;
			newPanel = null;
			bool bTabbed = false;

			if (gpNew.Parent != null && typeof(TabPage).IsInstanceOfType(gpNew.Parent))
			{
				bTabbed = true;
			}
			else if (gpNew.Parent != null && gpNew.Parent.Parent != null && typeof(TabPage).IsInstanceOfType(gpNew.Parent.Parent))
			{
				bTabbed = true;
			}


			if (!typeof(GroupBox).IsInstanceOfType(gpNew))
			{
				if (gpNew.Tag != null && typeof(FrameSettings).IsInstanceOfType(gpNew.Tag))
				{
					if (bTabbed || ((FrameSettings)gpNew.Tag).ShowBorder)
					{
						((FrameSettings)gpNew.Tag).ShowBorder = true;
						newGP = new GroupBox();
						newGP.Name = gpNew.Name;
						newGP.Location = gpNew.Location;
						newGP.Size = gpNew.Size;
						newGP.Text = gpNew.Text;
						newGP.Tag = gpNew.Tag;
						// Always moves Controls[0], because adding a child to another collection
						// removes it from its old parent and shifts the indices.
						while (gpNew.Controls.Count > 0)
						{
							newGP.Controls.Add(gpNew.Controls[0]);
						}
						if (m_bEditMode)
						{
							// AllowDrop is set only on an STA thread, because OLE drag-and-drop
							// needs one.
							if (Thread.CurrentThread.ApartmentState == ApartmentState.STA)
							{
								newGP.AllowDrop = true;
							}
							newGP.DragEnter += new DragEventHandler(OnDragOver);
							newGP.DragOver += new DragEventHandler(OnDragOver);
							newGP.DragDrop += new DragEventHandler(OnDragDrop);
							newGP.MouseDown += new MouseEventHandler(OnFrameMouseDown);
							newGP.MouseMove += new MouseEventHandler(OnFrameMouseMove);
							newGP.MouseUp += new MouseEventHandler(OnFrameMouseUp);
						}
						if (m_colFrames.Contains(gpNew))
						{
							m_colFrames.Remove(gpNew);
							m_colFrames.Add(newGP);
						}
						if (gpNew.Parent != null)
						{
							gpNew.Parent.Controls.Remove(gpNew);
						}
						gpNew = newGP;
					}
				}
			}

			if ((object)ctrl == (object)this)
			{
				//Need to create a new panel and add the frame to that
				newPanel = new Panel();
				newPanel.Name = "FrameRow";
				newPanel.Location = new Point(0, 0);
				newPanel.Size = ctrl.Size;
				ctrl.Controls.Add(newPanel);
				newPanel.Controls.Add(gpNew);
			}
			else
			{
				// The target is wrapped in a panel whose name gives the stacking direction, and
				// the new frame is inserted at the target's index (Before/Left) or just after it
				// (After/Right). SetChildIndex keeps the wrapper at the target's old position.
				if (iType == FrameMoveBefore || iType == FrameMoveAfter || iType == FrameMoveLeft || iType == FrameMoveRight)
				{
					// Inside a tab page the wrapper is always new, and Before/After makes it a
					// FrameRow, the reverse of the mapping used elsewhere.
					if (ctrl.Parent.Name == "TabPage")
					{
						index = ctrl.Parent.Controls.IndexOf(ctrl);
						containerPanel = new Panel();
						switch (iType)
						{
							case FrameMoveBefore:
							case FrameMoveAfter:
								sPanelName = "FrameRow";
								break;
							default:
								sPanelName = "FrameCol";
								break;
						}
						containerPanel.Name = sPanelName;
						containerPanel.Location = ctrl.Location;
						containerPanel.Size = ctrl.Size;
						ctrl.Parent.Controls.Add(containerPanel);
						containerPanel.Controls.Add(ctrl);
						containerPanel.Parent.Controls.SetChildIndex(containerPanel, index);
					}
					else
					{
						// Outside tabs, Before/After needs a FrameCol parent and Left/Right a
						// FrameRow; a wrapper is created only when the current parent does not
						// already have that name.
						sPanelName = "FrameCol";
						if (iType == FrameMoveLeft || iType == FrameMoveRight)
						{
							sPanelName = "FrameRow";
						}
						if (ctrl.Parent.Name != sPanelName)
						{
							index = ctrl.Parent.Controls.IndexOf(ctrl);
							newPanel = new Panel();
							newPanel.Name = sPanelName;
							newPanel.Location = ctrl.Location;
							newPanel.Size = ctrl.Size;
							ctrl.Parent.Controls.Add(newPanel);
							newPanel.Controls.Add(ctrl);
							newPanel.Parent.Controls.SetChildIndex(newPanel, index);
						}
					}
					index = ctrl.Parent.Controls.IndexOf(ctrl);
					ctrl.Parent.Controls.Add(gpNew);
					if (iType == FrameMoveBefore || iType == FrameMoveLeft)
					{
						ctrl.Parent.Controls.SetChildIndex(gpNew, index);
					}
					else
					{
						ctrl.Parent.Controls.SetChildIndex(gpNew, index + 1);
					}
				}
			}
			if (!m_colFrames.Contains(gpNew))
			{
				m_colFrames.Add(gpNew);
			}
			m_bDirty = true;
			raise_DirtyChanged(this, null);
		}

		/// <summary>
		/// Simplifies the container tree recursively, where only controls named FrameCol, FrameRow
		/// or TabPage count as containers. Empty containers are removed, single-child wrappers are
		/// flattened, a row with more than 2 frames becomes a TabControl, and a TabControl left
		/// with 2 or fewer non-empty pages becomes a plain row again.
		/// </summary>
		void NormalizeFrames(Control ctrl)
		{
			Control container = null;
			GroupBox gpNew;
			Control frame;
			Control pr;
			Control subFrame;
			Panel panelNew;
			Panel pTest;
			TabPage tabPage;
			TabControl tabControl;
			int i;
			Control otherControl = null;
			tabControl = null;
			tabPage = null;
			subFrame = null;
			pr = null;
			panelNew = null;
			pTest = null;
			frame = null;
			gpNew = null;
			i = 0;
			while (i < ctrl.Controls.Count)
			{
				container = ctrl.Controls[i];

				if (container.Name == "FrameCol" || container.Name == "FrameRow" || container.Name == "TabPage")
				{
					NormalizeFrames(container);
					if (container.Controls.Count == 0)
					{
						ctrl.Controls.Remove(container);
						// Steps the index back so the control that moved into the removed slot is
						// not skipped.
						i -= 1;
					}
					else
					{
						// Flattens a container whose only child has the same name, or is a row or
						// column wrapper that itself holds one child, by moving the grandchildren
						// up a level; a FrameCol inside a FrameCol collapses into one.
						while (container.Controls.Count == 1 && (container.Controls[0].Name == container.Name || ((container.Controls[0].Controls.Count == 1 && (container.Controls[0].Name == "FrameCol" || container.Controls[0].Name == "FrameRow")))))
						{
							otherControl = container.Controls[0];

							container.Controls.Remove(otherControl);
							while (otherControl.Controls.Count > 0)
							{
								container.Controls.Add(otherControl.Controls[0]);
							}
						}
					}
					// Three frames side by side become tabs. Each frame gets a page titled with
					// the frame text and carrying the same Tag. A frame named FieldFrame that is
					// not a Panel is copied into a borderless Panel, which takes over the frame's
					// handlers and its m_colFrames entry.
					if (!typeof(TabControl).IsInstanceOfType(container) && container.Name == "FrameRow" && container.Controls.Count > 2)
					{

						//Need to convert into a tabbed dialog

						tabControl = new TabControl();
						tabControl.Location = container.Location;
						tabControl.Size = container.Size;
						while (container.Controls.Count > 0)
						{
							tabPage = new TabPage();
							tabPage.Dock = DockStyle.Fill;
							tabPage.Text = container.Controls[0].Text;
							tabPage.Tag = container.Controls[0].Tag;
							subFrame = container.Controls[0];
							if (subFrame.Name == "FieldFrame" && !typeof(Panel).IsInstanceOfType(subFrame))
							{
								panelNew = new Panel();
								panelNew.Name = subFrame.Name;
								panelNew.Location = subFrame.Location;
								panelNew.Size = subFrame.Size;
								panelNew.Text = subFrame.Text;
								panelNew.Tag = subFrame.Tag;

								while (subFrame.Controls.Count > 0)
								{
									panelNew.Controls.Add(subFrame.Controls[0]);
								}


								if (m_bEditMode)
								{
									if (Thread.CurrentThread.ApartmentState == ApartmentState.STA)
									{
										panelNew.AllowDrop = true;
									}
									panelNew.DragEnter += new DragEventHandler(OnDragOver);
									panelNew.DragOver += new DragEventHandler(OnDragOver);
									panelNew.DragDrop += new DragEventHandler(OnDragDrop);
									panelNew.MouseDown += new MouseEventHandler(OnFrameMouseDown);
									panelNew.MouseMove += new MouseEventHandler(OnFrameMouseMove);
									panelNew.MouseUp += new MouseEventHandler(OnFrameMouseUp);
								}
								if (m_colFrames.Contains(subFrame))
								{
									m_colFrames.Remove(subFrame);
									m_colFrames.Add(panelNew);
								}
								container.Controls.RemoveAt(0);
								subFrame = panelNew;

							}

							subFrame.Dock = DockStyle.Fill;
							tabPage.Controls.Add(subFrame);
							tabPage.Name = "TabPage";
							tabControl.TabPages.Add(tabPage);
						}
						// The TabControl is named FrameRow so recursion, width layout and ToXML
						// still treat it as a row.
						tabControl.Name = "FrameRow";

						int iIndex = ctrl.Controls.GetChildIndex(container);
						ctrl.Controls.Remove(container);
						ctrl.Controls.Add(tabControl);
						ctrl.Controls.SetChildIndex(tabControl, iIndex);
					}
					else if (typeof(TabControl).IsInstanceOfType(container))
					{
						// Drops empty pages; j steps back so the page that moved into the slot is
						// checked too.
						for (int j = 0; j < container.Controls.Count; j++)
						{
							if (container.Controls[j].Controls.Count == 0)
							{
								int iIndex;
								iIndex = j;
								container.Controls.RemoveAt(iIndex);
								j -= 1;
							}
						}
						// With 2 or fewer pages left, each page's first child is turned into a
						// bordered GroupBox and placed in a new FrameRow panel at the tab
						// control's index.
						if (container.Controls.Count <= 2)
						{
							pTest = new Panel();
							pTest.Location = container.Location;
							pTest.Size = container.Size;
							while (container.Controls.Count > 0)
							{
								pr = container.Controls[0].Controls[0];
								if (pr.Tag != null && typeof(FrameSettings).IsInstanceOfType(pr.Tag))
								{
									((FrameSettings)pr.Tag).ShowBorder = true;
									gpNew = new GroupBox();
									gpNew.Name = pr.Name;
									gpNew.Location = pr.Location;
									gpNew.Size = pr.Size;
									gpNew.Text = pr.Text;
									gpNew.Tag = pr.Tag;

									while (pr.Controls.Count > 0)
									{
										gpNew.Controls.Add(pr.Controls[0]);
									}


									if (m_bEditMode)
									{
										if (Thread.CurrentThread.ApartmentState == ApartmentState.STA)
										{
											gpNew.AllowDrop = true;
										}
										gpNew.DragEnter += new DragEventHandler(OnDragOver);
										gpNew.DragOver += new DragEventHandler(OnDragOver);
										gpNew.DragDrop += new DragEventHandler(OnDragDrop);
										gpNew.MouseDown += new MouseEventHandler(OnFrameMouseDown);
										gpNew.MouseMove += new MouseEventHandler(OnFrameMouseMove);
										gpNew.MouseUp += new MouseEventHandler(OnFrameMouseUp);
									}
									if (m_colFrames.Contains(pr))
									{
										m_colFrames.Remove(pr);
										m_colFrames.Add(gpNew);
									}
									container.Controls.RemoveAt(0);
									pr = gpNew;

								}
								pr.Dock = DockStyle.None;
								pTest.Controls.Add(pr);
							}
							pTest.Name = "FrameRow";
							int iIndex = ctrl.Controls.GetChildIndex(container);
							ctrl.Controls.Remove(container);
							ctrl.Controls.Add(pTest);
							ctrl.Controls.SetChildIndex(pTest, iIndex);
						}
					}
				}
				i += 1;
			}
		}

		/// <summary>
		/// Assigns Left and Width down the tree. Visible children of a FrameRow share its width
		/// with 3-pixel gaps: weighted frames take Weight percent, unweighted ones split the rest,
		/// and the last visible child takes whatever remains so rounding leaves no gap. Other
		/// containers give every child the full width.
		/// </summary>
		void AdjustFrameWidths(Control ctrl)
		{
			Control container, nextFrame;
			int total, adjust, iCount, iWeights, iWeightless;

			if (ctrl.Name == "FrameRow")
			{
				total = 0; adjust = 0; iWeightless = 0; iWeights = 0;
				foreach (Control loopVar in ctrl.Controls)
				{
					nextFrame = loopVar;
					if (nextFrame.Tag == null || !typeof(FrameSettings).IsInstanceOfType(nextFrame.Tag) || ((FrameSettings)nextFrame.Tag).Visible)
					{
						if (nextFrame.Tag != null && typeof(FrameSettings).IsInstanceOfType(nextFrame.Tag) && ((FrameSettings)nextFrame.Tag).Weight != -1)
						{
							iWeights += ((FrameSettings)nextFrame.Tag).Weight;
						}
						else
						{
							iWeightless += 1;
						}
						total += 1;
						if (nextFrame.Name == "TabPage")
						{
							// Counting stops at the first tab page, so a TabControl counts as one
							// child; each of its pages then gets the full width at Left 0, since
							// adjust does not grow for pages.
							break;
						}
					}
				}
				if (total > 0)
				{
					//Get the average width
					iCount = 0;
					adjust = 0;
					int iFullWidth = ctrl.ClientRectangle.Width - ((total - 1) * 3);
					int iVal;
					foreach (Control loopVar in ctrl.Controls)
					{
						container = loopVar;
						if (container.Tag == null || !typeof(FrameSettings).IsInstanceOfType(container.Tag) || ((FrameSettings)container.Tag).Visible)
						{
							iVal = 0;
							if (container.Tag != null && typeof(FrameSettings).IsInstanceOfType(container.Tag) && ((FrameSettings)container.Tag).Weight != -1)
							{
								// Width 303 with three visible frames, the first weighted 50: 297
								// usable, so the first gets 148, the other two get 297*50/200 = 74
								// each, the Lefts are 0, 151 and 228, and the last frame's width
								// becomes 303-228 = 75.
								iVal = iFullWidth * ((FrameSettings)container.Tag).Weight / 100;
							}
							else
							{
								iVal = iFullWidth * (100 - iWeights) / (iWeightless * 100);
							}
							iCount += 1;
							if (iCount == total)
							{
								iVal = ctrl.ClientRectangle.Width - adjust;
							}
							container.Left = adjust;
							container.Width = iVal;
							if (container.Name == "FrameCol" || container.Name == "FrameRow" || container.Name == "TabPage")
							{
								AdjustFrameWidths(container);
							}
							if (container.Name != "TabPage")
							{
								adjust = adjust + iVal + 3;
							}
						}
					}
				}
			}
			else
			{
				foreach (Control loopVar in ctrl.Controls)
				{
					container = loopVar;
					// At the top level each child is inset 3 pixels and loses 12 pixels of width
					// in total: a 500-wide panel gives Left 3 and width 488.
					container.Left = (ctrl == (object)this) ? 3 : 0;
					container.Width = (ctrl.ClientRectangle.Width - 6 - ((ctrl == (object)this) ? 6 : 0));
					if (container.Name == "FrameCol" || container.Name == "FrameRow" || container.Name == "TabPage")
					{
						AdjustFrameWidths(container);
					}
				}
			}
		}

		/// <summary>
		/// Assigns Top and Height down the tree and returns the natural height outside edit mode,
		/// which Refresh uses as the control's own height. In edit mode, containers split the
		/// height they have; otherwise heights grow from content and MinHeight.
		/// </summary>
		int AdjustFrameHeights(Control ctrl)
		{
			int retVal = 0;
			Control container, nextFrame;
			int total, adjust, newAdjust;
			Control loopVar;
			total = 0;

			if ((object)ctrl == (object)this || ctrl.Name == "FrameCol")
			{
				total = 0;
				foreach (Control loopVar1 in ctrl.Controls)
				{
					loopVar = loopVar1;
					if (loopVar.Tag == null || !typeof(FrameSettings).IsInstanceOfType(loopVar.Tag) || ((FrameSettings)loopVar.Tag).Visible)
					{
						total += 1;
					}
				}
				if (total > 0)
				{
					int iCount;
					// Edit mode splits the height evenly with 3-pixel gaps and the last child
					// takes the remainder: height 300 with three frames gives 98 each at tops 0,
					// 101 and 202.
					if (m_bEditMode)
					{
						//Get the average height
						iCount = 0;
						adjust = 0;
						int iFullHeight = ctrl.ClientRectangle.Height - ((total - 1) * 3);
						foreach (Control loopVar2 in ctrl.Controls)
						{
							container = loopVar2;
							if (container.Tag == null || !typeof(FrameSettings).IsInstanceOfType(container.Tag) || ((FrameSettings)container.Tag).Visible)
							{
								container.Top = adjust;
								container.Height = iFullHeight / total;
								iCount += 1;
								if (iCount == total)
								{
									container.Height = ctrl.ClientRectangle.Height - adjust;
								}
								adjust = adjust + (container.Height + 3);
								if (container.Name == "FrameCol" || container.Name == "FrameRow")
								{
									AdjustFrameHeights(container);
								}
							}
						}
					}
					else
					{
						// Outside edit mode, children stack from the top (3 at the top level, 0
						// elsewhere). A nested row or column takes its own natural height, plus 25
						// for a TabControl's tab strip; other frames take their MinHeight. Two
						// frames of 100 and 60 at the top level sit at 3 and 106, and 169 is
						// returned.
						int iStart = ((ctrl == (object)this) ? 3 : 0);
						adjust = iStart;
						foreach (Control loopVar3 in ctrl.Controls)
						{
							nextFrame = loopVar3;
							{
								var withBlock = nextFrame;
								if (withBlock.Tag == null || !typeof(FrameSettings).IsInstanceOfType(withBlock.Tag) || ((FrameSettings)withBlock.Tag).Visible)
								{
									newAdjust = 0;
									if (withBlock.Name == "FrameCol" || withBlock.Name == "FrameRow")
									{
										int iSubRetVal = AdjustFrameHeights(nextFrame);
										if (typeof(TabControl).IsInstanceOfType(nextFrame))
										{
											iSubRetVal += 25;
										}
										else if (withBlock.Name == "FieldFrame")
										{
											iSubRetVal += 15;
										}
										if (iSubRetVal > newAdjust)
										{
											newAdjust = iSubRetVal;
										}
									}
									else if (withBlock.Tag != null && typeof(FrameSettings).IsInstanceOfType(withBlock.Tag) && ((FrameSettings)withBlock.Tag).MinHeight > newAdjust)
									{
										newAdjust = ((FrameSettings)withBlock.Tag).MinHeight;
									}
									if (m_bEditMode)
									{
										newAdjust = (ctrl.ClientRectangle.Height - ((total + (ctrl == (object)this ? 1 : 0)) * 3)) / total;
									}
									withBlock.Top = adjust;
									withBlock.Height = newAdjust;

									adjust = adjust + (newAdjust + 3);
								}
							}
						}
						if (!m_bEditMode)
						{
							retVal = adjust;
						}
					}
				}
				else if (!m_bEditMode)
				{
					retVal = 0;
				}
			}
			else if (m_bEditMode) //tabbed controls do not autosize
			{
				// In edit mode, children of a row or tab page fill its full height, inset 3 at the
				// top level.
				foreach (Control loopVar4 in ctrl.Controls)
				{
					nextFrame = loopVar4;
					nextFrame.Top = (ctrl == (object)this) ? 3 : 0;
					nextFrame.Height = ctrl.ClientRectangle.Height - ((ctrl == (object)this) ? 6 : 0);
					if (nextFrame.Name == "FrameCol" || nextFrame.Name == "FrameRow" || nextFrame.Name == "TabPage")
					{
						AdjustFrameHeights(nextFrame);
					}
				}
			}
			else
			{
				// Outside edit mode, a row is as tall as its tallest visible child, and every
				// child, hidden ones included, is then given that height.
				newAdjust = 0;
				foreach (Control loopVar5 in ctrl.Controls)
				{
					loopVar = loopVar5;
					if (loopVar.Tag == null || !typeof(FrameSettings).IsInstanceOfType(loopVar.Tag) || ((FrameSettings)loopVar.Tag).Visible)
					{
						if (loopVar.Name == "FrameCol" || loopVar.Name == "FrameRow" || loopVar.Name == "TabPage")
						{
							total = AdjustFrameHeights(loopVar);
							if (typeof(TabControl).IsInstanceOfType(loopVar))
							{
								total += 25;
							}
							else if (loopVar.Name == "FieldFrame")
							{
								total += 15;
							}
							if (total > newAdjust)
							{
								newAdjust = total;
							}
						}
						else if (loopVar.Tag != null && typeof(FrameSettings).IsInstanceOfType(loopVar.Tag) && ((FrameSettings)loopVar.Tag).MinHeight > newAdjust)
						{
							newAdjust = ((FrameSettings)loopVar.Tag).MinHeight;
						}
					}
				}
				foreach (Control loopVar6 in ctrl.Controls)
				{
					container = loopVar6;
					container.Top = (ctrl == (object)this) ? 3 : 0;
					container.Height = newAdjust;
				}
				retVal = newAdjust;
			}
			return retVal;
		}

		/// <summary>
		/// Serialises the whole tree as a Parameters element, using CRLF line endings and one tab
		/// per nesting level.
		/// </summary>
		public string ToXML(string sIndent)
		{
			string rtn = null;


			rtn = sIndent + "<Parameters>" + "\r\n";
			rtn += ToXML(this, sIndent + "\t");
			rtn += sIndent + "</Parameters>" + "\r\n";

			return rtn;
		}

		/// <summary>
		/// Writes row and column panels as FrameRow and FrameCol elements. Tab pages produce no
		/// element of their own, so a tabbed row comes out as a FrameRow holding its frames. Frames
		/// become Frame elements whose fields are written as FieldRows from row 0, stopping at the
		/// first gap, and ordered by Left within each row.
		/// </summary>
		string ToXML(Control ctrl, string sIndent)
		{
			string rtn = null;
			ParamField param, nextParam;
			Control nextFrame;
			FrameSettings oFrameSettings;
			Dictionary<int, List<ParamField>> dictRows = null;
			bool bFirst = false;
			int iRow;
			string sValue;
			int iLeftest;
			nextFrame = null;
			oFrameSettings = null;
			int iInt;
			ValidationSettings validationSettings;
			List<ParamField> listProcessed;

			dictRows = null;
			param = null;
			listProcessed = null;
			nextParam = null;
			string sDependency = null;
			string sBorder = null;
			string sWeight = null;
			string sUnlock = null;
			rtn = "";
			foreach (Control loopVar in ctrl.Controls)
			{
				nextFrame = loopVar;
				if (nextFrame.Name == "FrameRow")
				{
					rtn += sIndent + "<FrameRow>\r\n";
					rtn += ToXML(nextFrame, sIndent + "\t");
					rtn += sIndent + "</FrameRow>\r\n";
				}
				else if (nextFrame.Name == "FrameCol")
				{
					rtn += sIndent + "<FrameCol>\r\n";
					rtn += ToXML(nextFrame, sIndent + "\t");
					rtn += sIndent + "</FrameCol>\r\n";
				}
				else if (nextFrame.Name == "TabPage")
				{
					rtn += ToXML(nextFrame, sIndent);
				}
				else if (typeof(FrameSettings).IsInstanceOfType(nextFrame.Tag))
				{
					oFrameSettings = (FrameSettings)nextFrame.Tag;
					sUnlock = string.Empty;
					if (!string.IsNullOrEmpty(oFrameSettings.Unlock))
					{
						sUnlock = " unlock=\"" + oFrameSettings.Unlock + "\"";
					}

					// A weight is written only when 0 or more, so -1 ("none") is left out and
					// reads back as -1.
					if (oFrameSettings.Weight >= 0)
					{
						sWeight = " weight=\"" + oFrameSettings.Weight.ToString("0") + "\"";
					}
					else
					{
						sWeight = "";
					}

					if (!string.IsNullOrEmpty(oFrameSettings.Dependency))
					{
						sDependency = " dependency=\"" + oFrameSettings.Dependency.Replace("\"", "&quot;") + "\"";
					}
					else
					{
						sDependency = "";
					}
					if (oFrameSettings.ShowBorder)
					{
						sBorder = "1";
					}
					else
					{
						sBorder = "0";
					}
					// Only the caption is escaped for quotes and markup. Dependency quotes become
					// &quot; above, and weight is written only when 0 or more.
					rtn += sIndent + "<Frame caption=\"" + XMLFix(oFrameSettings.Name ?? string.Empty).Replace("\"", "&quot;") + "\" border=\"" + sBorder + "\"" + sDependency + sWeight + sUnlock + ">" + "\r\n";

					dictRows = new Dictionary<int, List<ParamField>>();
					foreach (ParamField loopVar1 in m_colDefinedParams.Values)
					{
						param = loopVar1;
						if ((object)param.Container == (object)nextFrame)
						{
							if (!dictRows.ContainsKey(param.Row))
							{
								dictRows.Add(param.Row, new List<ParamField>());
							}
							dictRows[param.Row].Add(param);
						}
					}

					for (iRow = 0; dictRows.ContainsKey(iRow); iRow++)
					{
						rtn += sIndent + "\t<FieldRow>\r\n";


						//Adjust the width
						listProcessed = new List<ParamField>();
						bool bMore = true;
						int iCount = 0;
						while (bMore)
						{
							bMore = false;
							iLeftest = -1;
							// Picks the leftmost unwritten field on each pass, so fields at Left
							// 200 and 6 are written as 6 then 200.
							foreach (ParamField loopVar2 in dictRows[iRow])
							{
								param = loopVar2;
								if (!listProcessed.Contains(param))
								{
									if (iLeftest == -1 || param.Left < iLeftest)
									{
										iLeftest = param.Left;
										nextParam = param;
										bMore = true;
									}
								}
							}
							if (bMore)
							{
								iCount += 1;
								listProcessed.Add(nextParam);

								rtn += sIndent + "\t\t<Field name=\"" + nextParam.Name + "\" type=\"" + nextParam.ValueType.ToString().ToLower() + "\"";

								// Optional attributes appear only when they differ from their
								// defaults (indent and weight above 0, SetCtlWidth nonzero, anchor
								// not Left, unlock not Allow), which keeps the output short.
								if (nextParam.Indent > 0)
								{
									iInt = nextParam.Indent;
									rtn += " indent=\"" + iInt.ToString() + "\"";
								}
								if (nextParam.Weight > 0)
								{
									iInt = nextParam.Weight;
									rtn += " weight=\"" + iInt.ToString() + "\"";
								}
								if (!string.IsNullOrEmpty(nextParam.AlignField))
								{
									rtn += " align-with=\"" + nextParam.AlignField + "\"";
								}

								if (nextParam.SetCtlWidth != 0)
								{
										iInt = nextParam.SetCtlWidth;
										rtn += " SetCtlWidth=\"" + iInt.ToString() + "\"";
								}

								if (nextParam.AnchorSetting != AnchorSettings.Left)
								{
									rtn += " Anchor=\"" + nextParam.AnchorSetting.ToString().ToLower() + "\"";
								}

								if(nextParam.UnlockType != ParamField.UnlockTypeCode.Allow)
								{
									rtn += " unlock=\"" + nextParam.UnlockType.ToString().ToLower() + "\"";
								}

								rtn += ">" + "\r\n";

								rtn += sIndent + "\t\t\t<Caption align=\"" + nextParam.Align.ToString().ToLower() + "\">" + XMLFix(nextParam.Caption) + "</Caption>\r\n";

								if (!string.IsNullOrEmpty(nextParam.ControlCaption))
								{
									rtn += sIndent + "\t\t\t<ControlCaption>" + XMLFix(nextParam.ControlCaption) + "</ControlCaption>\r\n";
								}

								rtn += sIndent + "\t\t\t<Tooltip>" + XMLFix(nextParam.Tooltip) + "</Tooltip>\r\n";

								if (!string.IsNullOrEmpty(nextParam.Dependency))
								{

									rtn += sIndent + "\t\t\t<Dependency>" + XMLFix(nextParam.Dependency) + "</Dependency>\r\n";

								}

								rtn += sIndent + "\t\t\t<Default>" + XMLFix(nextParam.Default) + "</Default>\r\n";

								if (!string.IsNullOrEmpty(nextParam.IsEnabled))
								{
									rtn += sIndent + "\t\t\t<Enabled>" + XMLFix(nextParam.IsEnabled) + "</Enabled>\r\n";

								}
								// Boolean fields have no Value element; the others list their
								// entries trimmed and joined by "|".
								if (nextParam.ValueType != ValueTypes.Boolean)
								{
									rtn += sIndent + "\t\t\t<Value type=\"" + nextParam.ValidationType.ToString().ToLower() + "\">";
									bFirst = true;
									foreach (string loopVar3 in nextParam.ValueList)
									{
										sValue = loopVar3;
										rtn += (bFirst ? "" : "|") + XMLFix(sValue.Trim());
										bFirst = false;
									}
									rtn += "</Value>\r\n";
								}
								foreach (ValidationSettings loopVar4 in nextParam.Validation)
								{
									validationSettings = loopVar4;
									rtn += sIndent + "\t\t\t<Validation fx=\"" + XMLFix(validationSettings.sFormula).Replace("\"", "&quot;") + "\">" + validationSettings.sMessage + "</Validation>\r\n";
								}
								rtn += sIndent + "\t\t</Field>" + "\r\n";
							}
						}
						rtn += sIndent + "\t</FieldRow>" + "\r\n";
					}
					rtn += sIndent + "</Frame>" + "\r\n";
				}
			}
			return rtn;
		}

		/// <summary>
		/// Outside edit mode, replaces each fn(...) with its FormulaInterpreter result and copies
		/// all other text through unchanged; in edit mode the text is returned as is. Both modes
		/// then map {#956}/{#0956} to μ and {#176}/{#0176} to °. A failed evaluation is logged and
		/// inserts an empty string.
		/// </summary>
		public static string ExpandEmbeddedFunctions(string sData, IFormulaValueProvider valueProvider, bool bEdit)
		{
			string rtn = null;
			int iPos;
			string sFunc;
			int iFuncPos;
			int iAltFuncPos;
			char cEndQuote;
			char[] arrQuotes;
			string sQuote;
			string sUseValue;
			int iPar;
			char[] arrParentheses;
			char[] arrTerms;
			string sNextData;
			Exception exOuter;
			Exception exception = null;
			exOuter = null;
			rtn = string.Empty;
			Tracer.FunctionPrologue();
			try
			{
				if (!bEdit)
				{
					while (!string.IsNullOrEmpty(sData))
					{
						iPos = sData.IndexOf("fn(");

						if (iPos < 0)
						{
							rtn += sData;
							sData = "";
							break;
						}
						else
						{
							iFuncPos = iPos;
							arrQuotes = new char[] { '\'', '\"' };
							iAltFuncPos = sData.IndexOfAny(arrQuotes);
							// A quote that opens before the next fn( means the fn( may be inside a
							// literal, so text up to the closing quote is copied verbatim and the
							// scan goes on: "'x' fn(1)" copies "'x'" first. An unmatched quote
							// copies the rest unchanged.
							if (iAltFuncPos >= 0 && iAltFuncPos < iPos)
							{
								iFuncPos = sData.IndexOf(sData[iAltFuncPos], iAltFuncPos + 1);
								if (iFuncPos < 0)
								{
									rtn += sData;
									sData = "";
									break;
								}
								else
								{
									rtn += sData.Substring(0, iFuncPos + 1);
									sData = sData.Substring(iFuncPos + 1);
								}
							}
							else
							{
								rtn += sData.Substring(0, iFuncPos);
								sData = sData.Substring(iPos + 3);


								sFunc = string.Empty;
								//next find the end of the function taking into the account the possibility of additional
								//parentheses within the function
								iPar = 1;
								// Finds the matching ')' by counting parentheses and skipping
								// quoted runs. In "a fn(max(1,2)) b" the depth goes 1, 2, 1, 0,
								// sFunc ends as "max(1,2))", the final ')' is dropped, and
								// "max(1,2)" is evaluated between "a " and " b".
								while (iPar > 0 && !string.IsNullOrEmpty(sData))
								{
									arrParentheses = new char[] { '\'', '\"', '(', ')' };
									iPos = sData.IndexOfAny(arrParentheses);
									if (iPos < 0)
									{
										sFunc += sData;
										sData = "";
										break;
									}
									else
									{
										if (sData[iPos] == '(')
											iPar++;
										else if (sData[iPos] == ')')
											iPar--;
										else
										{
											//quote so we need to find the endquote

											iPos = sData.IndexOf(sData[iPos], iPos + 1);
											if (iPos < 0)
											{
												sFunc += sData;
												sData = "";
												break;
											}
										}
										sFunc += sData.Substring(0, iPos + 1);
										sData = sData.Substring(iPos + 1);

									}
								}
								if (iPar == 0)
								{
									sFunc = sFunc.Substring(0, sFunc.Length - 1);
									sUseValue = string.Empty;
									try
									{
										sUseValue = FormulaInterpreter.ComputeValue(sFunc, valueProvider, true);
									}
									catch (Exception ex)
									{
										exception = ex;
										Tracer.Exception(exception);
									}
									rtn += sUseValue;
								}
								else
								{
									// With unbalanced parentheses the remaining text is written
									// back with its "fn(" prefix and expansion stops.
									rtn += "fn(" + sFunc;
									break;
								}
							}
						}
					}
				}
				else
				{
					rtn = sData;
				}
			}
			catch (Exception ex)
			{
				exOuter = ex;
				Tracer.Exception(exOuter);
			}
			Tracer.FunctionEpilogue();
			sData = rtn.Replace("{#956}", "μ").Replace("{#176}", "°").Replace("{#0956}", "μ").Replace("{#0176}", "°");
			return sData;
		}

		/// <summary>
		/// Escapes markup for XML text. "&amp;" is replaced first so the ampersands in the later
		/// entities are not escaped twice; ° and μ are written as numeric character references.
		/// </summary>
		string XMLFix(string sXML)
		{
			sXML = sXML.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("°", "&#176;").Replace("μ", "&#181;");
			return sXML;
		}

		/// <summary>
		/// Swaps a frame between a borderless Panel and a bordered GroupBox. Name, bounds, text,
		/// Tag, children, position in the parent, event handlers, and the m_colFrames and
		/// m_colFrameDependency entries all carry over, and the new control is returned through
		/// ctrl. Asking for a border on a GroupBox, or for none on a Panel, does nothing.
		/// </summary>
		void SetBorderVisible(ref Control ctrl, bool bVisible)
		{
			GroupBox gp = null;
			Panel pr = null;
			Panel p = null;
			GroupBox g = null;
			Control parent;
			Control ctrlControl = null;
			g = null;

			List<Control> arrOldControls=null;

			bool bIsGroupbox;
			Control ctrlLoop = null;
			Control ctrlNewControl = null;
			ctrlControl = null;
			bIsGroupbox = ctrl.GetType().Name == "GroupBox";
			if (bVisible)
			{
				if (!bIsGroupbox)
				{
					p = (Panel)ctrl;
					parent = p.Parent;
					int iIndex = parent.Controls.IndexOf(p);
					parent.Controls.Remove(p);
					p.DragEnter -= new DragEventHandler(OnDragOver);
					p.DragOver -= new DragEventHandler(OnDragOver);
					p.DragDrop -= new DragEventHandler(OnDragDrop);
					p.MouseDown -= new MouseEventHandler(OnFrameMouseDown);


					p.MouseMove -= new MouseEventHandler(OnFrameMouseMove);
					p.MouseUp -= new MouseEventHandler(OnFrameMouseUp);
					g = new GroupBox();
					g.Name = p.Name;
					g.Location = p.Location;
					g.Size = p.Size;
					g.Text = p.Text;
					g.Tag = p.Tag;

					if (Thread.CurrentThread.ApartmentState == ApartmentState.STA)
					{
						g.AllowDrop = true;
					}
					g.DragEnter += new DragEventHandler(OnDragOver);
					g.DragOver += new DragEventHandler(OnDragOver);
					g.DragDrop += new DragEventHandler(OnDragDrop);
					g.MouseDown += new MouseEventHandler(OnFrameMouseDown);
					g.MouseMove += new MouseEventHandler(OnFrameMouseMove);
					g.MouseUp += new MouseEventHandler(OnFrameMouseUp);
					// Children are copied into a list first, because moving them changes
					// p.Controls while it is being enumerated.
					arrOldControls = new List<Control>();
					foreach (Control loopVar in p.Controls)
					{
						ctrlLoop = loopVar;
						arrOldControls.Add(ctrlLoop);
					}
					foreach (Control loopVar2 in arrOldControls)
					{
						ctrlLoop = loopVar2;
						p.Controls.Remove(ctrlLoop);
						g.Controls.Add(ctrlLoop);
					}
					parent.Controls.Add(g);
					parent.Controls.SetChildIndex(g, iIndex);
					if (m_colFrames.Contains(p))
					{
						m_colFrames.Remove(p);
						m_colFrames.Add(g);
					}
					if (m_colFrameDependency.ContainsKey(p))
					{
						m_colFrameDependency.Add(g, m_colFrameDependency[p]);
						m_colFrameDependency.Remove(p);
					}
					ctrl = g;
					m_bDirty = true;
					raise_DirtyChanged(this, null);
				}
			}
			else if (bIsGroupbox)
			{
				gp = (GroupBox)ctrl;
				parent = gp.Parent;
				int iIndex = parent.Controls.IndexOf(gp);

				parent.Controls.Remove(gp);

				gp.DragEnter -= new DragEventHandler(OnDragOver);
				gp.DragOver -= new DragEventHandler(OnDragOver);
				gp.DragDrop -= new DragEventHandler(OnDragDrop);
				gp.MouseDown -= new MouseEventHandler(OnFrameMouseDown);
				gp.MouseMove -= new MouseEventHandler(OnFrameMouseMove);
				gp.MouseUp -= new MouseEventHandler(OnFrameMouseUp);
				pr = new Panel();
				pr.Name = gp.Name;
				pr.Location = gp.Location;
				pr.Size = gp.Size;
				pr.Text = gp.Text;
				pr.Tag = gp.Tag;

				if (Thread.CurrentThread.ApartmentState == ApartmentState.STA)
				{
					pr.AllowDrop = true;
				}
				pr.DragEnter += new DragEventHandler(OnDragOver);
				pr.DragOver += new DragEventHandler(OnDragOver);
				pr.DragDrop += new DragEventHandler(OnDragDrop);
				pr.MouseDown += new MouseEventHandler(OnFrameMouseDown);
				pr.MouseMove += new MouseEventHandler(OnFrameMouseMove);
				pr.MouseUp += new MouseEventHandler(OnFrameMouseUp);
				List<Control> arrNewControls = new List<Control>();
				foreach (Control loopVar3 in gp.Controls)
				{
					ctrlControl = loopVar3;
					arrNewControls.Add(ctrlControl);
				}
				foreach (Control loopVar4 in arrNewControls)
				{
					ctrlLoop = loopVar4;
					gp.Controls.Remove(ctrlLoop);
					pr.Controls.Add(ctrlLoop);
				}
				parent.Controls.Add(pr);
				parent.Controls.SetChildIndex(pr, iIndex);
				if (m_colFrames.Contains(gp))
				{
					m_colFrames.Remove(gp);
					m_colFrames.Add(pr);
				}
				if (m_colFrameDependency.ContainsKey(gp))
				{
					m_colFrameDependency.Add(pr, m_colFrameDependency[gp]);
					m_colFrameDependency.Remove(gp);
				}

				ctrl = pr;
				m_bDirty = true;
				raise_DirtyChanged(this, null);
			}
		}

		/// <summary>
		/// With bShow true, re-runs widths, heights and field positions for visible frames, with
		/// every field in BatchUpdate for the duration. Outside edit mode it then sets the
		/// control's Height to the natural height, and finally repaints. With false it does
		/// nothing.
		/// </summary>
		public void Refresh(bool bShow)
		{
			Control frame;
			int retVal;
			ParamField frameParam;
			ParamField loopParam = null;
			frame = null;
			frameParam = null;
			if (bShow)
			{
				AdjustFrameWidths(this);
				retVal = AdjustFrameHeights(this);

				foreach (ParamField loopVar in m_colDefinedParams.Values)
				{
					loopParam = loopVar;
					loopParam.BatchUpdate = true;
				}
				foreach (Control loopVar in m_colFrames)
				{
					frame = loopVar;
					if (frame.Tag == null || !typeof(FrameSettings).IsInstanceOfType(frame.Tag) || ((FrameSettings)frame.Tag).Visible)
					{
						AdjustControlPositions(frame);
					}
				}
				foreach (ParamField loopVar in m_colDefinedParams.Values)
				{
					frameParam = loopVar;
					frameParam.BatchUpdate = false;
				}
				if (retVal > 0)
				{
					Height = retVal;
				}
				Refresh();
			}

			return;
		}

		/// <summary>
		/// A frame inside a tab page reports the Top of the page's parent (the TabControl), because
		/// the frame's own Top is relative to the page.
		/// </summary>
		int GetFrameTop(Control cont)
		{
			int iTop = cont.Top;

			if (cont.Parent != null && cont.Parent.Name.StartsWith("TabPage"))
			{
				iTop = cont.Parent.Parent.Top;
			}
			return iTop;
		}
		#endregion

		#region Overrides

		/// <summary>
		/// Every resize re-runs the full layout; exceptions are logged instead of being thrown out
		/// of the event.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			Exception exception = null;
			try
			{
				base.OnResize(e);

				if (this != null)
					Refresh(true);
			}
			catch (Exception ex)
			{
				exception = ex;
				Tracer.Exception(exception);
			}
		}


		#region Windows Form Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Disposes the component container, which owns the tooltip, and always reaches the
			// base Dispose through finally.
			if (disposing)
			{
				try
				{
					if (components != null)
					{
						components.Dispose();
					}
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);

			}
		}


		/// <summary>
		/// The tooltip is created inside components so that Dispose releases it along with the
		/// control.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			toolTips = new ToolTip(components);
			SuspendLayout();

			//DynamicParameterDisplay
			AutoScaleDimensions = new SizeF(6.0f, 13.0f);
			AutoScaleMode = AutoScaleMode.Font;

			Name = "DynamicParameterDisplay";
			ResumeLayout(false);
		}

		#endregion


		#endregion
	}
}
