/*
 * A user control that lets the user pick one of three display modes (Easy, Advanced2D, Advanced3D)
 * with radio buttons and shows the matching sub-page: the channel grid for Easy and Advanced2D,
 * the FL field page for Advanced3D, plus the flow cell temperature panel in the advanced modes.
 * The constructor prepares both sub-pages and binds the temperature controls to flow cell symbol
 * paths, and Initialize must run afterwards to hook page and detector events. Each mode change
 * goes through m_rabu_CheckedChanged, which may ask the user before discarding data and also
 * activates or deactivates the timetable page. On page entry the radio button matching the stored
 * or detected mode is re-checked so that the handler applies it again.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.Driver;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.VFLD.EditorPlugIn.Properties;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;

namespace Mivotor.DDK.V2.VFLD.EditorPlugIn
{
    public partial class GeneralPage : UserControl, IInitPage
    {
        #region Fields

        private IPage m_Page;
        private IEditMethod m_EditMethod;
        private IDetector m_Detector;
        /// <summary>
        /// Parent symbol of the flow cell; the two constants below name its children for the
        /// nominal temperature and the temperature control switch.
        /// </summary>
        private readonly ISymbol m_FlowCellSymbol;
        private const string FlowCellTemperature = "Temperature.Nominal";
        private const string FlowCellTempCtrl = "TempCtrl";

        private TimetablePage m_TimeTable;
        private readonly PlugIn m_PlugIn;

        /// <summary>
        /// Mode applied last; decides which switches prompt the user and which radio button is
        /// restored on page entry. It holds the enum's zero default until a mode is first applied.
        /// </summary>
        private DisplayMode m_PreviousDisplayMode;
        /// <summary>
        /// When true, the radio handler ignores events, so that a declined mode switch can re-check
        /// the previous button without running the switch logic again.
        /// </summary>
        private bool m_SuspendApplyCheckedChanged;
        #endregion

        public GeneralPage(IDetector detector, IList<ChannelGridColumnInfo> propertiesToEdit, bool filterWheelAvailable, bool isPmt, IDevice flField, ISymbol flowCellSymbol, PlugIn plugIn)
        {
            m_Detector = detector;
            m_FlowCellSymbol = flowCellSymbol;
            m_PlugIn = plugIn;

            InitializeComponent();
            InitFlowCellControls();

            FlFieldPage.Prepare(flField, plugIn);
            ChannelPage.Prepare(detector, propertiesToEdit, filterWheelAvailable, isPmt, plugIn, this);

            panelTemperature.Visible = false;
            FlFieldPage.Visible = false;
            ChannelPage.Visible = false;

            // Advanced3D needs the FL field device, so it stays disabled when none is given. The
            // sub-pages stay hidden until Initialize runs.
            m_rabuAdvanced3D.Enabled = flField != null;
        }

        #region Page Events

        public void Initialize(IPage page, IEditMethod editMethod)
        {
            m_Page = page;
            (page as IPageHelpSupport).TopicId = Mivotor.Torrerix.Help.HelpTopicId.VFLDWindowsDetectorChannelGeneral;
            m_EditMethod = editMethod;
            // The detector selection event is only subscribed in Instrument mode, so in other
            // modes the page visibility is set once below and not updated later.
            if (editMethod.Mode == EditMode.Instrument)
            {
                m_Detector.SelectedChanged += DetectorSelectedChanged;
                m_Page.Enabled = true;
            }
            UpdatePageVisible();
            m_Page.Component.PageEnterEvent += new EventHandler<PageEnterArgs>(PageEnterEvent);

            INumericProperty propTemperature = null;
            propTemperature = m_FlowCellSymbol.Child(FlowCellTemperature) as INumericProperty;
            if (propTemperature != null)
            {
                // The controller object is not stored; the call is made for its effect on the
                // label and the page component.
                new PropertyRangeTextController(m_Page.Component, m_laFlowCellTemperature, propTemperature);
            }

            propTemperature = m_FlowCellSymbol.Child(FlowCellTempCtrl) as INumericProperty;
            if (propTemperature != null)
            {
                // Adds the temperature text box to the controls whose enabled state follows the
                // temperature control check box.
                new EnableController(m_Page.Component, m_CheckBoxTempCtrl.Controller).ControlledItems.AddRange(new Control[] { m_teboFlowCellTemp });
            }
            else
            {
                // Without a TempCtrl child there is nothing to bind, so the check box is hidden,
                // matching InitFlowCellControls.
                m_CheckBoxTempCtrl.Visible = false;
            }
            ChannelPage.Visible = true;
            panelTemperature.Visible = true;
        }

        internal void SetTimetablePage(TimetablePage page)
        {
            m_TimeTable = page;
            ChannelPage.SetTimetablePage(page);
        }

        internal ChannelPage GetChannelPage()
        {
            return ChannelPage;
        }

        private void PageEnterEvent(object sender, PageEnterArgs e)
        {
            if (m_EditMethod.Mode == EditMode.Component)
            {
                // In Component mode the mode is inferred from content: an active FL field page
                // means Advanced3D, channel fields set in the single-mode pattern mean Advanced2D,
                // otherwise Easy.
                if (FlFieldPage.IsActive)
                {
                    // ensure radio button correctly displayed
                    m_rabuAdvanced3D.Checked = false;
                    // Unchecking first is needed because setting Checked to true on a button that
                    // is already checked raises no event; the handler ignores the uncheck event.
                    // The flag is cleared so the following check is applied.
                    m_SuspendApplyCheckedChanged = false;
                    m_rabuAdvanced3D.Checked = true;
                    return;
                }
                if ((ChannelPage.CheckNonDefaultReason() & ChannelPage.SelectSingleModePattern) != 0)
                {
                    // ensure radio button correctly displayed
                    m_rabuAdvanced2D.Checked = false;
                    m_SuspendApplyCheckedChanged = false;
                    m_rabuAdvanced2D.Checked = true;                 
                    return;
                }
                // ensure radio button correctly displayed
                m_rabuEasy.Checked = false;
                m_SuspendApplyCheckedChanged = false;
                m_rabuEasy.Checked = true;
            }
            else if (m_EditMethod.Mode == EditMode.Instrument)
            {
                // In Instrument mode the last applied mode is restored; the zero default and Easy
                // both map to Easy, Advanced2D to Advanced2D, and any other value to Advanced3D.
                if ((m_PreviousDisplayMode == 0) || (m_PreviousDisplayMode == DisplayMode.Easy))
                {
                    // ensure radio button correctly displayed
                    m_rabuEasy.Checked = false;
                    m_SuspendApplyCheckedChanged = false;
                    m_rabuEasy.Checked = true;
                    return;
                }
                if (m_PreviousDisplayMode == DisplayMode.Advanced2D)
                {
                    // ensure radio button correctly displayed
                    m_rabuAdvanced2D.Checked = false;
                    m_SuspendApplyCheckedChanged = false;
                    m_rabuAdvanced2D.Checked = true;
                    return;
                }
                // ensure radio button correctly displayed
                m_rabuAdvanced3D.Checked = false;
                m_SuspendApplyCheckedChanged = false;
                m_rabuAdvanced3D.Checked = true;
            }
        }

        private void DetectorSelectedChanged(object sender, EventArgs e)
        {
            UpdatePageVisible();
        }
        #endregion


        #region CheckedChangedEvent for Radiobuttons

        private void m_rabu_CheckedChanged(object sender, EventArgs e)
        {
            var rabu = sender as RadioButton;
            // Checking one radio button unchecks its siblings, which raises events with Checked
            // false; only the newly checked button is handled here.
            if (m_SuspendApplyCheckedChanged || rabu == null || (rabu.Checked == false)) return;

            SuspendLayout();
            if (m_rabuEasy.Checked)
            {
                switch (m_PreviousDisplayMode)
                {
                    // Leaving Advanced2D asks only if the channel page reports non-default fields
                    // in the single-mode pattern, while leaving Advanced3D always asks, because
                    // the FL field data is discarded.
                    case DisplayMode.Advanced2D:
                        {
                            var reasons = ChannelPage.CheckNonDefaultReason();
                            if ((reasons & ChannelPage.SelectSingleModePattern) != 0)
                            {
                                var result = MessageBox.Show(ChannelPage.GetUserMessageNonDefaultFields(reasons, ChannelPage.SelectSingleModePattern), Properties.Resources.ModeSwitchTitle, MessageBoxButtons.YesNo);
                                if (result == DialogResult.No)
                                {
                                    // Re-checking the previous button with events suppressed
                                    // undoes the user's click, and ResumeLayout is called before
                                    // returning to balance the SuspendLayout above.
                                    m_SuspendApplyCheckedChanged = true;
                                    m_rabuAdvanced2D.Checked = true;
                                    m_SuspendApplyCheckedChanged = false;
                                    ResumeLayout();
                                    return;
                                }
                            }
                            break;
                        }
                    case DisplayMode.Advanced3D:
                        {
                            var result = MessageBox.Show(Properties.Resources.ModeSwitchLoseData, Properties.Resources.ModeSwitchTitle, MessageBoxButtons.YesNo);
                            if (result == DialogResult.No)
                            {
                                m_SuspendApplyCheckedChanged = true;
                                m_rabuAdvanced3D.Checked = true;
                                m_SuspendApplyCheckedChanged = false;
                                ResumeLayout();
                                return;
                            }
                            FlFieldPage.DeactivatePage(true);
                            break;
                        }
                    case DisplayMode.Undefined:
                        {
                            // With no mode applied yet, Instrument mode still deactivates the FL
                            // field page so that Easy starts without it.
                            if (m_EditMethod.Mode == EditMode.Instrument) FlFieldPage.DeactivatePage(true);
                            break;
                        }
                }

                panelTemperature.Visible = false;
                FlFieldPage.Visible = false;
                ChannelPage.SetDisplayMode(DisplayMode.Easy);
                m_PreviousDisplayMode = DisplayMode.Easy;
                ChannelPage.Visible = true;

                if (m_TimeTable != null)
                {
                    // The timetable page is active only in Advanced2D; Easy and Advanced3D both
                    // deactivate it.
                    m_TimeTable.DeactivatePage();
                }
            }
            else if (m_rabuAdvanced2D.Checked)
            {
                // Advanced2D is only guarded when coming from Advanced3D; switching from Easy
                // needs no prompt.
                if (m_PreviousDisplayMode == DisplayMode.Advanced3D)
                {
                    var result = MessageBox.Show(Properties.Resources.ModeSwitchLoseData, Properties.Resources.ModeSwitchTitle, MessageBoxButtons.YesNo);
                    if (result == DialogResult.No)
                    {
                        m_SuspendApplyCheckedChanged = true;
                        m_rabuAdvanced3D.Checked = true;
                        m_SuspendApplyCheckedChanged = false;
                        ResumeLayout();
                        return;
                    }
                    FlFieldPage.DeactivatePage(true);
                }

                panelTemperature.Visible = true;
                FlFieldPage.Visible = false;
                ChannelPage.SetDisplayMode(DisplayMode.Advanced2D);
                m_PreviousDisplayMode = DisplayMode.Advanced2D;
                ChannelPage.Visible = true;
                if (m_TimeTable != null)
                {
                    m_TimeTable.ActivatePage();
                }
            }
            else // Advanced3D
            {
                // Entering Advanced3D from Easy or Advanced2D always asks, since channel settings
                // are lost; from the zero default it switches without asking.
                if (m_PreviousDisplayMode == DisplayMode.Easy)
                {
                    var result = MessageBox.Show(Properties.Resources.ModeSwitchLoseData, Properties.Resources.ModeSwitchTitle, MessageBoxButtons.YesNo);
                    if (result == DialogResult.No)
                    {
                        m_SuspendApplyCheckedChanged = true;
                        m_rabuEasy.Checked = true;
                        m_SuspendApplyCheckedChanged = false;
                        ResumeLayout();
                        return;
                    }
                }
                else if (m_PreviousDisplayMode == DisplayMode.Advanced2D)
                {
                    var result = MessageBox.Show(Properties.Resources.ModeSwitchLoseData, Properties.Resources.ModeSwitchTitle, MessageBoxButtons.YesNo);
                    if (result == DialogResult.No)
                    {
                        m_SuspendApplyCheckedChanged = true;
                        m_rabuAdvanced2D.Checked = true;
                        m_SuspendApplyCheckedChanged = false;
                        ResumeLayout();
                        return;
                    }
                }

                panelTemperature.Visible = true;
                // Advanced3D hides the channel grid and shows the FL field page in its place,
                // keeping the temperature panel.
                ChannelPage.Visible = false;
                ChannelPage.SetDisplayMode(DisplayMode.Advanced3D);
                m_PreviousDisplayMode = DisplayMode.Advanced3D;
                FlFieldPage.ActivatePage(true);
                FlFieldPage.Visible = true;

                if (m_TimeTable != null)
                {
                    m_TimeTable.DeactivatePage();
                }
            }
            ResumeLayout();
        }
        #endregion

        #region Flow Cell

        private void InitFlowCellControls()
        {
            INumericProperty propTemperature = m_FlowCellSymbol.Child(FlowCellTemperature) as INumericProperty;
            if (propTemperature != null)
            {
                // The symbol path is made relative to the main device by cutting the device name
                // plus one separator character: with a device name of length 3, Substring(4) turns
                // "Dev.X.Y" into "X.Y". This assumes the path starts with that prefix.
                m_teboFlowCellTemp.SymbolPath = propTemperature.Path.Substring(m_PlugIn.MainDeviceName.Length + 1);
            }

            propTemperature = m_FlowCellSymbol.Child(FlowCellTempCtrl) as INumericProperty;
            if (propTemperature != null)
            {
                m_CheckBoxTempCtrl.SymbolPath = propTemperature.Path.Substring(m_PlugIn.MainDeviceName.Length + 1);
            }
            else
            {
                m_CheckBoxTempCtrl.Visible = false;
            }
        }
        #endregion

        internal void ApplyDefaults()
        {
            // The default state is temperature control off; IsDefault checks this check box alone.
            m_CheckBoxTempCtrl.Checked = false;
        }

        internal bool IsDefault()
        {
            return !m_CheckBoxTempCtrl.Checked;
        }

        private void UpdatePageVisible()
        {
            // The page is shown, and its component enabled, only while the detector is selected.
            m_Page.Visible = m_Detector.Selected;
            m_Page.Component.Enabled = m_Detector.Selected;
        }

    }
}
