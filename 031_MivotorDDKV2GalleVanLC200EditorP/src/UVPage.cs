using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.GalleVan.LC200.EditorPlugIn.Properties;
using Mivotor.Torrerix.Help;
using System.Collections.ObjectModel;

namespace Mivotor.DDK.V2.GalleVan.LC200.EditorPlugIn
{
    public partial class UVPage : UserControl, IInitPage
    {
        private IEditMethod m_EditorMethod;
        private IPage m_Page;
        private IChannelDescription m_chlDescr;

        private double[] m_validDCR;
        private double[] m_validPW;
        private CustomFilterStepController m_dcrCtrl;
        private CustomFilterStepController m_pwCtrl;

        private DataAcquisitionComponent m_DacComp;

        /// <summary>
        /// ctor
        /// </summary>
        public UVPage()
        {
            InitializeComponent();

            // These tables feed both the drop-down lists and the validators. An entry with more
            // than two decimals would show rounded by "F2" and could never pass the two-decimal
            // match.
            m_validDCR = new double[] { 0.2, 1, 2, 5, 10, 20, 50 };
            m_validPW = new double[] { 0.1, 0.25, 0.5, 1, 2.5, 5, 10, 25 };
        }

        /// <summary>
        /// Initialize the Editor Page.
        /// </summary>
        /// <param name="page">Page.</param>
        /// <param name="editMethod">Method.</param>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            (page as IPageHelpSupport).TopicId = (HelpTopicId)28200500;

            m_Page = page;
            m_EditorMethod = editMethod;

            m_Page.Component.DeviceViewSessionLeaveEvent += Component_DeviceViewSessionLeaveEvent;
            m_chlDescr = m_Page.Component.SystemComponent.DataAcquisition.CreateChannelDescription(page.Component.Symbol);

            //display ranges for time related UI elements
            labelRangeAcqOn.Text = string.Format(CultureInfo.CurrentCulture, Resources.LabelMinutesRange,
                0d, 999.9, Resources.UnitMinutes);
            // Both acquisition times share the same 0 to 999.9 minute range text.
            labelRangeAcqOff.Text = labelRangeAcqOn.Text;

            // create plugin functionality

            //Data Acquisition
            if (m_DacComp == null)
            {
                new MethodTimeRange(MethodTime.FromMinutes(0), MethodTime.FromMinutes(999.9));

                m_DacComp = new DataAcquisitionComponent(m_Page.Component, m_chlDescr,
                    teboAcqOn, teboAcqOff, checkBoChannelActive); 
            }

            labelDCRUnit.Text = Resources.UnitHertz;
            labelPWUnit.Text = Resources.UnitSeconds;

            //Data Collection Rate
            INumericProperty propertyDcr = m_Page.Component.Symbol.Child("Data_Collection_Rate") as INumericProperty;
            m_dcrCtrl = new CustomFilterStepController(m_Page.Component, comboBoxDCR, propertyDcr);
            m_dcrCtrl.SetCustomFilter(ValidateDcrInput, Resources.UnsupportedValue);
            m_dcrCtrl.SetCustomDropDownContent(GetValidDcrList());

            //Peak Width
            INumericProperty propertyPw = m_Page.Component.Symbol.Child("PeakWidth") as INumericProperty;
            m_pwCtrl = new CustomFilterStepController(m_Page.Component, comboBoxPW, propertyPw);
            m_pwCtrl.SetCustomFilter(ValidatePwInput, Resources.UnsupportedValue);
            m_pwCtrl.SetCustomDropDownContent(GetValidPwList());

            //Signal Program
            List<IProperty> properties = new List<IProperty>();
            // Only properties that exist become grid columns. If neither child exists, the grid is
            // initialised with an empty list.
            IProperty property = m_Page.Component.Symbol.Child("Wavelength") as IProperty;
            if (property != null)
            {
                properties.Add(property);
            }
            property = m_Page.Component.Symbol.Child("TriggerAZ") as IProperty;
            if (property != null)
            {
                properties.Add(property);
            }

            m_signalProgramGrid.Init(m_Page.Component, properties);
            m_signalProgramGrid.SelectionChanged += m_signalProgramGrid_SelectionChanged;
            m_signalProgramGrid.HasErrorChanged += m_signalProgramGrid_HasErrorChanged;

            // This must run after m_dcrCtrl and m_pwCtrl exist, because setting the check state
            // raises CheckStateChanged, and that handler uses both controllers.
            InitializeSelectState();
        }

