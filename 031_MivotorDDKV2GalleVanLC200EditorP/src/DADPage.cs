/*
 * Device page for one data acquisition channel. It lets the user switch the channel on, choose a
 * data collection rate from a fixed set of frequencies, enter acquisition on/off times, and edit a
 * timed signal program built from the Wavelength, RefWavelength, Bandwidth and TriggerAZ
 * properties that are present. The constructor fills the rate table, and Initialize must run
 * afterwards to bind the combo box, text boxes and grid to the page's component symbol. The
 * channel check box controls the visibility of everything else. When the device view session is
 * left with the channel inactive, this component's symbol steps are removed from all stages.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;

using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using System.Linq;
using System.Globalization;
using Mivotor.DDK.V2.GalleVan.LC200.EditorPlugIn.Properties;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;

namespace Mivotor.DDK.V2.GalleVan.LC200.EditorPlugIn
{
    public class DADPage : UserControl, IInitPage
    {
        #region Member Variables
        IEditMethod m_EditorMethod;
        IPage m_Page;
        IChannelDescription m_chlDescr;
        CustomFilterStepController m_dcrCtrl;

        /// <summary>
        /// Allowed rates: 999 entries of 100/i for i = 1..999, rounded to five decimals and stored
        /// in descending order from 100 down to 0.1001. The drop-down list and the input filter
        /// both read this table, so they accept the same values.
        /// </summary>
        double[] m_validDCR;
        DataAcquisitionComponent m_DacComp;
        #endregion

        #region Constructor
        public DADPage()
        {
            InitializeComponent();
            // Index i-1 holds the rate for divisor i.
            m_validDCR = new double[1000-1];

            for (int i = 1; i < 1000; ++i)
            {
                // Example: i = 3 gives 33.333333..., stored as 33.33333, and i = 8 gives exactly
                // 12.5. Rounding with the same digits and mode as ValidateDcrInput is what lets a
                // typed value match an entry by exact equality.
                m_validDCR[i-1] = Math.Round(100 / ((double)i), 5, MidpointRounding.AwayFromZero);
            }
        }
        #endregion

        #region IInitPage Implementation
        /// <summary>
        /// Stores the page and method, which the handlers and InitializeSelectState read later. It
        /// expects the page to implement IPageHelpSupport and the symbol to have a numeric
        /// Data_Collection_Rate child, because both are used without checks.
        /// </summary>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            ((IPageHelpSupport)page).TopicId =
                Mivotor.Torrerix.Help.HelpTopicId.Pe_Lc200_Editor_Device;

            m_Page = page;

            m_EditorMethod = editMethod;
            page.Component.PageEnterEvent += Component_PageEnterEvent;
            page.Component.DeviceViewSessionLeaveEvent += Component_DeviceViewSessionLeaveEvent;

            //data collection rate
            INumericProperty dcrprop = m_Page.Component.Symbol.Child("Data_Collection_Rate") as INumericProperty;
            IValueType dcrType = dcrprop.ValueType; // this is double => numeric

            // The controller binds comboBoxDCR to the rate property. Typed text passes through
            // ValidateDcrInput and is rejected with the UnsupportedValue message, while the
            // drop-down offers the formatted rate table.
            m_dcrCtrl = new CustomFilterStepController(m_Page.Component, comboBoxDCR, dcrprop);
            // set supported frequencies as dropdown values
            // all others are not supported
            m_dcrCtrl.SetCustomFilter(ValidateDcrInput,
                Mivotor.DDK.V2.GalleVan.LC200.EditorPlugIn.Properties.Resources.UnsupportedValue);
            m_dcrCtrl.SetCustomDropDownContent(GetValidDcrList());

            // The session-leave handler uses this description to ask whether the channel is
            // activated.
            m_chlDescr = m_Page.Component.SystemComponent.DataAcquisition.CreateChannelDescription(page.Component.Symbol);
            
            labelRangeAcqOn.Text = String.Format(CultureInfo.CurrentCulture,Resources.LabelMinutesRange, 0.0, 999.9, Resources.UnitMinutes);
            labelRangeAcqOff.Text = labelRangeAcqOn.Text;
		
            // The null check stops a repeated Initialize from creating a second acquisition
            // component for the same text boxes and check box.
            if(m_DacComp == null)
            {
                MethodTimeRange range = new MethodTimeRange(MethodTime.FromMinutes(0.0),MethodTime.FromMinutes(999.9));
                m_DacComp = new DataAcquisitionComponent(m_Page.Component, m_chlDescr, teboAcqOn, teboAcqOff,checkBoChannelActive);
            }
            
            labelDCRUnit.Text = Resources.UnitHertz;

            #region SignalProgram
            List<IChannelDescription> lChlDesc = new List<IChannelDescription>();
            lChlDesc.Add(m_chlDescr);

            List<IProperty> props = new List<IProperty>();

            // A property is added only if the symbol has a child of that name that is an
            // IProperty, so the grid receives between zero and four properties, in this order.
            IProperty prop = m_Page.Component.Symbol.Child("Wavelength") as IProperty;
            if (prop != null)
                props.Add(prop);

            IProperty purp1 = m_Page.Component.Symbol.Child("RefWavelength") as IProperty;
            if (purp1 != null)
                props.Add(purp1);

            IProperty purp2 = m_Page.Component.Symbol.Child("Bandwidth") as IProperty;
            if (purp2 != null)
                props.Add(purp2);

            IProperty purp3 = m_Page.Component.Symbol.Child("TriggerAZ") as IProperty;
            if (purp3 != null)
                props.Add(purp3);
            
            m_signalProgramGrid.Init(
                m_Page.Component,
                props);

            m_signalProgramGrid.SelectionChanged += m_signalProgramGrid_SelectionChanged;
            m_signalProgramGrid.HasErrorChanged += m_signalProgramGrid_HasErrorChanged;
            #endregion

            // setting the check state calls the corresponding event handler
            InitializeSelectState();
        }
        #endregion

        #region Event Handling
        /// <summary>
        /// Only Checked counts as active; Unchecked and Indeterminate hide the rate controls, the
        /// grid and its buttons. The acquisition panel also requires EditMode.Components, so in any
        /// other mode it stays hidden even when the channel is active.
        /// </summary>
        private void checkBoChannelActive_CheckStateChanged(object sender, EventArgs e)
        {
            CheckBox box = sender as CheckBox;
            if (box != null)
            {
                bool active = box.CheckState == CheckState.Checked ? true : false;

                labelDCR.Visible = active;
                labelDCRUnit.Visible = active;
                
                m_dcrCtrl.Control.Enabled = active;
                comboBoxDCR.Visible = active;
                
                m_AcqControlPanel.Enabled = active && m_EditorMethod.Mode == EditMode.Components;
                m_AcqControlPanel.Visible = active && m_EditorMethod.Mode == EditMode.Components;
                
                m_signalProgramGrid.Enabled = active;
                m_signalProgramGrid.Visible = active;
                m_ButtonAdd.Visible = active;
                m_ButtonInsert.Visible = active;
                m_ButtonRemove.Visible = active;
                m_ButtonSort.Visible = active;
            }
        }

        private void Component_PageEnterEvent(object sender, PageEnterArgs e)
        {
        }

        /// <summary>
        /// Acts only while the session is reported open and the channel is not activated. It then
        /// collects every symbol step that is not already removed and whose symbol's parent is this
        /// component's symbol, scanning every time step of every stage.
        /// </summary>
        private void Component_DeviceViewSessionLeaveEvent(object sender, SessionEventArgs e)
        {
            if (!m_EditorMethod.IsDeviceViewSessionOpen)
            {
                return;
            }

            // remove all symbol steps of the lc200
            List<ISymbolStep> symbolsteps = new List<ISymbolStep>();
            if (!m_EditorMethod.Queries.IsChannelActivated(m_chlDescr))
            {
                foreach (IStage stage in m_EditorMethod.Stages)
                {
                    foreach (ITimeStep timestep in stage.TimeSteps)
                    {
                            // Where is lazy; AddRange evaluates the matches here, before any step
                            // is removed.
                            var varstep = timestep.SymbolSteps.Where(
                                (ISymbolStep elem) =>
                            { return elem.Symbol.Parent.Equals(m_Page.Component.Symbol) && !elem.Removed; });

                            if (varstep != null)
                            {
                                symbolsteps.AddRange(varstep);
                            }
                    }//foreach
                }//foreach
            }

            // Removal runs as a separate pass, after all scanning is finished, so no step
            // collection changes while it is being enumerated.
            foreach (ISymbolStep symbolstep in symbolsteps)
            {
                symbolstep.Remove();
            }
        }

        private void m_ButtonAdd_Click(object sender, EventArgs e)
        {
            m_signalProgramGrid.AddRow();
        }

        private void m_ButtonInsert_Click(object sender, EventArgs e)
        {
            m_signalProgramGrid.InsertRowAtSelection();
        }

        private void m_ButtonRemove_Click(object sender, EventArgs e)
        {
            m_signalProgramGrid.RemoveSelectedRows();
            UpdateButtons();
        }

        private void m_ButtonSort_Click(object sender, EventArgs e)
        {
            m_signalProgramGrid.Sort();
        }

        private void m_signalProgramGrid_SelectionChanged(object where, EventArgs e)
        {
            UpdateButtons();
        }

        private void m_signalProgramGrid_HasErrorChanged(object where, EventArgs e)
        {
            UpdateButtons();
        }
        #endregion

        #region Helper
        /// <summary>
        /// Yields the table in stored order, formatted as F5 in the current culture. For example,
        /// 12.5 becomes "12.50000" or "12,50000" depending on the decimal separator.
        /// </summary>
        private IEnumerable<String> GetValidDcrList()
        {
              foreach (double dcr in m_validDCR)
              {
                  yield return dcr.ToString("F5", CultureInfo.CurrentCulture);
              }
        }

        /// <summary>
        /// Parses in the current culture, rounds like the table and accepts only an exact table
        /// entry. Example: "33.333333" becomes 33.33333 and matches divisor 3, while "40" is
        /// 100/2.5 and is rejected. Text that is not a number makes double.Parse throw a
        /// FormatException.
        /// </summary>
        private bool ValidateDcrInput(String input)
        {
            var value = double.Parse(input, CultureInfo.CurrentCulture);
            var rounded = Math.Round(value, 5, MidpointRounding.AwayFromZero);
            
            if(m_validDCR.Contains(rounded))
            {
               return true;
            }

            return false;
        }

        /// <summary>
        /// Outside Components mode the channel is always shown as active. Moving CheckState from
        /// its default Unchecked to Checked fires checkBoChannelActive_CheckStateChanged, which
        /// sets visibility. In Components mode, or with no method, the check box is left as it is.
        /// </summary>
        private void InitializeSelectState()
        {
            if ((m_EditorMethod != null) && (m_EditorMethod.Mode != EditMode.Components))
            {
                checkBoChannelActive.CheckState = CheckState.Checked;
            }
        }

        /// <summary>
        /// Remove and Insert follow what the grid allows for the current selection. Add and Sort
        /// are enabled only while the grid data is valid.
        /// </summary>
        private void UpdateButtons()
        {
            m_ButtonRemove.Enabled = m_signalProgramGrid.CanRemoveSelectedRows;
            m_ButtonInsert.Enabled = m_signalProgramGrid.CanInsertRowAtSelection;
            m_ButtonAdd.Enabled = m_signalProgramGrid.DataValid;
            m_ButtonSort.Enabled = m_signalProgramGrid.DataValid;
        }
        #endregion

        #region Implementation of disposable
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code
        private System.Windows.Forms.Panel m_AcqControlPanel;
        private System.Windows.Forms.TextBox teboAcqOff;
        private System.Windows.Forms.Label labelRangeAcqOff;
        private System.Windows.Forms.TextBox teboAcqOn;
        private System.Windows.Forms.Label laAcqOff;
        private System.Windows.Forms.Label labelRangeAcqOn;
        private System.Windows.Forms.Label laAcqOn;
        private System.Windows.Forms.CheckBox checkBoChannelActive;

        private System.Windows.Forms.Label labelDCR;
        private System.Windows.Forms.Label labelDCRUnit;

        private Panel panelSignalSettings;
        private TimeGridControl m_signalProgramGrid;
        private System.Windows.Forms.Button m_ButtonSort;
        private System.Windows.Forms.Button m_ButtonInsert;
        private System.Windows.Forms.Button m_ButtonRemove;
        private System.Windows.Forms.Button m_ButtonAdd;
        private ComboBox comboBoxDCR;
        private IContainer components;

        
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DADPage));
            this.m_AcqControlPanel = new System.Windows.Forms.Panel();
            this.teboAcqOff = new System.Windows.Forms.TextBox();
            this.labelRangeAcqOff = new System.Windows.Forms.Label();
            this.teboAcqOn = new System.Windows.Forms.TextBox();
            this.laAcqOff = new System.Windows.Forms.Label();
            this.labelRangeAcqOn = new System.Windows.Forms.Label();
            this.laAcqOn = new System.Windows.Forms.Label();
            this.labelDCRUnit = new System.Windows.Forms.Label();
            this.labelDCR = new System.Windows.Forms.Label();
            this.checkBoChannelActive = new System.Windows.Forms.CheckBox();
            this.panelSignalSettings = new System.Windows.Forms.Panel();
            this.m_ButtonSort = new System.Windows.Forms.Button();
            this.m_ButtonInsert = new System.Windows.Forms.Button();
            this.m_ButtonRemove = new System.Windows.Forms.Button();
            this.m_ButtonAdd = new System.Windows.Forms.Button();
            this.m_signalProgramGrid = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.TimeGridControl();
            this.comboBoxDCR = new System.Windows.Forms.ComboBox();
            this.m_AcqControlPanel.SuspendLayout();
            this.panelSignalSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_AcqControlPanel
            // 
            resources.ApplyResources(this.m_AcqControlPanel, "m_AcqControlPanel");
            this.m_AcqControlPanel.Controls.Add(this.teboAcqOff);
            this.m_AcqControlPanel.Controls.Add(this.labelRangeAcqOff);
            this.m_AcqControlPanel.Controls.Add(this.teboAcqOn);
            this.m_AcqControlPanel.Controls.Add(this.laAcqOff);
            this.m_AcqControlPanel.Controls.Add(this.labelRangeAcqOn);
            this.m_AcqControlPanel.Controls.Add(this.laAcqOn);
            this.m_AcqControlPanel.Name = "m_AcqControlPanel";
            // 
            // teboAcqOff
            // 
            resources.ApplyResources(this.teboAcqOff, "teboAcqOff");
            this.teboAcqOff.Name = "teboAcqOff";
            // 
            // labelRangeAcqOff
            // 
            resources.ApplyResources(this.labelRangeAcqOff, "labelRangeAcqOff");
            this.labelRangeAcqOff.Name = "labelRangeAcqOff";
            // 
            // teboAcqOn
            // 
            resources.ApplyResources(this.teboAcqOn, "teboAcqOn");
            this.teboAcqOn.Name = "teboAcqOn";
            // 
            // laAcqOff
            // 
            resources.ApplyResources(this.laAcqOff, "laAcqOff");
            this.laAcqOff.Name = "laAcqOff";
            // 
            // labelRangeAcqOn
            // 
            resources.ApplyResources(this.labelRangeAcqOn, "labelRangeAcqOn");
            this.labelRangeAcqOn.Name = "labelRangeAcqOn";
            // 
            // laAcqOn
            // 
            resources.ApplyResources(this.laAcqOn, "laAcqOn");
            this.laAcqOn.Name = "laAcqOn";
            // 
            // labelDCRUnit
            // 
            resources.ApplyResources(this.labelDCRUnit, "labelDCRUnit");
            this.labelDCRUnit.Name = "labelDCRUnit";
            // 
            // labelDCR
            // 
            resources.ApplyResources(this.labelDCR, "labelDCR");
            this.labelDCR.Name = "labelDCR";
            // 
            // checkBoChannelActive
            // 
            resources.ApplyResources(this.checkBoChannelActive, "checkBoChannelActive");
            this.checkBoChannelActive.Name = "checkBoChannelActive";
            this.checkBoChannelActive.UseVisualStyleBackColor = true;
            this.checkBoChannelActive.CheckStateChanged += new System.EventHandler(this.checkBoChannelActive_CheckStateChanged);
            // 
            // panelSignalSettings
            // 
            this.panelSignalSettings.Controls.Add(this.m_ButtonSort);
            this.panelSignalSettings.Controls.Add(this.m_ButtonInsert);
            this.panelSignalSettings.Controls.Add(this.m_ButtonRemove);
            this.panelSignalSettings.Controls.Add(this.m_ButtonAdd);
            this.panelSignalSettings.Controls.Add(this.m_signalProgramGrid);
            resources.ApplyResources(this.panelSignalSettings, "panelSignalSettings");
            this.panelSignalSettings.MaximumSize = new System.Drawing.Size(568, 280);
            this.panelSignalSettings.Name = "panelSignalSettings";
            // 
            // m_ButtonSort
            // 
            resources.ApplyResources(this.m_ButtonSort, "m_ButtonSort");
            this.m_ButtonSort.Name = "m_ButtonSort";
            this.m_ButtonSort.UseVisualStyleBackColor = true;
            this.m_ButtonSort.Click += new System.EventHandler(this.m_ButtonSort_Click);
            // 
            // m_ButtonInsert
            // 
            resources.ApplyResources(this.m_ButtonInsert, "m_ButtonInsert");
            this.m_ButtonInsert.Name = "m_ButtonInsert";
            this.m_ButtonInsert.UseVisualStyleBackColor = true;
            this.m_ButtonInsert.Click += new System.EventHandler(this.m_ButtonInsert_Click);
            // 
            // m_ButtonRemove
            // 
            resources.ApplyResources(this.m_ButtonRemove, "m_ButtonRemove");
            this.m_ButtonRemove.Name = "m_ButtonRemove";
            this.m_ButtonRemove.UseVisualStyleBackColor = true;
            this.m_ButtonRemove.Click += new System.EventHandler(this.m_ButtonRemove_Click);
            // 
            // m_ButtonAdd
            // 
            resources.ApplyResources(this.m_ButtonAdd, "m_ButtonAdd");
            this.m_ButtonAdd.Name = "m_ButtonAdd";
            this.m_ButtonAdd.UseVisualStyleBackColor = true;
            this.m_ButtonAdd.Click += new System.EventHandler(this.m_ButtonAdd_Click);
            // 
            // m_signalProgramGrid
            // 
            resources.ApplyResources(this.m_signalProgramGrid, "m_signalProgramGrid");
            this.m_signalProgramGrid.Cursor = System.Windows.Forms.Cursors.Default;
            this.m_signalProgramGrid.Name = "m_signalProgramGrid";
            // 
            // comboBoxDCR
            // 
            this.comboBoxDCR.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxDCR, "comboBoxDCR");
            this.comboBoxDCR.Items.AddRange(new object[] {
            resources.GetString("comboBoxDCR.Items"),
            resources.GetString("comboBoxDCR.Items1"),
            resources.GetString("comboBoxDCR.Items2"),
            resources.GetString("comboBoxDCR.Items3"),
            resources.GetString("comboBoxDCR.Items4"),
            resources.GetString("comboBoxDCR.Items5"),
            resources.GetString("comboBoxDCR.Items6")});
            this.comboBoxDCR.Name = "comboBoxDCR";
            // 
            // DADPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.comboBoxDCR);
            this.Controls.Add(this.panelSignalSettings);
            this.Controls.Add(this.labelDCRUnit);
            this.Controls.Add(this.checkBoChannelActive);
            this.Controls.Add(this.m_AcqControlPanel);
            this.Controls.Add(this.labelDCR);
            this.Name = "DADPage";
            this.m_AcqControlPanel.ResumeLayout(false);
            this.m_AcqControlPanel.PerformLayout();
            this.panelSignalSettings.ResumeLayout(false);
            this.panelSignalSettings.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
