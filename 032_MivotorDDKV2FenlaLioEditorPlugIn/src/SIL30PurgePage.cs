/*
 * Drives the rinse and purge settings page. After the designer builds the controls, Initialize
 * must be called once: it stores the page, sets its help topic, subscribes to page enter and
 * leave, and builds EnableController objects that tie groups of controls to the rinse type value
 * and to a few dependent settings. The condition methods handed to those controllers take the
 * rinse type as a double and also read the current values of the flow rinse method, start time
 * mode and equilibration checkbox. While the page is entered, any edit to one of the four rinsing
 * sequence values reruns CheckIntRinseSequence, which sets or clears constraint errors on the 2nd
 * to 4th positions.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.Help;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;

namespace Mivotor.DDK.V2.FenlaLio.EditorPlugIn {
    internal partial class SIL30PurgePage : UserControl, IInitPage {
        #region Initialization
        /// <summary>
        /// Page this control lives on; set only by Initialize, so it is null until then.
        /// </summary>
        private IPage m_Page;
        private IEditMethod m_EditMethod;

        public SIL30PurgePage( ) {
            // Only builds the designer controls; no enable rules or event handlers exist until
            // Initialize runs.
            InitializeComponent();
        }
        public void Initialize( IPage page, IEditMethod editMethod ) {
            m_Page = page;
			m_EditMethod = editMethod;

			( page as IPageHelpSupport).TopicId = ( HelpTopicId ) 16200500;
			// The help-topic line above requires page to implement IPageHelpSupport, since the as
			// cast gives null otherwise and the TopicId assignment throws. Enter and leave are
			// hooked so the sequence handlers are attached only while the page is active.
			m_Page.Component.PageEnterEvent += Component_PageEnterEvent;
			m_Page.Component.PageLeaveEvent += Component_PageLeaveEvent;

            ////// Wash Port ////////
            EnableController enableWash = new EnableController(page.Component, (PropertyStepController)m_ComboBoxRinseType.Controller);
			// Purge volume controls stay enabled for every rinse type except 3.
			enableWash.EnableCondition = RinseTypeCondition_NotFast;
            enableWash.ControlledItems.Add(m_LabelMeasuringLinePurgeVolume);
			enableWash.ControlledItems.Add(m_TextBoxMeasuringLinePurgeVolume);
			enableWash.ControlledItems.Add(m_RangeLabelMeasuringLinePurgeVolume);

			EnableController enableWashExternal = new EnableController(page.Component, (PropertyStepController)m_ComboBoxRinseType.Controller);
			// External wash settings need rinse type 1 or 2; because internal rinsing (2) also
			// passes this test, these stay enabled in internal mode too.
			enableWashExternal.EnableCondition = RinseTypeCondition_External;
            enableWashExternal.ControlledItems.Add(m_LabelWashMode);
            enableWashExternal.ControlledItems.Add(m_ComboBoxWashMode);
            enableWashExternal.ControlledItems.Add(m_LabelWashVolume);
            enableWashExternal.ControlledItems.Add(m_TextBoxWashVolume);
            enableWashExternal.ControlledItems.Add(m_RangeWashVolume);
            enableWashExternal.ControlledItems.Add(m_LabelWashSpeed);
            enableWashExternal.ControlledItems.Add(m_TextBoxWashSpeed);
            enableWashExternal.ControlledItems.Add(m_RangeWashSpeed);
            enableWashExternal.ControlledItems.Add(m_LabelWashDuration);
            enableWashExternal.ControlledItems.Add(m_TextBoxWashDuration);
            enableWashExternal.ControlledItems.Add(m_RangeWashDuration);
            enableWashExternal.ControlledItems.Add(m_LabelFlowRinseMethod);
            enableWashExternal.ControlledItems.Add(m_ComboBoxFlowRinseMethod);
            enableWashExternal.ControlledItems.Add(m_LabelRinsePortLiquid);
            enableWashExternal.ControlledItems.Add(m_ComboBoxRinsePortLiquid);

			EnableController enableWashExternalFlushTime = new EnableController(page.Component, (PropertyStepController)m_ComboBoxRinseType.Controller);
			// Flow rinse time needs an external rinse type and a flow rinse method other than 0:
			// rinse type 1 with method 0 disables them, rinse type 1 with the method unset keeps
			// them enabled.
			enableWashExternalFlushTime.EnableCondition = RinseTypeCondition_External_FlowRinse;
			enableWashExternalFlushTime.ControlledItems.Add(m_LabelFlowRinseTime);
			enableWashExternalFlushTime.ControlledItems.Add(m_ComboBoxFlowRinseTime);
			enableWashExternalFlushTime.ControlledItems.Add(m_RangeLabelFlowRinseTime);

			// A second controller, driven by the flow rinse method and given no EnableCondition,
			// lists the same three controls, so both this one and the rinse-type controller above
			// act on them.
			EnableController enableWashExternalFlushMethod = new EnableController(page.Component, (PropertyStepController)m_ComboBoxFlowRinseMethod.Controller);
			enableWashExternalFlushMethod.ControlledItems.Add(m_LabelFlowRinseTime);
			enableWashExternalFlushMethod.ControlledItems.Add(m_ComboBoxFlowRinseTime);
			enableWashExternalFlushMethod.ControlledItems.Add(m_RangeLabelFlowRinseTime);

			//// Internal Rinsing
			EnableController enableRinseInternal = new EnableController(page.Component, (PropertyStepController)m_ComboBoxRinseType.Controller);
			// Internal rinsing parameters are enabled only for rinse type 2.
			enableRinseInternal.EnableCondition = RinseTypeCondition_Internal;
			enableRinseInternal.ControlledItems.Add(m_LabelRinsingStartTimeMode);
			enableRinseInternal.ControlledItems.Add(m_ComboBoxRinsingStartTimeMode);
			enableRinseInternal.ControlledItems.Add(m_LabelRinsingSequence);
			enableRinseInternal.ControlledItems.Add(m_ComboBoxRinsingSequence1st);
			enableRinseInternal.ControlledItems.Add(m_ComboBoxRinsingSequence2nd);
			enableRinseInternal.ControlledItems.Add(m_ComboBoxRinsingSequence3rd);
			enableRinseInternal.ControlledItems.Add(m_ComboBoxRinsingSequence4th);
			enableRinseInternal.ControlledItems.Add(m_LabelRinsingVolumeR0R1R2);
			enableRinseInternal.ControlledItems.Add(m_TextBoxRinsingVolumeR0R1R2);
			enableRinseInternal.ControlledItems.Add(m_RangeLabelRinsingVolumeR0R1R2);
			enableRinseInternal.ControlledItems.Add(this.m_LabelInjectionPortRinsing);
			enableRinseInternal.ControlledItems.Add(m_CheckBoxInjectionPortRinsingR0);
			enableRinseInternal.ControlledItems.Add(m_CheckBoxInjectionPortRinsingR1);
			enableRinseInternal.ControlledItems.Add(m_CheckBoxInjectionPortRinsingR2);
			enableRinseInternal.ControlledItems.Add(m_CheckBoxSampleLoopEquilibration);

			EnableController enableRinseInternalTiming = new EnableController(page.Component, (PropertyStepController)m_ComboBoxRinseType.Controller);
			// Start time needs rinse type 2 and a start time mode other than 0.
			enableRinseInternalTiming.EnableCondition = RinseTypeCondition_Internal_Timing;
			enableRinseInternalTiming.ControlledItems.Add(m_LabelRinsingStartTime);
			enableRinseInternalTiming.ControlledItems.Add(m_TextBoxRinsingStartTime);
			enableRinseInternalTiming.ControlledItems.Add(m_RangeLabelRinsingStartTime);

			// Driven by the start time mode with no EnableCondition set; it covers the same start
			// time controls as the rinse-type controller above.
			EnableController enableRinseExternalTimingMode = new EnableController(page.Component, (PropertyStepController)m_ComboBoxRinsingStartTimeMode.Controller);
			enableRinseExternalTimingMode.ControlledItems.Add(m_LabelRinsingStartTime);
			enableRinseExternalTimingMode.ControlledItems.Add(m_TextBoxRinsingStartTime);
			enableRinseExternalTimingMode.ControlledItems.Add(m_RangeLabelRinsingStartTime);
			
			// One array shared by the two controllers below so both act on exactly the same six
			// equilibration controls.
			Control[] controlsInternalEquilibration = new Control[] {
				m_LabelSampleLoopEquilibrationStartTime,
				m_TextBoxSampleLoopEquilibrationStartTime,
				m_RangeLabelSampleLoopEquilibrationStartTime,
				m_LabelSampleLoopEquilibrationHoldTime,
				m_TextBoxSampleLoopEquilibrationHoldTime,
				m_RangeLabelSampleLoopEquilibrationHoldTime
			};
			
			EnableController enableRinseInternalEquilibration= new EnableController(page.Component, (PropertyStepController)m_ComboBoxRinseType.Controller);
			// Requires rinse type 2 and an equilibration checkbox value other than 0; an unset
			// checkbox value leaves them enabled.
			enableRinseInternalEquilibration.EnableCondition = RinseTypeCondition_Internal_Equilibration;
			enableRinseInternalEquilibration.ControlledItems.AddRange(controlsInternalEquilibration);
			
			// Checkbox-driven counterpart with no EnableCondition, over the same array.
			EnableController enableSampleLoopEquilibration= new EnableController(page.Component, (PropertyStepController)m_CheckBoxSampleLoopEquilibration.Controller);
			enableSampleLoopEquilibration.ControlledItems.AddRange(controlsInternalEquilibration);
			
		}
        #endregion
        #region Constraint checking

		/// <summary>
		/// Hooks the sequence handler on each of the four symbol values that exist, then runs the
		/// check once so errors match the values already in the method when the page is shown.
		/// </summary>
		private void Component_PageEnterEvent(object sender, PageEnterArgs e) {
			// A null SymbolValue is skipped, so that position raises no change notifications and
			// is only checked when another position changes.
			if (((PropertyStepController)m_ComboBoxRinsingSequence1st.Controller).SymbolValue != null) {
				((PropertyStepController)m_ComboBoxRinsingSequence1st.Controller).SymbolValue.PropertyChanged += new PropertyChangedEventHandler(RinsingSequence_PropertyChanged);
			}

			if (((PropertyStepController)m_ComboBoxRinsingSequence2nd.Controller).SymbolValue != null) {
				((PropertyStepController)m_ComboBoxRinsingSequence2nd.Controller).SymbolValue.PropertyChanged += new PropertyChangedEventHandler(RinsingSequence_PropertyChanged);
			}

			if (((PropertyStepController)m_ComboBoxRinsingSequence3rd.Controller).SymbolValue != null) {
				((PropertyStepController)m_ComboBoxRinsingSequence3rd.Controller).SymbolValue.PropertyChanged += new PropertyChangedEventHandler(RinsingSequence_PropertyChanged);
			}

			if (((PropertyStepController)m_ComboBoxRinsingSequence4th.Controller).SymbolValue != null) {
				((PropertyStepController)m_ComboBoxRinsingSequence4th.Controller).SymbolValue.PropertyChanged += new PropertyChangedEventHandler(RinsingSequence_PropertyChanged);
			}
			CheckIntRinseSequence();
		}

		/// <summary>
		/// Mirrors the enter handler; a new delegate over the same method and target compares
		/// equal, so each -= removes the one added on enter.
		/// </summary>
		private void Component_PageLeaveEvent(object sender, PageLeaveArgs e) {
			if (((PropertyStepController)m_ComboBoxRinsingSequence1st.Controller).SymbolValue != null) {
				((PropertyStepController)m_ComboBoxRinsingSequence1st.Controller).SymbolValue.PropertyChanged -= new PropertyChangedEventHandler(RinsingSequence_PropertyChanged);
			}

			if (((PropertyStepController)m_ComboBoxRinsingSequence2nd.Controller).SymbolValue != null) {
				((PropertyStepController)m_ComboBoxRinsingSequence2nd.Controller).SymbolValue.PropertyChanged -= new PropertyChangedEventHandler(RinsingSequence_PropertyChanged);
			}

			if (((PropertyStepController)m_ComboBoxRinsingSequence3rd.Controller).SymbolValue != null) {
				((PropertyStepController)m_ComboBoxRinsingSequence3rd.Controller).SymbolValue.PropertyChanged -= new PropertyChangedEventHandler(RinsingSequence_PropertyChanged);
			}

			if (((PropertyStepController)m_ComboBoxRinsingSequence4th.Controller).SymbolValue != null) {
				((PropertyStepController)m_ComboBoxRinsingSequence4th.Controller).SymbolValue.PropertyChanged -= new PropertyChangedEventHandler(RinsingSequence_PropertyChanged);
			}
		}

		/// <summary>
		/// Any property change on any sequence value rechecks all four positions, because a change
		/// in one position can set or clear errors on later ones.
		/// </summary>
		private void RinsingSequence_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			CheckIntRinseSequence();
		}

        // Condition to enable non fast mode parameters
        private bool RinseTypeCondition_NotFast(double value)
        {
			return value != 3;  // not FAST
        }

        // Condition to enable external rinse parameters
        private bool RinseTypeCondition_External(double value) {
            // Exact comparisons on the double: a value such as 1.5 fails both tests.
            return ((value == 1) || (value == 2));
        }

        private bool RinseTypeCondition_External_FlowRinse(double value) {
			// Starts from the external test and can only turn a true result into false.
			var enabled=RinseTypeCondition_External(value);
			if (enabled) {
				// Reads the flow rinse method from its own controller, not from value; if it is
				// not numeric, null or unset, the result stays true.
				var propertyValue = ((PropertyStepController)m_ComboBoxFlowRinseMethod.Controller).SymbolValue as INumericSymbolValue;
				if (propertyValue!= null) {
					if (propertyValue.Value.HasValue) {
						if (propertyValue.Value == 0) {
							enabled = false;
						}
					}
				}
			}
			return enabled; 
		}

        // Condition to enable internal rinse parameters
        private bool RinseTypeCondition_Internal(double value) {
            // Only 2; rinse type 1 counts as external but not internal.
            return (value == 2);
        }

		private bool RinseTypeCondition_Internal_Timing(double value) {
			var enabled = RinseTypeCondition_Internal(value);
			if (enabled) {
				// Same pattern as the flow rinse condition, reading the start time mode: 0
				// disables, a missing or unset value keeps the start time enabled.
				var propertyValue = ((PropertyStepController)m_ComboBoxRinsingStartTimeMode.Controller).SymbolValue as INumericSymbolValue;
				if (propertyValue!= null) {
					if (propertyValue.Value.HasValue) {
						if (propertyValue.Value == 0) {
							enabled = false;
						}
					}
				}
			}
			return enabled;
		}

		private bool RinseTypeCondition_Internal_Equilibration( double value) {
			var enabled = RinseTypeCondition_Internal(value);
			if (enabled) {
				// The checkbox symbol value is read as a number; 0 disables the equilibration
				// fields, anything else or no value keeps them enabled.
				var propertyValue = ((PropertyStepController)m_CheckBoxSampleLoopEquilibration.Controller).SymbolValue as INumericSymbolValue;
				if (propertyValue!= null) {
					if (propertyValue.Value.HasValue) {
						if (propertyValue.Value == 0) {
							enabled = false;
						}
					}
				}
			}
			return enabled;
		}
		/// <summary>
		/// Enforces that once a position holds 32, every later position also holds 32. The first 32
		/// among the 1st to 3rd positions is found; later positions get ErrorRinsingSequenceNone
		/// unless they are 32, and positions from the 2nd up to that one are cleared. The 1st
		/// position is never marked. Example: [5, 32, 7, 32] takes the second branch, clearing 2nd,
		/// setting an error on 3rd and clearing 4th.
		/// </summary>
		private void CheckIntRinseSequence() {
			var rinseSequence = new double?[4];
			// ValueAsDouble may be null; a null entry is treated as not 32 by every HasValue check
			// below.
			rinseSequence[0] = ((PropertyStepController)m_ComboBoxRinsingSequence1st.Controller).ValueAsDouble;
			rinseSequence[1] = ((PropertyStepController)m_ComboBoxRinsingSequence2nd.Controller).ValueAsDouble;
			rinseSequence[2] = ((PropertyStepController)m_ComboBoxRinsingSequence3rd.Controller).ValueAsDouble;
			rinseSequence[3] = ((PropertyStepController)m_ComboBoxRinsingSequence4th.Controller).ValueAsDouble;

			// 1st is 32, so each of the 2nd to 4th must also be 32.
			if (rinseSequence[0].HasValue && rinseSequence[0].Value == 32) {
				// The ?. skips a position whose symbol value is null, leaving nothing set or
				// cleared for it.
				if (rinseSequence[1].HasValue && rinseSequence[1].Value == 32) {
					((ISupportConstraintError)((PropertyStepController)m_ComboBoxRinsingSequence2nd.Controller).SymbolValue)?.ConstraintError.ResetError();
				} else {
					((ISupportConstraintError)((PropertyStepController)m_ComboBoxRinsingSequence2nd.Controller).SymbolValue)?.ConstraintError.SetError(Properties.Resources.ErrorRinsingSequenceNone);
				}
				if (rinseSequence[2].HasValue && rinseSequence[2].Value == 32) {
					((ISupportConstraintError)((PropertyStepController)m_ComboBoxRinsingSequence3rd.Controller).SymbolValue)?.ConstraintError.ResetError();
				} else {
					((ISupportConstraintError)((PropertyStepController)m_ComboBoxRinsingSequence3rd.Controller).SymbolValue)?.ConstraintError.SetError(Properties.Resources.ErrorRinsingSequenceNone);
				}
				if (rinseSequence[3].HasValue && rinseSequence[3].Value == 32) {
					((ISupportConstraintError)((PropertyStepController)m_ComboBoxRinsingSequence4th.Controller).SymbolValue)?.ConstraintError.ResetError();
				} else {
					((ISupportConstraintError)((PropertyStepController)m_ComboBoxRinsingSequence4th.Controller).SymbolValue)?.ConstraintError.SetError(Properties.Resources.ErrorRinsingSequenceNone);
				}
				// Each branch returns after handling all later positions, so the else-if tests
				// below run only when no earlier position held 32.
				return;
			} else if (rinseSequence[1].HasValue && rinseSequence[1].Value == 32) {
				((ISupportConstraintError)((PropertyStepController)m_ComboBoxRinsingSequence2nd.Controller).SymbolValue)?.ConstraintError.ResetError();
				if (rinseSequence[2].HasValue && rinseSequence[2].Value == 32) {
					((ISupportConstraintError)((PropertyStepController)m_ComboBoxRinsingSequence3rd.Controller).SymbolValue)?.ConstraintError.ResetError();
				} else {
					((ISupportConstraintError)((PropertyStepController)m_ComboBoxRinsingSequence3rd.Controller).SymbolValue)?.ConstraintError.SetError(Properties.Resources.ErrorRinsingSequenceNone);
				}
				if (rinseSequence[3].HasValue && rinseSequence[3].Value == 32) {
					((ISupportConstraintError)((PropertyStepController)m_ComboBoxRinsingSequence4th.Controller).SymbolValue)?.ConstraintError.ResetError();
				} else {
					((ISupportConstraintError)((PropertyStepController)m_ComboBoxRinsingSequence4th.Controller).SymbolValue)?.ConstraintError.SetError(Properties.Resources.ErrorRinsingSequenceNone);
				}
				return;
			} else if (rinseSequence[2].HasValue && rinseSequence[2].Value == 32) {
				((ISupportConstraintError)((PropertyStepController)m_ComboBoxRinsingSequence2nd.Controller).SymbolValue)?.ConstraintError.ResetError();
				((ISupportConstraintError)((PropertyStepController)m_ComboBoxRinsingSequence3rd.Controller).SymbolValue)?.ConstraintError.ResetError();
				// 3rd is the first 32 (1st and 2nd are not), so 2nd and 3rd were cleared above and
				// only 4th is checked.
				if (rinseSequence[3].HasValue && rinseSequence[3].Value == 32) {
					((ISupportConstraintError)((PropertyStepController)m_ComboBoxRinsingSequence4th.Controller).SymbolValue)?.ConstraintError.ResetError();
				} else {
					((ISupportConstraintError)((PropertyStepController)m_ComboBoxRinsingSequence4th.Controller).SymbolValue)?.ConstraintError.SetError(Properties.Resources.ErrorRinsingSequenceNone);
				}
				// When none of the 1st to 3rd is 32, no ordering rule applies and the else clears
				// all three; [1, 2, 3, 32] therefore ends with no errors.
				return;
			} else {
				((ISupportConstraintError)((PropertyStepController)m_ComboBoxRinsingSequence2nd.Controller).SymbolValue)?.ConstraintError.ResetError();
				((ISupportConstraintError)((PropertyStepController)m_ComboBoxRinsingSequence3rd.Controller).SymbolValue)?.ConstraintError.ResetError();
				((ISupportConstraintError)((PropertyStepController)m_ComboBoxRinsingSequence4th.Controller).SymbolValue)?.ConstraintError.ResetError();

			}
		}
		#endregion
	}
}