        /// <summary>
        /// Check the check box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBoChannelActive_CheckStateChanged(object sender, EventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox != null)
            {
                bool isChecked = checkBox.CheckState == CheckState.Checked;

                // Update the labels
                labelDCR.Visible = isChecked;
                m_dcrCtrl.Control.Enabled = isChecked;
                comboBoxDCR.Visible = isChecked;
                labelDCRUnit.Visible = isChecked;

                labelPW.Visible = isChecked;
                m_pwCtrl.Control.Enabled = isChecked;
                comboBoxPW.Visible = isChecked;
                labelPWUnit.Visible = isChecked;

                // The acquisition on/off times appear only in Control mode, even when the channel
                // is checked.
                m_AcqControlPanel.Enabled = isChecked && m_EditorMethod.Mode == EditMode.Control;
                m_AcqControlPanel.Visible = isChecked && m_EditorMethod.Mode == EditMode.Control;

                m_signalProgramGrid.Enabled = isChecked;
                m_signalProgramGrid.Visible = isChecked;

                m_ButtonAdd.Visible = isChecked;
                m_ButtonInsert.Visible = isChecked;
                m_ButtonRemove.Visible = isChecked;
                m_ButtonSort.Visible = isChecked;
            }
        }

        /// <summary>
        /// Handle the add button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_ButtonAdd_Click(object sender, EventArgs e)
        {
            m_signalProgramGrid.AddRow();
        }

        /// <summary>
        /// Handle the insert button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_ButtonInsert_Click(object sender, EventArgs e)
        {
            m_signalProgramGrid.InsertRowAtSelection();
        }

        /// <summary>
        /// Handle the remove button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_ButtonRemove_Click(object sender, EventArgs e)
        {
            m_signalProgramGrid.RemoveSelectedRows();
            // Button states are refreshed right after removal so they match the remaining rows and
            // selection.
            UpdateButtons();
        }

        /// <summary>
        /// Handle the sort button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_ButtonSort_Click(object sender, EventArgs e)
        {
            m_signalProgramGrid.Sort();
        }


        /// <summary>
        /// Handler for the event to remove steps when device view session is left
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">SessionEventArgs object</param>
        private void Component_DeviceViewSessionLeaveEvent(object sender, SessionEventArgs e)
        {
            if (m_EditorMethod.IsDeviceViewSessionOpen)
            {
                //If the settings line is not active,
                //then remove all device steps of this channel.
                List<ISymbolStep> stepsToRemove = new List<ISymbolStep>();
                // Steps are removed only when the channel is not activated. Otherwise
                // stepsToRemove stays empty and the loop below does nothing.
                if (!m_EditorMethod.Queries.IsChannelActivated(m_chlDescr))
                {
                    foreach (IStage stage in m_EditorMethod.Stages)
                    {
                        foreach (ITimeStep timeStep in stage.TimeSteps)
                        {
                            // This matches steps whose symbol belongs to this page's component,
                            // skipping ones already marked removed so none is removed twice.
                            IEnumerable<ISymbolStep> steps = timeStep.SymbolSteps.Where(elem => elem.Symbol.Parent.Equals(m_Page.Component.Symbol) && !((IStep)elem).Removed);
                            if (steps != null)
                            {
                                stepsToRemove.AddRange(steps);
                            }
                        }
                    }
                }
                // Steps are gathered first and removed here, so no Remove call runs while Stages,
                // TimeSteps or the lazy Where query are still being enumerated.
                foreach (ISymbolStep step in stepsToRemove)
                {
                    ((IStep)step).Remove();
                }
            }

        }

        /// <summary>
        /// Handle the program selection changed for enabling/disabling buttons.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_signalProgramGrid_SelectionChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        /// <summary>
        /// Update button state when table has error changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_signalProgramGrid_HasErrorChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        /// <summary>
        /// Get list of valid DCRs for display in drop down.
        /// </summary>
        /// <returns>List of valid DCRs.</returns>
        private IEnumerable<string> GetValidDcrList()
        {
            foreach (double validDcr in m_validDCR)
            {
                // "F2" shows 0.2 as "0.20" and 50 as "50.00". The current culture is used both
                // here and in ValidateDcrInput, so a listed string always parses back to a valid
                // value.
                yield return validDcr.ToString("F2", CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Validates whether the input string is a valid DCR.
        /// </summary>
        /// <param name="input">The DCR as string.</param>
        /// <returns>true if input is an allowed DCR.</returns>
        private bool ValidateDcrInput(string input)
        {
            // Input is rounded to two decimals before the exact match, so "2.504" becomes 2.5 and
            // is accepted, while "2.49" is not. Double.Parse throws a FormatException on
            // non-numeric text, and nothing here catches it.
            var value = Math.Round(Double.Parse(input, CultureInfo.CurrentCulture), 2, MidpointRounding.AwayFromZero);
            return m_validDCR.Contains(value);
        }

        /// <summary>
        /// Get list of valid PWs for display in drop down.
        /// </summary>
        /// <returns>List of valid PWs</returns>
        private IEnumerable<string> GetValidPwList()
        {
            foreach (double validPw in m_validPW)
            {
                // 2.5 is shown as "2.50" and 0.25 as "0.25".
                yield return validPw.ToString("F2", CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Validates whether the input string is a valid PW.
        /// </summary>
        /// <param name="input">The PW as string.</param>
        /// <returns>true if input is an allowed PW.</returns>
        private bool ValidatePwInput(string input)
        {
            // Same rule as the DCR check: "0.249" rounds to 0.25 and matches, and "0.3" is
            // rejected.
            var value = Math.Round(Double.Parse(input, CultureInfo.CurrentCulture), 2, MidpointRounding.AwayFromZero);
            return m_validPW.Contains(value);
        }

        /// <summary>
        /// Set the control initial state.
        /// </summary>
        private void InitializeSelectState()
        {
            // Outside Control mode the channel box is forced on, which shows all the settings
            // through CheckStateChanged.
            if (m_EditorMethod != null && m_EditorMethod.Mode != EditMode.Control)
            {
                checkBoChannelActive.CheckState = CheckState.Checked;
            }
        }

        /// <summary>
        /// Update buttons enabled state of grid contents changed.
        /// </summary>
        private void UpdateButtons()
        {
            m_ButtonRemove.Enabled = m_signalProgramGrid.CanRemoveSelectedRows;
            m_ButtonInsert.Enabled = m_signalProgramGrid.CanInsertRowAtSelection;
            // Add and Sort stay disabled while the table holds invalid data.
            m_ButtonAdd.Enabled = m_signalProgramGrid.DataValid;
            m_ButtonSort.Enabled = m_signalProgramGrid.DataValid;
        }
    }
}
