/*
 * Edits a per-channel timetable for a detector in a grid and checks each row's excitation,
 * emission, PMT and filter-wheel values. The constructor stores the detector, the grid columns and
 * the channel page. Initialize must run before any page event, because it builds the grid and
 * subscribes to page enter and leave. On entering an enabled page, LampMode steps move from the
 * detector symbol to the single active channel, the grid is rebuilt and the rows are validated. On
 * leaving, each channel's LampMode steps move back to the detector symbol. The four cursor fields
 * are shared by FillCursorElements and CheckGridLine and carry values from one row's check to the
 * next.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.Help;
using Mivotor.DDK.V2.VFLD.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.VFLD.EditorPlugIn
{
public class TimetablePage : System.Windows.Forms.UserControl, IInitPage
{
    private IPage m_Page;

    /// <summary>
    /// The grid columns without the LampMode column, used whenever the number of active channels is
    /// not exactly one.
    /// </summary>
    private readonly IList<ChannelGridColumnInfo> m_PropertiesToEdit;

    /// <summary>
    /// Every column passed to the constructor, LampMode included, used only when exactly one
    /// channel is active.
    /// </summary>
    private readonly IList<ChannelGridColumnInfo> m_AllPropertiesToEdit;

    private readonly ChannelPage m_ChannelPage;

    private readonly IDetector m_Detector;

    /// <summary>
    /// A snapshot of the grid rows, sorted by channel name and rebuilt by each DoGridChecks call.
    /// </summary>
    private ChannelTimeGridRowValues[] m_RowValuesList;

    /// <summary>
    /// The channel page's rows, read again on each page enter; DoGridChecks fetches them itself if
    /// this is still null.
    /// </summary>
    private IList<ChannelPage.ChannelGridLineRowValues> m_ChannelRowValues;

    private readonly bool m_FilterWheelAvailable;

    private readonly bool m_Is2ndPmtAvailable;

    /// <summary>
    /// The cursors hold the last value of their symbol seen in the channel page rows or a grid row.
    /// They are never reset between rows, so a row without one of these values is checked with the
    /// value from before.
    /// </summary>
    private INumericSymbolValue m_EmCursor;

    private INumericSymbolValue m_ExCursor;

    private INumericSymbolValue m_FilterWheelCursor;

    private INumericSymbolValue m_PmtCursor;

    private IEditMethod m_EditMethod;

    /// <summary>
    /// Null until the ChannelEditors setter runs; while null, ActiveChannelCount returns 0.
    /// </summary>
    private IList<IChannelEditor> m_ChannelEditors;

    private IContainer components;

    private System.Windows.Forms.Button buAppendLine;

    private System.Windows.Forms.Button buInsertLine;

    private System.Windows.Forms.Button buDeleteLines;

    private System.Windows.Forms.Button buSort;

    private ChannelTimeGridControl m_ChannelTimeGridControl;

    private System.Windows.Forms.ErrorProvider m_ErrorProvider;

    private System.Windows.Forms.Panel panelTimeTable;

    public TimetablePage(IDetector detector, IList<ChannelGridColumnInfo> propertiesToEdit, ChannelPage channelPage, bool filterWheelAvailable, bool isPmt)
    {
        // The LampMode column is left out of this filtered copy; m_AllPropertiesToEdit keeps it.
        m_PropertiesToEdit = new List<ChannelGridColumnInfo>();
        foreach (ChannelGridColumnInfo prop in propertiesToEdit)
        {
            if (prop.PropertyName != "LampMode")
            {
                m_PropertiesToEdit.Add(prop);
            }
        }
        m_AllPropertiesToEdit = propertiesToEdit;
        m_ChannelPage = channelPage;
        m_Detector = detector;
        // InitializeComponent creates a grid that InitChannelsGrid later replaces.
        InitializeComponent();
        m_RowValuesList = null;
        m_ChannelRowValues = null;
        m_ExCursor = null;
        m_EmCursor = null;
        m_FilterWheelCursor = null;
        m_PmtCursor = null;
        m_FilterWheelAvailable = filterWheelAvailable;
        m_Is2ndPmtAvailable = isPmt;
    }

    /// <summary>
    /// The page starts disabled, so PageEnterEvent does nothing until ActivatePage runs.
    /// </summary>
    public void Initialize(IPage page, IEditMethod editMethod)
    {
        (page as IPageHelpSupport).TopicId = HelpTopicId.VFLD3100ExpressDDKPlugin_EMGradientDlgTimetablePage;
        m_Page = page;
        m_EditMethod = editMethod;
        InitChannelsGrid();
        m_Page.Component.PageEnterEvent += PageEnterEvent;
        m_Page.Component.PageLeaveEvent += PageLeaveEvent;
        m_Page.Enabled = false;
    }

    public void CheckTableConsistency(IList<IChannelEditor> editors)
    {
        // Nothing is removed without an edit method or in IntegratedLc mode.
        if (m_EditMethod == null || m_EditMethod.Mode == EditMode.IntegratedLc)
        {
            return;
        }
        {
            foreach (IChannelEditor channel in editors)
            {
                if (!channel.Activated)
                {
                    m_ChannelTimeGridControl.RemoveScriptStepsForDeactivatedChannel(channel.Name);
                }
            }
            return;
        }
    }

    /// <summary>
    /// The LampMode mapping runs before InitChannelsGrid. Exactly one active channel is the same
    /// condition under which the grid gets the LampMode column.
    /// </summary>
    private void PageEnterEvent(object sender, PageEnterArgs e)
    {
        if (m_Page.Enabled)
        {
            if (ActiveChannelCount() == 1)
            {
                foreach (IChannelEditor channel in m_ChannelEditors)
                {
                    if (channel.Activated)
                    {
                        ISymbol sourceSymbol = m_Detector.Symbol.Child("LampMode");
                        ISymbol sinkSymbol = channel.Component.Symbol.Child("LampMode");
                        MapLampModeCommand(sourceSymbol, sinkSymbol);
                    }
                }
            }
            // The grid is rebuilt on each enter so its columns follow the current active-channel
            // count.
            InitChannelsGrid();
            m_ChannelTimeGridControl.Visible = true;
            m_ErrorProvider.Clear();
            m_ChannelRowValues = m_ChannelPage.GetChannelGridRawValues();
            // With no active channel all four buttons are disabled here; UpdateButtons may then
            // re-enable only the delete button, if rows remain.
            if (ActiveChannelCount() == 0)
            {
                buAppendLine.Enabled = false;
                buInsertLine.Enabled = false;
                buSort.Enabled = false;
                buDeleteLines.Enabled = false;
            }
            DoGridChecks();
            UpdateButtons();
        }
    }

    /// <summary>
    /// Runs whether or not the page is enabled, and covers every detector channel, not only the
    /// active ones.
    /// </summary>
    private void PageLeaveEvent(object sender, PageLeaveArgs e)
    {
        ISymbol sinkSymbol = m_Detector.Symbol.Child("LampMode");
        foreach (IChannelDescription channel in m_Detector.Channels)
        {
            ISymbol sourceSymbol = channel.Symbol.Child("LampMode");
            MapLampModeCommand(sourceSymbol, sinkSymbol);
        }
    }

    private void InitChannelsGrid()
    {
        int activeChannelCount = ActiveChannelCount();
        SuspendLayout();
        // The handlers are detached from the old grid before it is discarded, so it no longer
        // calls into this page.
        m_ChannelTimeGridControl.HasErrorChanged -= HasCellValidationErrorChanged;
        m_ChannelTimeGridControl.SelectionChanged -= SelectionChanged;
        m_ChannelTimeGridControl.CellValueChanged -= ChannelTimeGridControl_CellValueChanged;
        panelTimeTable.Controls.Remove(m_ChannelTimeGridControl);
        m_ChannelTimeGridControl = new ChannelTimeGridControl
        {
            Name = "m_ChannelTimeGridControl"
        };
        m_ChannelTimeGridControl.ShowChannelColumn = true;
        m_ChannelTimeGridControl.HasErrorChanged += HasCellValidationErrorChanged;
        m_ChannelTimeGridControl.SelectionChanged += SelectionChanged;
        panelTimeTable.Controls.Add(m_ChannelTimeGridControl);
        m_ChannelTimeGridControl.Dock = System.Windows.Forms.DockStyle.Fill;
        // The new grid stays hidden until PageEnterEvent makes it visible.
        m_ChannelTimeGridControl.Visible = false;
        List<IChannelDescription> listOfChannels = new List<IChannelDescription>((IEnumerable<IChannelDescription>)m_Detector.Channels);
        if (activeChannelCount == 1)
        {
            m_ChannelTimeGridControl.Init(m_Page.Component, listOfChannels, m_AllPropertiesToEdit);
        }
        else
        {
            m_ChannelTimeGridControl.Init(m_Page.Component, listOfChannels, m_PropertiesToEdit);
        }
        // Attached only after Init, so change events raised while Init loads values do not reach
        // DoGridChecks.
        m_ChannelTimeGridControl.CellValueChanged += ChannelTimeGridControl_CellValueChanged;
        ResumeLayout();
    }

    private void ChannelTimeGridControl_CellValueChanged(object sender, EventArgs e)
    {
        DoGridChecks();
    }

    private void buAppendLine_Click(object sender, EventArgs e)
    {
        // Appending needs at least one channel editor; otherwise only the buttons are refreshed.
        if (m_ChannelEditors != null && m_ChannelEditors.Count > 0)
        {
            m_ChannelTimeGridControl.AddRow();
        }
        UpdateButtons();
    }

    private void buInsertLine_Click(object sender, EventArgs e)
    {
        if (m_ChannelTimeGridControl.CanInsertRowAtSelection)
        {
            m_ChannelTimeGridControl.InsertRowAtSelection();
        }
        UpdateButtons();
    }

    private void buDeleteLines_Click(object sender, EventArgs e)
    {
        if (m_ChannelTimeGridControl.CanRemoveSelectedRows)
        {
            m_ChannelTimeGridControl.RemoveSelectedRows();
        }
        // The checks run again because the removed rows may have been the ones carrying errors.
        DoGridChecks();
        UpdateButtons();
    }

    private void buSort_Click(object sender, EventArgs e)
    {
        // Sorting changes no row count or selection rule, so UpdateButtons is not called.
        m_ChannelTimeGridControl.Sort();
    }

    /// <summary>
    /// Sorting by channel name keeps each channel's rows together. At the first row of each channel
    /// the cursors are loaded from the channel page if that channel has an activated editor.
    /// Otherwise the grid gets the ErrInvalidSteps error. Every row then overrides the cursors with
    /// its own values before being checked. Example: rows for channels B, A, B sort to A, B, B; A
    /// loads its cursors once, then B loads once and its two rows are checked in turn.
    /// </summary>
    private void DoGridChecks()
    {
        m_ErrorProvider.Clear();
        m_RowValuesList = (from elem in m_ChannelTimeGridControl.GetRowValues()
            orderby elem.Channel.Name
            select elem).ToArray();
        if (m_RowValuesList == null || m_RowValuesList.Length == 0)
        {
            return;
        }
        if (m_ChannelRowValues == null)
        {
            m_ChannelRowValues = m_ChannelPage.GetChannelGridRawValues();
        }
        // Starting from the empty string makes the first row with a non-empty channel name count
        // as a channel change.
        string currentChannel = string.Empty;
        for (int count = 0; count < m_RowValuesList.Length; count++)
        {
            if (m_RowValuesList[count].Channel.Name != currentChannel)
            {
                currentChannel = m_RowValuesList[count].Channel.Name;
                if (m_ChannelEditors != null && m_ChannelEditors.FirstOrDefault((IChannelEditor editor) => editor.Name.Equals(currentChannel) && editor.Activated) != null)
                {
                    FillCursorElements(m_ChannelRowValues, currentChannel);
                }
                else
                {
                    m_ErrorProvider.SetError(m_ChannelTimeGridControl, Resources.ErrInvalidSteps);
                }
            }
            CheckGridLine(m_RowValuesList[count].Values);
        }
        Refresh();
    }

    /// <summary>
    /// Each value is matched by symbol name; a value that is not numeric leaves its cursor null
    /// through the as cast.
    /// </summary>
    private void CheckGridLine(IEnumerable<ISymbolValue> elem)
    {
        foreach (ISymbolValue symbolValue in elem)
        {
            if (symbolValue != null && symbolValue.Symbol != null)
            {
                if (symbolValue.Symbol.Name == "ExWavelength")
                {
                    m_ExCursor = symbolValue as INumericSymbolValue;
                }
                if (symbolValue.Symbol.Name == "EmWavelength")
                {
                    m_EmCursor = symbolValue as INumericSymbolValue;
                }
                if (symbolValue.Symbol.Name == "PMT")
                {
                    m_PmtCursor = symbolValue as INumericSymbolValue;
                }
                if (symbolValue.Symbol.Name == "FilterWheel")
                {
                    m_FilterWheelCursor = symbolValue as INumericSymbolValue;
                }
            }
        }
        // The checks are chained with && and stop at the first that fails, as on the channel page;
        // the PMT check runs only with a second PMT, the filter-wheel check only with a filter wheel.
        if (ConditionChecker.CheckEmWavelengthMinimum(m_EmCursor, m_FilterWheelAvailable) && ConditionChecker.CheckDifferenceExEmWavelength(m_ExCursor, m_EmCursor, showErrorsForFields: true) && (!m_Is2ndPmtAvailable || ConditionChecker.CheckPmtLimitations(m_EmCursor, m_PmtCursor)) && m_FilterWheelAvailable)
        {
            ConditionChecker.CheckFilterWheelLimitations(m_FilterWheelCursor, m_EmCursor, showErrorsForFields: true);
        }
        m_ChannelTimeGridControl.Update();
    }

    /// <summary>
    /// Only the first row whose channel name matches is read. Reading stops at the first null
    /// entry, so values after it keep their earlier cursor values. Nothing changes for a null or
    /// empty collection or an empty channel name.
    /// </summary>
    private void FillCursorElements(ICollection<ChannelPage.ChannelGridLineRowValues> elem, string channelName)
    {
        if (elem == null || elem.Count == 0 || string.IsNullOrEmpty(channelName))
        {
            return;
        }
        {
            foreach (ChannelPage.ChannelGridLineRowValues row in elem)
            {
                if (!(row.ChannelName == channelName))
                {
                    continue;
                }
                {
                    foreach (INumericSymbolValue symbolValue in row.SymbolValues)
                    {
                        if (symbolValue == null)
                        {
                            break;
                        }
                        if (symbolValue.Symbol.Name == "EmWavelength")
                        {
                            m_EmCursor = symbolValue;
                        }
                        else if (symbolValue.Symbol.Name == "ExWavelength")
                        {
                            m_ExCursor = symbolValue;
                        }
                        else if (symbolValue.Symbol.Name == "PMT")
                        {
                            m_PmtCursor = symbolValue;
                        }
                        else if (symbolValue.Symbol.Name == "FilterWheel")
                        {
                            m_FilterWheelCursor = symbolValue;
                        }
                    }
                    break;
                }
            }
            return;
        }
    }

    /// <summary>
    /// Before Initialize there is no page, and both methods do nothing.
    /// </summary>
    internal void DeactivatePage()
    {
        if (m_Page != null)
        {
            m_Page.Enabled = false;
        }
    }

    internal void ActivatePage()
    {
        if (m_Page != null)
        {
            m_Page.Enabled = true;
        }
    }

    /// <summary>
    /// Depends only on the grid having rows, not on whether the page is enabled.
    /// </summary>
    internal bool IsActive => m_ChannelTimeGridControl != null && m_ChannelTimeGridControl.RowCount > 0;

    /// <summary>
    /// Write-only; it must be set before the page is entered, or the page counts no active
    /// channels.
    /// </summary>
    internal IList<IChannelEditor> ChannelEditors
    {
        set
        {
            m_ChannelEditors = value;
        }
    }

    private void HasCellValidationErrorChanged(object sender, EventArgs e)
    {
        UpdateButtons();
    }

    private void SelectionChanged(object sender, EventArgs e)
    {
        UpdateButtons();
    }

    /// <summary>
    /// Three cases. With no active channels and no rows nothing changes. With no active channels
    /// but some rows only delete is updated. Otherwise every button follows the grid. Example: one
    /// active channel, one row and no error enables append but leaves sort disabled, because
    /// sorting needs more than one row.
    /// </summary>
    private void UpdateButtons()
    {
        int activeChannels = ActiveChannelCount();
        if (activeChannels == 0 && m_ChannelTimeGridControl.RowCount == 0)
        {
            return;
        }
        if (activeChannels == 0 && m_ChannelTimeGridControl.RowCount > 0)
        {
            buDeleteLines.Enabled = m_ChannelTimeGridControl.CanRemoveSelectedRows;
            return;
        }
        buAppendLine.Enabled = m_ChannelTimeGridControl.HasError == false;
        buInsertLine.Enabled = m_ChannelTimeGridControl.CanInsertRowAtSelection;
        buDeleteLines.Enabled = m_ChannelTimeGridControl.CanRemoveSelectedRows;
        if (m_ChannelTimeGridControl.HasError)
        {
            buSort.Enabled = false;
        }
        else
        {
            buSort.Enabled = m_ChannelTimeGridControl.RowCount > 1;
        }
    }

    private int ActiveChannelCount()
    {
        if (m_ChannelEditors == null || m_ChannelEditors.Count == 0)
        {
            return 0;
        }
        return m_ChannelEditors.Count((IChannelEditor elem) => elem.Activated);
    }

    /// <summary>
    /// Steps on the source symbol are collected first and changed afterwards, so the time-step
    /// collections are not modified while being enumerated.
    /// </summary>
    private void MapLampModeCommand(ISymbol from, ISymbol to)
    {
        List<IPropertyStep> stepsToChange = new List<IPropertyStep>();
        foreach (ITimeStep timeStep in m_EditMethod.Stages.GetAllTimeSteps())
        {
            foreach (ISymbolStep sym in timeStep.SymbolSteps)
            {
                if (sym is IPropertyStep property && property.Symbol == from)
                {
                    stepsToChange.Add(property);
                }
            }
        }
        foreach (IPropertyStep step in stepsToChange)
        {
            // A new step for the target symbol is created on this page's component. The old value
            // is copied and the step inserted into the same time step only when both values are
            // numeric.
            IPropertyStep newStep = m_EditMethod.CreateStep(to, m_Page.Component) as IPropertyStep;
            INumericSymbolValue stepValue = step.SymbolValue as INumericSymbolValue;
            if (newStep != null)
            {
                INumericSymbolValue timeValue = newStep.SymbolValue as INumericSymbolValue;
                if (timeValue != null && stepValue != null)
                {
                    timeValue.Value = stepValue.Value;
                    step.TimeStep.SymbolSteps.Insert(newStep, step);
                }
            }
            // The old step is removed in every case, whether or not a replacement was inserted.
            step.Remove();
        }
    }

    protected override void Dispose(bool disposing)
    {
        // Disposes the container, which owns the error provider.
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the buttons, the panel and a first grid with layouts from the resources, and wires
    /// the button clicks; the error provider never blinks.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        System.ComponentModel.ComponentResourceManager manager = new System.ComponentModel.ComponentResourceManager(typeof(TimetablePage));
        buAppendLine = new System.Windows.Forms.Button();
        buInsertLine = new System.Windows.Forms.Button();
        buDeleteLines = new System.Windows.Forms.Button();
        buSort = new System.Windows.Forms.Button();
        m_ChannelTimeGridControl = new ChannelTimeGridControl();
        m_ErrorProvider = new System.Windows.Forms.ErrorProvider(components);
        panelTimeTable = new System.Windows.Forms.Panel();
        ((System.ComponentModel.ISupportInitialize)m_ErrorProvider).BeginInit();
        panelTimeTable.SuspendLayout();
        SuspendLayout();
        manager.ApplyResources(buAppendLine, "buAppendLine");
        buAppendLine.Name = "buAppendLine";
        buAppendLine.UseVisualStyleBackColor = true;
        buAppendLine.Click += buAppendLine_Click;
        manager.ApplyResources(buInsertLine, "buInsertLine");
        buInsertLine.Name = "buInsertLine";
        buInsertLine.UseVisualStyleBackColor = true;
        buInsertLine.Click += buInsertLine_Click;
        manager.ApplyResources(buDeleteLines, "buDeleteLines");
        buDeleteLines.Name = "buDeleteLines";
        buDeleteLines.UseVisualStyleBackColor = true;
        buDeleteLines.Click += buDeleteLines_Click;
        manager.ApplyResources(buSort, "buSort");
        buSort.Name = "buSort";
        buSort.UseVisualStyleBackColor = true;
        buSort.Click += buSort_Click;
        manager.ApplyResources(m_ChannelTimeGridControl, "m_ChannelTimeGridControl");
        m_ChannelTimeGridControl.Name = "m_ChannelTimeGridControl";
        m_ChannelTimeGridControl.ShowChannelColumn = true;
        m_ChannelTimeGridControl.HasErrorChanged += HasCellValidationErrorChanged;
        m_ChannelTimeGridControl.SelectionChanged += SelectionChanged;
        m_ErrorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
        m_ErrorProvider.ContainerControl = this;
        manager.ApplyResources(panelTimeTable, "panelTimeTable");
        panelTimeTable.Controls.Add(m_ChannelTimeGridControl);
        panelTimeTable.Name = "panelTimeTable";
        manager.ApplyResources(this, "$this");
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        Controls.Add(panelTimeTable);
        Controls.Add(buSort);
        Controls.Add(buDeleteLines);
        Controls.Add(buInsertLine);
        Controls.Add(buAppendLine);
        Name = "TimetablePage";
        ((System.ComponentModel.ISupportInitialize)m_ErrorProvider).EndInit();
        panelTimeTable.ResumeLayout(false);
        ResumeLayout(false);
    }
}
}
