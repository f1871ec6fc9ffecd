/*
 * Maintains a vertical, owner-drawn list of method steps whose first entry is a fixed header
 * carrying the panel's Text, with every real step stored as a StateHolder at list index 1 and
 * above. Callers load steps through States or Items, then read and change them through zero-based
 * step indexes (list index minus one) for grid values, column headers, pastes, inserts and
 * deletes. The panel itself handles inline renaming, keyboard deletion and drag-and-drop
 * reordering or copying of steps. Most changes end by re-measuring the list, resetting the
 * selection and setting the dirty flag, which raises DirtyChanged, while SelectedItemChanged fires
 * when the primary selection index moves.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.Xml;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.GlobalObject.Resource;
using Norrato.TOFDS.UserInterface;
using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.UserInterface.UserControls;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
	/// <summary>
	/// StateListPanel handles all data and functionality for the panel consisting 
	/// of a list of links to the methteod states (steps).  New steps are added to
	/// the list by double-clicking the <see cref="SchematicPanel"/>.
	/// </summary>
	internal class StateListPanel : Panel
	{
		/// <summary>
		/// Both events start with an empty delegate, so they can be raised without a null check
		/// even when nobody has subscribed.
		/// </summary>
		public event EventHandler SelectedItemChanged = delegate { }; 
		public event EventHandler DirtyChanged = delegate { };

		#region Private variables
		/// <summary>
		/// Inline rename box; it is a child of the list box, so its Bounds are in list-box
		/// coordinates, and its Tag holds the list index being edited.
		/// </summary>
		private TextBox m_textBoxEdit = null;

		private ListBox m_stateListBox = null;
		/// <summary>
		/// Mouse position where a possible drag of a step began, used by OnStateListMouseMove to
		/// measure how far the pointer has moved.
		/// </summary>
		private Point m_ptNodeDragStart = new Point();
		/// <summary>
		/// List index, header included, of the primary selection, or -1 before anything has been
		/// selected; SelectedItem and the drag-drop handlers rely on it.
		/// </summary>
		private int m_iPrevSel = -1;
		private bool m_bDirty = false;
		
		/// <summary>
		/// Trigger function names gathered from the states loaded through States, in first-seen
		/// order; it supplies the trigger column headers and the per-column trigger values in
		/// GetValues.
		/// </summary>
		private List<String>		m_TriggerNames = new List<String>();
		private enum MsgIds
		{
			/// <summary>
			/// Key passed with a step number to Localization.LocalizeString to build captions for
			/// new steps.
			/// </summary>
			NewStepName
		}
		#endregion

		#region Public variables
		/// <summary>
		/// Steps without the header: the getter copies list items 1 to Count - 1 into a new array,
		/// so index i here is list index i + 1.
		/// </summary>
		public StateHolder[] Items
		{
			get
			{
				StateHolder[] states = null;

				states = new StateHolder[m_stateListBox.Items.Count - 1];

				for (int i = 1; i < m_stateListBox.Items.Count; i++)
					states[i - 1] = (StateHolder)m_stateListBox.Items[i];

				return states;
			}

			set
			{
				m_stateListBox.BeginUpdate();
				m_stateListBox.Items.Clear();

				//We always need the start element
				m_stateListBox.Items.Add(new StateHolder(Text, null));
			
				for (int i = 0; i < value.Length; i++)
					m_stateListBox.Items.Add(value[i]);

				// The size is recalculated while updates are suspended; selecting the header
				// afterwards can raise SelectedItemChanged before DirtyChanged is raised.
				CalcListSize();
				m_stateListBox.EndUpdate();
				m_stateListBox.SetSelected(0, true);

				m_bDirty = true;
				DirtyChanged(this, null);
			}
		}
		
		/// <summary>
		/// Builds a StateHolder per XML node and hands the array to the Items setter; a node
		/// without a name attribute gets a caption from its zero-based position, so the first
		/// unnamed node becomes "Step 0".
		/// </summary>
		public System.Xml.XmlNodeList States
		{
			set
			{
				XmlNodeList		nodeList = null;
				StateHolder[]	items = null;
				XmlNode			node = null;
				string			name = null;

				nodeList = value;
				items = new StateHolder[nodeList.Count];

				for (int i = 0; i < nodeList.Count; i++)
				{
					name = "Step " + i;
					node = nodeList[i].Attributes.GetNamedItem("name");
					if (null != node)
						name = node.Value;

					items[i] = new StateHolder(name, nodeList[i]);

					// Trigger names are only added here and never removed, so names from earlier
					// loads stay in the list.
					AddTriggerNames(items[i]);
				}

				Items = items;
			}
		}

		/// <summary>
		/// Setting IsDirty only changes the flag and raises no DirtyChanged.
		/// </summary>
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
		/// The setter updates base.Text and re-measures the list, where Text is one of the widths
		/// considered; the header StateHolder takes its caption from Text only when Items is set.
		/// </summary>
		public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				base.Text = value;
				CalcListSize();

				m_bDirty = true;
				DirtyChanged(this, null);
			}
		}

		/// <summary>
		/// Number of steps, excluding the header.
		/// </summary>
		public int ItemCount
		{
			get
			{
				return m_stateListBox.Items.Count - 1;
			}
		}

		/// <summary>
		/// Returns the item at the stored primary selection index, which can be the header at index
		/// 0, or null while m_iPrevSel is -1.
		/// </summary>
		public StateHolder SelectedItem
		{
			get
			{
				StateHolder state = null;

				state = null;
				if (m_iPrevSel >= 0 && m_iPrevSel < m_stateListBox.Items.Count)
					state = (StateHolder)m_stateListBox.Items[m_iPrevSel];

				return state;
			}
		}

		/// <summary>
		/// Only the list box selection is cleared here; SelectedItem keeps following m_iPrevSel,
		/// which is updated in OnStateListItemSelected.
		/// </summary>
		public void ClearSelection()
		{
			m_stateListBox.SelectedIndices.Clear();
		}

		public StateHolder[] SelectedItems
		{
			get
			{
				StateHolder[] states = null;
				int count = 0;
				int pos = 0;

				// Two passes: the first counts selected indices above 0 to size the array and the
				// second fills it, so the header is never returned and the order follows
				// SelectedIndices.
				for (int i = 0; i < m_stateListBox.SelectedIndices.Count; i++)
				{
					if (m_stateListBox.SelectedIndices[i] > 0)
						count++;
				}

				states = new StateHolder[count];

				for (int i = 0; i < m_stateListBox.SelectedIndices.Count; i++)
				{
					if (m_stateListBox.SelectedIndices[i] > 0)
					{
						states[pos] = (StateHolder)m_stateListBox.Items[m_stateListBox.SelectedIndices[i]];
						pos++;
					}
				}

				return states;
			}
		}
		#endregion

		#region Public functions
		public StateListPanel()
		{
			try
			{
				// The list box is owner-drawn with variable heights, so item sizing and painting
				// come from OnStateListMeasureItem and OnStateListDrawItem.
				m_stateListBox = new ListBox();
				m_textBoxEdit = new TextBox();

				// 
				// stateListBox
				// 
				if (System.Threading.Thread.CurrentThread.ApartmentState == System.Threading.ApartmentState.STA)
					m_stateListBox.AllowDrop = true;
				// AllowDrop is enabled above only on an STA thread, since Windows Forms
				// drag-and-drop registration needs a single-threaded apartment.
				m_stateListBox.BorderStyle = BorderStyle.None;
				// Making the edit box a child of the list box lets it be placed over a row using
				// the row's item rectangle directly.
				m_stateListBox.Controls.Add(m_textBoxEdit);
				m_stateListBox.DrawMode = DrawMode.OwnerDrawVariable;
				m_stateListBox.FormattingEnabled = true;
				m_stateListBox.Location = new Point(0, 0);
				m_stateListBox.Name = "stateListBox";
				m_stateListBox.SelectionMode = SelectionMode.MultiExtended;
				m_stateListBox.Size = new Size(122, 57);
				m_stateListBox.TabIndex = 0;
				m_stateListBox.DrawItem += new DrawItemEventHandler(this.OnStateListDrawItem);
				m_stateListBox.MeasureItem += new MeasureItemEventHandler(this.OnStateListMeasureItem);
				m_stateListBox.SelectedIndexChanged += new EventHandler(this.OnStateListItemSelected);
				m_stateListBox.KeyDown += new KeyEventHandler(this.OnStateListKeyDown);
				m_stateListBox.MouseDoubleClick += new MouseEventHandler(this.OnStateListMouseDoubleClick);
				m_stateListBox.MouseDown += new MouseEventHandler(this.OnStateListMouseDown);
				m_stateListBox.MouseMove += new MouseEventHandler(this.OnStateListMouseMove);
				m_stateListBox.DragOver += new DragEventHandler(this.OnStateListDragOver);
				// DragEnter shares the DragOver handler so the drop effect is set as soon as the
				// pointer enters.
				m_stateListBox.DragEnter +=new DragEventHandler(this.OnStateListDragOver);
				m_stateListBox.DragDrop += new DragEventHandler(this.OnStateListDragDrop);
				// 
				// textBoxEdit
				// 
				m_textBoxEdit.Font = m_stateListBox.Font;
				m_textBoxEdit.Visible = false;
				m_textBoxEdit.LostFocus += new EventHandler(this.OnListEditLostFocus);
				m_textBoxEdit.KeyDown += new KeyEventHandler(this.OnListEditKeyDown);
				// 
				// this
				// 
				if (System.Threading.Thread.CurrentThread.ApartmentState == System.Threading.ApartmentState.STA)
					this.AllowDrop = true;
				this.AutoScroll = true;
				this.BackColor = System.Drawing.SystemColors.Window;
				this.Controls.Add(m_stateListBox);
				this.Dock = DockStyle.Fill;
				this.Location = new Point(0, 0);
				this.Size = new Size(284, 226);
				// The panel itself also accepts drops, so releasing in empty space below the list
				// still reaches OnStateListDragDrop.
				this.DragOver += new DragEventHandler(this.OnStateListDragOver);
				this.DragEnter +=new DragEventHandler(this.OnStateListDragOver);
				this.DragDrop += new DragEventHandler(this.OnStateListDragDrop);

				//Start state always gets added
				m_stateListBox.Items.Add(new StateHolder("untitled", null));
				// base.Text is used instead of Text so construction does not mark the panel dirty
				// or raise DirtyChanged.
				base.Text = "untitled";
				CalcListSize();
			}
			finally
			{
			}
		}
        
		/// <summary>
		/// Gets state values which can be used with <see cref="DataGridView"/>.
		/// </summary>
		public object[] GetValues(int stateIndex, ComponentTypeGroup _typeGroup)
		{
			// Condition returns the step's single condition value; Trigger returns one value per
			// known trigger name in m_TriggerNames order; any other group returns that group's
			// component commands. A step index past the last step gives an empty array.
			List<object> values = null;
			StateHolder[] states = null;
			StateHolder state = null;
			TriggerFunctionEditCellValue triggerval = null;

			states = null;
			state = null;
			triggerval = null;
			List<ComponentCommand> list = null;

			//See if we should include the condition or triggers
			values = new List<object>();
			if (_typeGroup == ComponentTypeGroup.Condition)
			{
				states = Items;
				if (states.Length > stateIndex)
					values.Add(states[stateIndex].Condition);
			}
			else if (_typeGroup == ComponentTypeGroup.Trigger)
			{
				states = Items;
				if (states.Length > stateIndex)
				{
					state = states[stateIndex];
					//For each trigger function name, find or create the appropriate edit value object
					foreach (string functionName in m_TriggerNames)
					{
						triggerval = null;

						//Search for function name in current state
						foreach (TriggerFunctionEditCellValue trig in state.Triggers)
						{
							if (trig.Name == functionName)
							{
								triggerval = trig;
								break;
							}
						}
						//Create new value if not found in current state
						if (null == triggerval)
						{
							// A trigger this step does not have gets a fresh edit value tied to
							// the step's XML and caption; it is returned but not added to
							// state.Triggers.
							triggerval = new TriggerFunctionEditCellValue(state.Value, state.Caption, functionName);
						}
						values.Add(triggerval);
					}
				}
			}
			else //Operational data valid for selected devices
			{
				list = GetValues(stateIndex);

				foreach (ComponentCommand cmnd in list)
				{
					if (cmnd.TypeGroup == _typeGroup)
						values.Add(cmnd);
				}
			}

			return values.ToArray();
		}

		/// <summary>
		/// Numbers each command's ColumnIndex by its position in the step's command list before
		/// returning that list; an index past the last step returns a new empty list.
		/// </summary>
		public List<ComponentCommand> GetValues(int stateIndex)
		{
			StateHolder[] states = null;

			List<ComponentCommand> cmnds = null;

			cmnds = new List<ComponentCommand>();
			states = Items;
			if (states.Length > stateIndex)
			{
				for (int i = 0; i < states[stateIndex].ComponentCommands.Count; i++)
					states[stateIndex].ComponentCommands[i].ColumnIndex = i;

				cmnds = states[stateIndex].ComponentCommands;
			}
			
			return cmnds;
		}

		/// <summary>
		/// Returns a string array comprised of labels for different commands targetted
		/// to devices.  Each label presents the device identity, component
		/// identity, type and command name, respectively (separated by a newline character).
		/// </summary>
		/// <returns>A string array of component header strings</returns>
		public string[] GetComponentHeaders(ComponentTypeGroup _typeGroup)
		{
			// Trigger headers are the collected trigger names, so they line up with the trigger
			// values from GetValues; other groups get one label per matching command in ModeData's
			// device command list, with device, component and type on separate lines followed by
			// the command in brackets.
			List<string>		labels = null;
			string				label = null;
			string[]			headers = null;
			StateHolder[]		states = null;

			label = null;
			labels = new List<string>();

			if (_typeGroup == ComponentTypeGroup.Trigger)
				headers = m_TriggerNames.ToArray();
			else
			{
				states = Items;

				foreach (ComponentCommand group in ModeData.Instance.DevicesComponentCommandList)
				{
					if (group.TypeGroup == _typeGroup)
					{
						label = group.Device + "\n" +
								group.Component + "\n" +
								group.Type + "\n[" +
								group.Command + "]";
						labels.Add(label);
					}
				}

				headers = labels.ToArray();
			}

			return headers;
		}

		/// <summary>
		/// Same label format as above, but for every command in the device command list regardless
		/// of type group.
		/// </summary>
		public string[] GetComponentHeaders()
		{
			List<string>    labels      = null;
			string           label      = null;
			string[]         headers    = null;
			StateHolder[]    states     = null;

			label   = null;
			labels  = new List<string>();

			states = Items;

			foreach (ComponentCommand group in ModeData.Instance.DevicesComponentCommandList)
			{
				label = group.Device + "\n" + group.Component + "\n" + group.Type + "\n[" + group.Command + "]";

				labels.Add(label);
			}

			headers = labels.ToArray();

			return headers;
		}

		/// <summary>
		/// Resets the list to a single header captioned "untitled" and selects it; an exception
		/// while rebuilding is swallowed, and the panel is marked dirty either way.
		/// </summary>
		public void Clear()
		{
			try
			{
				m_stateListBox.BeginUpdate();
				m_stateListBox.Items.Clear();

				//Start state always gets added
				m_stateListBox.Items.Add(new StateHolder("untitled", null));
				m_stateListBox.ClearSelected();
				m_stateListBox.SetSelected(0, true);

				base.Text = "untitled";
				CalcListSize();
				m_stateListBox.EndUpdate();
			}
			catch (Exception)
			{
			}

			m_bDirty = true;
			DirtyChanged(this, null);
		}

		public void AddItem()
		{
			StateHolder newStep = null;
			XmlNode defaultState = null;

			newStep = null;
			defaultState = ModeData.CurrentState;
			if (null != defaultState)
			{
				// CloneNode(true) gives the new step its own deep XML copy, so editing it leaves
				// ModeData's current state untouched; nothing is added when there is no current
				// state.
				newStep = new StateHolder(GetNewStateCaption(), (XmlNode)defaultState.CloneNode(true));
				// m_iPrevSel is a list index, so with the header selected (0) the new step lands
				// at list index 1, right after it.
				newStep.Index = GetSafeInsertIndex(m_iPrevSel + 1);

				//We can't insert at the last indeex location, but we can add on the end
				m_stateListBox.Items.Insert(newStep.Index, newStep);
				RefreshAndSelect(newStep.Index);
			}
		}

		/// <summary>
		/// Pastes rows starting at the given step with the value offset fixed at 0.
		/// </summary>
		public void PasteStates(ComponentTypeGroup _typeGroup, string[] _rows, int _toIndex, UndoRedoEvent _ure)
		{
			PasteStateData(_typeGroup, _rows, _toIndex, 0, _ure);
		}

		/// <summary>
		/// Row k overwrites step _toStateIndex + k until rows or steps run out, and each step's
		/// previous delimited text is saved first so PasteRowUndo can restore it. Example: with 5
		/// steps, pasting 3 rows at step 3 changes steps 3 and 4 and leaves olddata[2] null. When
		/// the start step is past the end, nothing changes and no undo is recorded.
		/// </summary>
		public void PasteStateData(ComponentTypeGroup _typeGroup, string[] _rows, int _toStateIndex, int _toValueIndex, UndoRedoEvent _ure)
		{
			StateHolder[] states = null;
			int count = 0;
			string[] olddata = null;

			states = Items;
			olddata = new string[_rows.Length];
			if (_toStateIndex < states.Length)
			{
				for (int j = _toStateIndex; j < states.Length && count < _rows.Length; j++)
				{
					olddata[count] = states[j].DelimitedState();
					states[j].PasteStateValues(_typeGroup, _rows[count], _toValueIndex);
					count++;
				}

				if (null != _ure)
					_ure.Commands.Add(new PasteRowUndo(olddata, _rows, _toStateIndex, _toValueIndex));
				RefreshAndSelect(_toStateIndex);
			}
		}

		/// <summary>
		/// Insert StateHolder items immediately following the specified zero-based index.
		/// </summary>
		/// <param name="_insertionIndex">Zero-based index at which to insert the StateHolder array</param>
		/// <param name="_states">An array of StateHolder items to be inserted into the list after the specified index</param>
		public void InsertStates(int _insertionIndex, object[] _states)
		{
			// Each element must be a StateHolder; element i goes to list index _insertionIndex + 1
			// + i, or to the end when that is beyond the list, so the block keeps its order, and
			// its Index is overwritten with that position.
			StateHolder state = null;
			StateHolder[] states = null;

			state = null;
			states = Items;

			for (int i = 0; i < _states.Length; i++)
			{
				state = (StateHolder)_states[i];
				state.Index = GetSafeInsertIndex(_insertionIndex + 1 + i);

				m_stateListBox.Items.Insert(state.Index, state);
			}

			RefreshAndSelect(_insertionIndex);
		}

		/// <summary>
		/// Insert items from within the same list to a new location immediately following
		/// the specified zero-based index.
		/// </summary>
		public void InsertStates(int _firstSelectedIndex, int _lastSelectedIndex, int _insertionIndex)
		{
			// Duplicates steps _firstSelectedIndex to _lastSelectedIndex (step indexes) by
			// building fresh steps from ModeData's default state and copying captions, command
			// values and the condition value onto them; the copies go to list index
			// _insertionIndex + 1 onward. Command values are copied by position, so the default
			// state must yield the same number and order of commands as the source steps.
			StateHolder state = null;
			StateHolder[] selectedStates = null;
			StateHolder[] states = null;
			int j = 0;
			XmlNode defaultState = null;

			selectedStates = null;
			defaultState = null;
			state = null;

			states = Items;
			selectedStates = new StateHolder[_lastSelectedIndex - _firstSelectedIndex + 1];
			for (int i = 0, k = _firstSelectedIndex; k <= _lastSelectedIndex; i++, k++)
				selectedStates[i] = states[k];

			defaultState = ModeData.Instance.DefaultState;
			//Add each step with default data in our desired index
			for (int i = 0; i < selectedStates.Length; i++)
			{
				state = new StateHolder(GetNewStateCaption(), (XmlNode)defaultState.CloneNode(true));
				state.Index = GetSafeInsertIndex(_insertionIndex + 1 + i);
				m_stateListBox.Items.Insert(state.Index, state);

				//Set the captions to our old selection list
				state.Caption = selectedStates[i].Caption;

				//Set state parameters
				for (j = 0; j < state.ComponentCommands.Count; j++)
					state.ComponentCommands[j].Value = selectedStates[i].ComponentCommands[j].Value;

				//Set trigger parameters
				state.Condition.Value = selectedStates[i].Condition.Value;
				
				RefreshAndSelect(_insertionIndex);
			}
		}

		/// <summary>
		/// Creates one new default step per pasted row and fills it from that row, starting at list
		/// index _toStateIndex + 1; nothing happens when ModeData has no default state.
		/// </summary>
		public void InsertStates(ComponentTypeGroup _typeGroup, string[] _rows, int _toStateIndex)
		{
			StateHolder state = null;
			StateHolder[] states = null;
			int stateCount = 0;
			XmlNode defaultState = null;

			states = Items;
			defaultState = ModeData.Instance.DefaultState;
			if (null != defaultState)
			{
				stateCount = _toStateIndex + 1;
				for (int i = 0; i < _rows.Length; i++)
				{
					state = new StateHolder(GetNewStateCaption(), (XmlNode)defaultState.CloneNode(true));
					state.Index = GetSafeInsertIndex(stateCount);

					//We can't insert at the last indeex location, but we can add on the end
					m_stateListBox.Items.Insert(state.Index, state);

					state.PasteStateValues(_typeGroup, _rows[i]);
					stateCount++;
				}

				RefreshAndSelect(_toStateIndex);
			}
		}

		/// <summary>
		/// Takes a step index: the +1 skips the header, so step 0 is list index 1. The header is
		/// selected afterwards.
		/// </summary>
		public void DeleteItem(int _deletedIndex)
		{
			m_stateListBox.Items.RemoveAt(_deletedIndex + 1);
			RefreshAndSelect(0);
		}

		/// <summary>
		/// Rebuilds the trigger list of one step; indexes past the last step are ignored.
		/// </summary>
		public void RefreshTriggers(int _stateIndex)
		{
			StateHolder[] states = null;

			states = Items;
			if (_stateIndex < states.Length)
				states[_stateIndex].BuildTriggerList();
		}

		/// <summary>
		/// Returns the step's delimited text, or an empty string for a negative or too large step
		/// index.
		/// </summary>
		public string CreateDelimitedState(int _stateIndex)
		{
			string state = null;

			if (_stateIndex >= 0 && Items.Length > _stateIndex)
				state = Items[_stateIndex].DelimitedState();
			else
				state = String.Empty;

			return state;
		}

		/// <summary>
		/// Same as above, limited to one type group.
		/// </summary>
		public string CreateDelimitedState(ComponentTypeGroup _typeGroup, int _stateIndex)
		{
			string state = null;

			if (_stateIndex >= 0 && Items.Length > _stateIndex)
				state = Items[_stateIndex].DelimitedState(_typeGroup);
			else
				state = String.Empty;

			return state;
		}

		#endregion
		#region Private functions
		/// <summary>
		/// Adds only names not yet present, so a trigger shared by several steps appears once, in
		/// the order first seen.
		/// </summary>
		private void AddTriggerNames(StateHolder _stateHolder)
		{
			if (m_TriggerNames == null)
				m_TriggerNames = new List<string>();
			foreach (TriggerFunctionEditCellValue t in _stateHolder.Triggers)
			{
				if (!m_TriggerNames.Contains(t.Name))
					m_TriggerNames.Add(t.Name);
			}
		}

		/// <summary>
		/// Returns an index value which is safe to use on the state list.  If the requested
		/// index is not in the allowable range, the item count is returned.
		/// </summary>
		private int GetSafeInsertIndex(int _requestedIndex)
		{
			// Example with 4 items in the list: a request of 2 gives 2, while 4, 9 and -1 all give
			// 4, which places the item at the end.
			int returnValue = m_stateListBox.Items.Count;

			if (_requestedIndex >= 0 && _requestedIndex < m_stateListBox.Items.Count)
				returnValue = _requestedIndex;

			return returnValue;
		}

		/// <summary>
		/// Tries numbers 1, 2, 3 and so on and returns the first localized caption no step already
		/// uses; with captions for 1, 2 and 4 taken it returns the one for 3. The header is not
		/// part of Items, so its caption is never compared.
		/// </summary>
		private string GetNewStateCaption()
		{
			int			stateNumber = 1;
			StateHolder[] states = null;
			List<string>	stateNames = null;
			StateHolder	state = null;

			stateNames = new List<string>();
			states = Items;
			for (int i = 0; i < states.Length; i++)
			{
				state = states[i];
				stateNames.Add(state.Caption);
			}

			//Find our maximum state number
			stateNumber = 1;
			while (stateNames.Contains(Localization.LocalizeString(MsgIds.NewStepName, stateNumber)))
				stateNumber++;

			return Localization.LocalizeString(MsgIds.NewStepName, stateNumber);
		}

		/// <summary>
		/// Updates the state and repositions the vertical and horizontal scrollbars as necessary.
		/// This function is invoked after a state has been added or deleted.
		/// </summary>
		private void RefreshAndSelect(int _selectIndex)
		{
			// _selectIndex is a list index, so 0 selects the header.
			CalcListSize();
			m_stateListBox.ClearSelected();
			m_stateListBox.SetSelected(_selectIndex, true);

			m_bDirty = true;
			DirtyChanged(this, null);
		}

		/// <summary>
		/// Sizes the list box to its content so the AutoScroll panel can scroll it: width is the
		/// larger of the Text width and each item's text width plus a 15-pixel indent, and height
		/// is (Count + 1) * 16 + 4, so 3 items give 68 pixels. On a non-STA thread no graphics
		/// object is created and the size is left as it was.
		/// </summary>
		private void CalcListSize()
		{
			Graphics	graphics = null;
			float		maxWidth = 0;
			
			graphics = null;
			try
			{
				if (System.Threading.Thread.CurrentThread.ApartmentState == System.Threading.ApartmentState.STA)
					graphics = m_stateListBox.CreateGraphics();

				if (null != graphics)
				{
					maxWidth = 0;

					maxWidth = graphics.MeasureString(Text, m_stateListBox.Font).Width;

					for (int i = 0; i < m_stateListBox.Items.Count; i++)
					{
						SizeF size = graphics.MeasureString(m_stateListBox.Items[i].ToString(), m_stateListBox.Font);
						size.Width += 15;
						if (size.Width > maxWidth)
							maxWidth = size.Width;
					}

					m_stateListBox.MinimumSize = new Size((int)maxWidth, (m_stateListBox.Items.Count + 1) * 16 + 4);
					m_stateListBox.Size = m_stateListBox.MinimumSize;
				}
			}
			finally
			{
				if (null != graphics)
					graphics.Dispose();
			}
		}

		/// <summary>
		/// Only the Y coordinate matters: X is forced to the middle of the list box so a point left
		/// or right of the text still hits the row. The found item's Index is set to its list
		/// index, which callers then use to address the list.
		/// </summary>
		private StateHolder GetNodeAt(Point pt)
		{
			int			index = 0;
			Rectangle	rc = new Rectangle();
			StateHolder	node = null;

			node = null;

			//Make sure that x is in our window
			pt.X = m_stateListBox.Left + m_stateListBox.Width / 2;

			index = m_stateListBox.IndexFromPoint(pt);

			if (index >= 0 && index < m_stateListBox.Items.Count)
			{
				rc = m_stateListBox.GetItemRectangle(index);
				// The row rectangle check makes sure the point lies inside the returned row before
				// an item is returned.
				if (pt.Y >= rc.Top && pt.Y <= rc.Bottom)
				{
					node = (StateHolder)m_stateListBox.Items[index];
					node.Index = index;
				}
			}

			return node;
		}

		/// <summary>
		/// Orders by ascending Index; used to keep dropped clones in their list order.
		/// </summary>
		private int SortStatesByIndex(StateHolder a, StateHolder b)
		{
			return a.Index - b.Index;
		}

		#region Event handlers
		/// <summary>
		/// Draws the customized state (step number) links along the left side
		/// of the <see cref="StateListPanel"/><see cref="System.Windows.Forms.Panel"/>
		/// </summary>
		private void OnStateListDrawItem(object sender, DrawItemEventArgs e)
		{
			// Each row is painted into an off-screen bitmap first and then copied to the screen
			// with one DrawImage call. Steps are indented 15 pixels and joined by a dotted tree
			// line: a vertical segment through the row, stopping at mid-height on the last row,
			// and a short horizontal tick to the text. The header has x = 0, so its connector
			// falls left of the bitmap and only its background and text show.
			Graphics		graphics = null;
			Bitmap			bitmap = null;
			ListBox			listbox = null;

			Graphics		bufferGfx = null;
			Pen				dottedBrush = null;
			Brush			backBrush = null;
			Brush			textBrush = null;

			string			label = null;
			int				x = 0;
			int				y = 0;

			//Get our graphics
			graphics		= null;
			bitmap			= null;
			bufferGfx		= null;
			backBrush		= null;
			textBrush		= null;
			dottedBrush		= null;
			label			= null;

			Tracer.FunctionPrologue();
			try
			{
				listbox = (ListBox)sender;
				graphics = e.Graphics;
				if (e.Index >= 0 && e.Index < listbox.Items.Count)
				{
					//First, we draw everything to a bitmap
					Rectangle rc = e.Bounds;

					bitmap = new Bitmap(e.Bounds.Width, rc.Height);

					bufferGfx = null;
					backBrush = null;
					textBrush = null;
					dottedBrush = null;

					try
					{
						bufferGfx = Graphics.FromImage(bitmap);

						//Create our graphics elements
						dottedBrush = new Pen(Brushes.Black, 1);
						dottedBrush.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
						// Owner drawing has to paint its own highlight: selected rows get the
						// system highlight background and white text.
						if (listbox.SelectedIndices.Contains(e.Index))
						{
							backBrush = new SolidBrush(System.Drawing.SystemColors.Highlight);
							textBrush = new SolidBrush(Color.White);
						}
						else
						{
							backBrush = new SolidBrush(listbox.BackColor);
							textBrush = new SolidBrush(listbox.ForeColor);
						}

						label = listbox.Items[e.Index].ToString();
						x = (e.Index > 0) ? 15 : 0;
						y = e.Bounds.Height / 2;
						// Starting the vertical line at 0 or 1 by the parity of the row's top
						// keeps the one-pixel dot pattern in phase with screen coordinates from
						// row to row.
						int yStart = e.Bounds.Y % 2;

						//Draw the text background
						SizeF sizef = graphics.MeasureString(label, listbox.Font);
						//Draw the default rectangle (our background)
						RectangleF back = new RectangleF(x + 2,
													0,
                                                    sizef.Width - 2,
													e.Bounds.Height - 2);
						bufferGfx.FillRectangle(backBrush, back);


						//Draw the link line
						Point p1 = new Point(x - 2 - 5, (int)y + 1);

						if (e.Index == listbox.Items.Count - 1)
							p1.Y = (int)y + 1;
						else
							p1.Y = e.Bounds.Height;

						Point p2 = new Point(x - 2 - 5, yStart);

						Point p3 = new Point(x - 5, (int)y);

						Point p4 = new Point(x - 2, (int)y);

						bufferGfx.DrawLine(dottedBrush, p2, p1);
						bufferGfx.DrawLine(dottedBrush, p3, p4);


						//If our first item, push down a little...
						int yOffset = 0;
						// The header row is at least 20 pixels high (see OnStateListMeasureItem),
						// and its text is pushed down 3 pixels within it.
						if (e.Index == 0)
							yOffset = 3;

						//Draw the text
						PointF	pointf = (PointF) new Point(x, yOffset);
						
						bufferGfx.DrawString(label, this.Font, textBrush, pointf);
					}
					finally
					{
						if (null != textBrush)
							textBrush.Dispose();
						if (null != backBrush)
							backBrush.Dispose();
						if (null != dottedBrush)
							dottedBrush.Dispose();
						if (null != bufferGfx)
							bufferGfx.Dispose();
					}

					//Dump to screen
					Rectangle rectTemp = e.Bounds;
					Point point = rectTemp.Location;
					graphics.DrawImage(bitmap, point);
					bitmap.Dispose();
				}
			}
			catch (Exception ex)
			{
				Tracer.Exception(ex);
			}
			Tracer.FunctionEpilogue();
		}

		/// <summary>
		/// Height is the text height with a floor of 20 pixels for the header and 16 for steps;
		/// width is the text width plus the 15-pixel step indent.
		/// </summary>
		private void OnStateListMeasureItem(object sender, MeasureItemEventArgs e)
		{
			ListBox listbox = null;

			Tracer.FunctionPrologue();
			try
			{
				listbox = (ListBox)sender;

				SizeF sizef = new SizeF();
				if (e.Index >= 0 && e.Index < listbox.Items.Count)
				{
					e.ItemWidth		= (e.Index > 0) ? 15 : 0;
					string text		= listbox.Items[e.Index].ToString();
					sizef = e.Graphics.MeasureString(text, listbox.Font);
					e.ItemHeight	= (int)sizef.Height;
				
					if (e.Index == 0 && e.ItemHeight < 20)
						e.ItemHeight = 20;
					else if (e.Index > 0 && e.ItemHeight < 16)
						e.ItemHeight = 16;

					e.ItemWidth		+= (int)sizef.Width;
				}
			}
			catch (Exception ex)
			{
				Tracer.Exception(ex);
			}
			Tracer.FunctionEpilogue();
		}

		/// <summary>
		/// SelectedIndex is the lowest selected index in a multi-selection and becomes the primary
		/// selection, and every selected item gets its list index written into Index, which
		/// drag-and-drop later sorts by. SelectedItemChanged fires only when the primary index
		/// changes, while Refresh always repaints so the owner-drawn highlight follows the
		/// selection.
		/// </summary>
		private void OnStateListItemSelected(object sender, EventArgs e)
		{
			StateHolder state;
			int			_previous;

			Tracer.FunctionPrologue();
			try
			{
				//Added states to handle multiple selections
				_previous = m_iPrevSel;
				m_iPrevSel = m_stateListBox.SelectedIndex;
				for (int i = 0; i < m_stateListBox.SelectedIndices.Count; i++)
				{
					if (m_stateListBox.SelectedIndices[i] >= 0 && m_stateListBox.SelectedIndices[i] < m_stateListBox.Items.Count)
					{
						state = (StateHolder)m_stateListBox.Items[m_stateListBox.SelectedIndices[i]];
						state.Index = m_stateListBox.SelectedIndices[i];
					}
				}

				if (_previous != m_iPrevSel)
					SelectedItemChanged(this, new System.EventArgs());
				m_stateListBox.Refresh();
			}
			catch (Exception ex)
			{
				Tracer.Exception(ex, true, false);
			}
			Tracer.FunctionEpilogue();
		}

		/// <summary>
		/// Delete and Backspace remove every selected step but never the header at index 0.
		/// </summary>
		private void OnStateListKeyDown(object sender, KeyEventArgs e)
		{
			List<int> selectedIndices = null;
			int deletedIndex = 0;

			Tracer.FunctionPrologue();
			try
			{
				if (e.KeyCode == Keys.Back || e.KeyCode == Keys.Delete)
				{
					selectedIndices = new List<int>(m_stateListBox.SelectedIndices.Count);
					foreach(int index in m_stateListBox.SelectedIndices)
					{
						selectedIndices.Add(index);
					}

					if (selectedIndices.Count > 0)
					{
						// Indices are removed from highest to lowest so each removal leaves the
						// lower ones valid. Example: 6 items with 2 and 4 selected removes 4 then
						// 2, leaving 4 items; the highest deleted index 4 is then clamped to 3 and
						// selected.
						selectedIndices.Sort();
						m_stateListBox.BeginUpdate();
						for (int i = selectedIndices.Count - 1; i >= 0; i--)
						{
							if (selectedIndices[i] != 0)
								m_stateListBox.Items.RemoveAt(selectedIndices[i]);
						}
						m_stateListBox.EndUpdate();

						deletedIndex = selectedIndices[selectedIndices.Count - 1];
						if (deletedIndex >= m_stateListBox.Items.Count)
							deletedIndex = m_stateListBox.Items.Count - 1;

						if (deletedIndex >= 0)
							m_stateListBox.SetSelected(deletedIndex, true);

						m_bDirty = true;
						DirtyChanged(this, null);
					}

					e.Handled = true;
				}
				else if (e.KeyCode == Keys.Escape)
				{
					// Escape hides the rename box if it is still showing.
					if (m_textBoxEdit.Visible)
					{
						m_textBoxEdit.Visible = false;
						e.Handled = true;
					}
				}
			}
			catch (Exception ex)
			{
				Tracer.Exception(ex);
			}
			Tracer.FunctionEpilogue();
		}

		/// <summary>
		/// Opens the rename box over the double-clicked row, header included: the box starts at the
		/// row rectangle, step rows shift 15 pixels right past the indent and 3 up, and the width
		/// is the caption width plus 5. Tag records the list index so OnListEditLostFocus knows
		/// which item to rename.
		/// </summary>
		private void OnStateListMouseDoubleClick(object sender, MouseEventArgs e)
		{
			StateHolder state = null;
			Graphics graphics = null;
			Rectangle rc = new Rectangle();
			Point pt = new Point();

			state = null;

			Tracer.FunctionPrologue();
			try
			{
				//First see if we are in a valid state
				pt = e.Location;
				state = GetNodeAt(pt);

				if (null != state)
				{
					rc = m_stateListBox.GetItemRectangle(state.Index);
					if (state.Index > 0)
					{
						rc.Y -= 3;
						rc.X += 15;
					}

					graphics = null;
					try
					{
						graphics = m_stateListBox.CreateGraphics();
						SizeF sz = graphics.MeasureString(m_stateListBox.Items[state.Index].ToString(), m_stateListBox.Font);
						rc.Width = (int)sz.Width + 5;
					}
					finally
					{
						if (null != graphics)
							graphics.Dispose();
					}

					m_textBoxEdit.Bounds = rc;
					m_textBoxEdit.Text = m_stateListBox.Items[state.Index].ToString();
					m_textBoxEdit.Tag = state.Index;
					m_textBoxEdit.SelectAll();
					m_textBoxEdit.Visible = true;
					m_textBoxEdit.Select();
				}
			}
			catch (Exception ex)
			{
				Tracer.Exception(ex);
			}
			Tracer.FunctionEpilogue();
		}

		/// <summary>
		/// Commits the rename: empty text discards the edit; otherwise the item's caption changes,
		/// and for index 0 the panel Text is also set through base.Text, which skips re-measuring.
		/// </summary>
		private void OnListEditLostFocus(object sender, EventArgs e)
		{
			int index = 0;

			Tracer.FunctionPrologue();
			try
			{
				index = (int)m_textBoxEdit.Tag;

				if (!String.IsNullOrEmpty(m_textBoxEdit.Text))
				{
					if (index == 0)
						base.Text = m_textBoxEdit.Text;

					((StateHolder)(m_stateListBox.Items[index])).Caption = m_textBoxEdit.Text;
					m_bDirty = true;
					DirtyChanged(this, null);
				}

				m_textBoxEdit.Visible = false;
			}
			catch (Exception ex)
			{
				Tracer.Exception(ex);
			}
			Tracer.FunctionEpilogue();
		}

		/// <summary>
		/// Return commits through the lost-focus handler. Escape hides the box with that handler
		/// detached, so hiding cannot commit the edit, and attaches it again afterwards.
		/// </summary>
		private void OnListEditKeyDown(object sender, KeyEventArgs e)
		{
			Tracer.FunctionPrologue();
			try
			{
				if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Return)
				{
					if (m_textBoxEdit.Visible)
					{
						OnListEditLostFocus(null, null);
						e.Handled = true;
					}
				}
				if (e.KeyCode == Keys.Escape)
				{
					if (m_textBoxEdit.Visible)
					{
						m_textBoxEdit.LostFocus -= new EventHandler(this.OnListEditLostFocus);
						m_textBoxEdit.Visible = false;
						e.Handled = true;
						m_textBoxEdit.LostFocus += new EventHandler(this.OnListEditLostFocus);
					}
				}
			}
			catch (Exception ex)
			{
				Tracer.Exception(ex);
			}
			Tracer.FunctionEpilogue();
		}

		/// <summary>
		/// Records the drag start only when the press lands on a step; the header cannot start a
		/// drag.
		/// </summary>
		private void OnStateListMouseDown(object sender, MouseEventArgs e)
		{
			StateHolder node = null;
			Point location = new Point();

			Tracer.FunctionPrologue();
			try
			{
				//Remember where a possible drag operation starts
				if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
				{
					node = GetNodeAt(e.Location);
					if (null != node)
					{
						if (node.Index > 0)
						{
							location = e.Location;
							m_ptNodeDragStart = location;
						}
					}
				}
			}
			catch (Exception ex)
			{
				Tracer.Exception(ex);
			}
			Tracer.FunctionEpilogue();
		}

		/// <summary>
		/// A drag starts once the pointer, with a button held over a step, is more than 3 pixels in
		/// straight-line distance from the recorded start; moving from (10, 40) to (12, 43) gives
		/// about 3.6 and starts it. All selected steps except the header are dragged as one
		/// StateHolder[], a right-button drag also offers Copy, and DoDragDrop returns only when
		/// the drop is finished.
		/// </summary>
		private void OnStateListMouseMove(object sender, MouseEventArgs e)
		{
			StateHolder			state = null;
			int					count = 0;
			DragDropEffects		dde;
			StateHolder[]		states = null;
			Point location = new Point();

			states = null;
			Tracer.FunctionPrologue();
			try
			{
				//First see if we have moved, indicating a drag-drop operation
				if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
				{
					state = GetNodeAt(e.Location);
					if (null != state)
					{
						//Ok, we have selected a valid item.  Now, determine if we have been moving.
						if (state.Index > 0)
						{
							location = e.Location;
							double distance = Math.Sqrt(Math.Pow(location.X - m_ptNodeDragStart.X, 2) + Math.Pow(e.Location.Y - m_ptNodeDragStart.Y, 2));
							if (distance > 3)
							{
								//Start dragging...
								count = 0;
								for (int i = 1; i < m_stateListBox.Items.Count; i++)
								{
									if (m_stateListBox.GetSelected(i))
										count++;
								}

								if (count > 0)
								{ 
									states = new StateHolder[count];

									for (int i = 1, pos = 0; i < m_stateListBox.Items.Count; i++)
									{
										if (m_stateListBox.GetSelected(i))
										{
											states[pos] = (StateHolder)m_stateListBox.Items[i];
											pos++;
										}
									}

									dde = DragDropEffects.Move;
									if (e.Button == MouseButtons.Right)
										dde |= DragDropEffects.Copy;

									// When the drop target reports Move, the step under the
									// pointer is removed from this list.
									if (DragDropEffects.Move == this.DoDragDrop(states, dde))
									{
										//If  move, remove state from our list
										m_stateListBox.Items.Remove(state);
										m_bDirty = true;
										DirtyChanged(this, null);
									}
								}

								m_ptNodeDragStart = new Point();
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Tracer.Exception(ex);
			}
			Tracer.FunctionEpilogue();
		}

		/// <summary>
		/// Accepts only data offered in the StateHolder[] format, and then allows whatever effects
		/// the source permits.
		/// </summary>
		private void OnStateListDragOver(object sender, DragEventArgs e)
		{
			Tracer.FunctionPrologue();
			try
			{
				List<string> formats = new List<string>(e.Data.GetFormats());
				if (formats.Contains(typeof(StateHolder[]).FullName))
				{
					e.Effect = e.AllowedEffect;
				}
				else
					e.Effect = DragDropEffects.None;
			}
			catch (Exception ex)
			{
				Tracer.Exception(ex);
			}
			Tracer.FunctionEpilogue();
		}

		/// <summary>
		/// Dropped steps are cloned, with a deep XML copy and their caption and Index kept, and
		/// sorted by Index, then placed after the row under the pointer, or at list index 1 when
		/// dropped on the header.
		/// </summary>
		private void OnStateListDragDrop(object sender, DragEventArgs e)
		{
			int				index = -1;
			StateHolder[]	nodes = null;
			StateHolder[]	nodeList = null;
			StateHolder		dropNode = null;
			ContextMenu		contextMenu = null;
			Point			clientPoint = new Point();
			List<string>		formats = null;
		
			Tracer.FunctionPrologue();
			try
			{
				e.Effect	= DragDropEffects.None;
				formats		= new List<string>(e.Data.GetFormats());
				if (formats.Contains(typeof(StateHolder[]).FullName))
				{
					nodeList = (StateHolder[])e.Data.GetData(typeof(StateHolder[]).FullName);
					nodes = new StateHolder[nodeList.Length];
					for (int i = 0; i < nodeList.Length; i++)
					{
						nodes[i] = new StateHolder(nodeList[i].Caption, (XmlNode)nodeList[i].Value.CloneNode(true));
						nodes[i].Index = nodeList[i].Index;
					}
					Array.Sort(nodes, new Comparison<StateHolder>(this.SortStatesByIndex));

					clientPoint = new System.Drawing.Point();
					index = -1;

					// Convert the mouse coordinates from screen to client
					clientPoint = m_stateListBox.PointToClient(new Point(e.X, e.Y));

					// Get the drop node
					dropNode = GetNodeAt(clientPoint);
					if (null != dropNode)
					{
						if (dropNode.Index == 0)
							index = 1;
						else
							index = dropNode.Index + 1;
					}
					else
					{
						//Move up 5 pixels at a time until a node is found or we leave the list
						while (true)
						{
							// Below the last row there is no node, so the point climbs 5 pixels at
							// a time to the nearest row above; if it leaves the top, the drop goes
							// to list index 1.
							dropNode = GetNodeAt(clientPoint);
							if (null != dropNode || clientPoint.Y < 0)
								break;

							//Subtract 5 pixels
							clientPoint.Y -= 5;
						}
						if (null != dropNode)
						{
							if (dropNode.Index == 0)
								index = 1;
							else
								index = dropNode.Index + 1;
						}
						else
							index = 1;
					}

					if (index >= 0)
					{
						// A left-button drag offers only Move, so the clones are inserted and the
						// originals removed by reference right away.
						if (e.AllowedEffect == DragDropEffects.Move)
						{
							m_stateListBox.BeginUpdate();

							// Removing an original that sits above the insertion point shifts the
							// first clone up by one, which selOffset accounts for. Example: a step
							// at list index 2 dropped on row 4 gives index 5; the clone lands at
							// 5, removing the original moves it to 4, and 4 is selected.
							int selOffset = (index > nodes[0].Index) ? 1 : 0;
							int selIndex = index - selOffset;
							for (int i = 0; i < nodes.Length; i++)
								m_stateListBox.Items.Insert(index++, nodes[i]);

							for (int i = 0; i < nodeList.Length; i++)
								m_stateListBox.Items.Remove(nodeList[i]);

							CalcListSize();
							m_stateListBox.ClearSelected();
							if (selIndex >= m_stateListBox.Items.Count)
								selIndex = m_stateListBox.Items.Count - 1;
							if (selIndex >= 0)
							{
								m_stateListBox.SetSelected(selIndex, true);
								m_iPrevSel = selIndex;
							}
							m_stateListBox.EndUpdate();

							SelectedItemChanged(this, new EventArgs());
							m_bDirty = true;
							DirtyChanged(this, null);
						}
						else if (e.AllowedEffect == (DragDropEffects.Move | DragDropEffects.Copy))
						{
							// A right-button drag allows Move and Copy, so a context menu asks;
							// each item's Tag carries the target index and clones, plus the
							// originals for Move, and OnDragDropMenuMove or OnDragDropMenuCopy
							// finishes the job. Cancel has no handler, so choosing it changes
							// nothing.
							contextMenu = new ContextMenu();
							contextMenu.MenuItems.Add("Move", new EventHandler(this.OnDragDropMenuMove));
							contextMenu.MenuItems[0].Name = "DragDropMove";
							contextMenu.MenuItems[0].Tag = new KeyValuePair<StateHolder[], KeyValuePair<int, StateHolder[]> >(nodeList, new KeyValuePair<int, StateHolder[]>(index, nodes));
							contextMenu.MenuItems[0].DefaultItem = true;
							contextMenu.MenuItems.Add("Copy", new EventHandler(this.OnDragDropMenuCopy));
							contextMenu.MenuItems[1].Name = "DragDropCopy";
							contextMenu.MenuItems[1].Tag = new KeyValuePair<int, StateHolder[]>(index, nodes);
							contextMenu.MenuItems.Add("-");
							contextMenu.MenuItems.Add("Cancel");
							contextMenu.MenuItems[3].Name = "DragDropCancel";

							Localization.Localize(contextMenu);

							clientPoint = m_stateListBox.PointToClient(new Point(e.X, e.Y));
							contextMenu.Show(m_stateListBox, clientPoint);
						}
					}
				}
				m_ptNodeDragStart = new Point();
			}
			catch (Exception ex)
			{
				Tracer.Exception(ex);
			}
			Tracer.FunctionEpilogue();
		}

		/// <summary>
		/// Inserts the clones at the stored index, then removes the originals; unlike the direct
		/// move, the selection is the stored index with no offset applied.
		/// </summary>
		private void OnDragDropMenuMove(object sender, EventArgs e)
		{
			int			selIndex = 0;
			int			insertIndex = 0;

			Tracer.FunctionPrologue();
			try
			{
				if (sender is MenuItem)
				{
					if (((MenuItem)sender).Tag is KeyValuePair<StateHolder[], KeyValuePair<int, StateHolder[]>>)
					{
						KeyValuePair<StateHolder[], KeyValuePair<int, StateHolder[]> > tag = (KeyValuePair<StateHolder[], KeyValuePair<int, StateHolder[]> >)((MenuItem)sender).Tag;

						m_stateListBox.BeginUpdate();

						insertIndex = tag.Value.Key;
						selIndex = insertIndex;
						for (int i = 0; i < tag.Value.Value.Length; i++)
							m_stateListBox.Items.Insert(insertIndex++, tag.Value.Value[i]);

						for (int i = 0; i < tag.Key.Length; i++)
							m_stateListBox.Items.Remove(tag.Key[i]);

						CalcListSize();
						m_stateListBox.ClearSelected();
						if (selIndex >= m_stateListBox.Items.Count)
							selIndex = m_stateListBox.Items.Count - 1;
						if (selIndex >= 0)
						{
							m_stateListBox.SetSelected(selIndex, true);
							m_iPrevSel = selIndex;
						}
						m_stateListBox.EndUpdate();

						SelectedItemChanged(this, new EventArgs());
						m_bDirty = true;
						DirtyChanged(this, null);
					}
				}
			}
			catch (Exception ex)
			{
				Tracer.Exception(ex);
			}
			Tracer.FunctionEpilogue();
		}

		/// <summary>
		/// Inserts the clones at the stored index and keeps the originals, so the dragged steps end
		/// up duplicated and the first clone becomes the primary selection.
		/// </summary>
		private void OnDragDropMenuCopy(object sender, EventArgs e)
		{
			int			selIndex = 0;
			int			insertionPoint = 0;

			Tracer.FunctionPrologue();
			try
			{
				if (sender is MenuItem)
				{
					if (((MenuItem)sender).Tag is KeyValuePair<int, StateHolder[]>)
					{
						KeyValuePair<int, StateHolder[]> tag = (KeyValuePair<int, StateHolder[]>)((MenuItem)sender).Tag;

						m_stateListBox.BeginUpdate();

						insertionPoint = tag.Key;
						selIndex = insertionPoint;
						for (int i = 0; i < tag.Value.Length; i++)
							m_stateListBox.Items.Insert(insertionPoint++, tag.Value[i]);

						CalcListSize();
						m_stateListBox.ClearSelected();
						if (selIndex >= m_stateListBox.Items.Count)
							selIndex = m_stateListBox.Items.Count - 1;
						if (selIndex >= 0)
						{
							m_stateListBox.SetSelected(selIndex, true);
							m_iPrevSel = selIndex;
						}
						m_stateListBox.EndUpdate();

						SelectedItemChanged(this, new EventArgs());
						m_bDirty = true;
						DirtyChanged(this, null);
					}
				}
			}
			catch (Exception ex)
			{
				Tracer.Exception(ex);
			}
			Tracer.FunctionEpilogue();
		}
		#endregion
		#endregion
	}
}
