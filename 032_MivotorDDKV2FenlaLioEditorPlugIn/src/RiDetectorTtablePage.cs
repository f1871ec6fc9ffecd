/*
 * A user control page that edits a time table of detector properties in a TimeGridControl, with
 * buttons to append, insert, delete and sort rows. The constructor stores the detector and the
 * property list. Initialize must follow: it sets the help topic, ties page visibility and
 * enablement to the detector's Selected flag, hooks page entry and binds the grid to the
 * properties. Page entry, row deletion and the grid's selection and error events all refresh the
 * buttons through UpdateButtons. DoGridChecks has an empty body here.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Mivotor.Torrerix.Help;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.FenlaLio.EditorPlugIn
{
    internal partial class RiDetectorTtablePage : UserControl, IInitPage
    {
        /// <summary>
        /// Stores the detector and the properties to show; the grid is bound to them only in
        /// Initialize.
        /// </summary>
        public RiDetectorTtablePage(IDetector detector, IList<IProperty> propertiesToEdit)
        {
            m_Detector = detector;
            m_PropertiesToEdit = propertiesToEdit;

            InitializeComponent();
        }

        public void Initialize(IPage page, IEditMethod editMethod)
        {
            m_Page = page;
            m_EditMethod = editMethod;

            ((IPageHelpSupport)page).TopicId = HelpTopicId.edm4152;

            m_Detector.SelectedChanged += detector_SelectedChanged;
            m_Page.Visible = m_Detector.Selected;
            m_Page.Component.Enabled = m_Detector.Selected;

            m_Page.Component.PageEnterEvent += Component_PageEnterEvent;

            m_TimeTableGrid.Init(m_Page.Component, m_PropertiesToEdit);
        }

        #region Event handlers of detector and channel page

        private void detector_SelectedChanged(object sender, EventArgs e)
        {
            m_Page.Visible = m_Detector.Selected;
            m_Page.Component.Enabled = m_Detector.Selected;
        }

        /// <summary>
        /// There is no activated-channel test here: entering the page only refreshes the buttons
        /// from the grid state.
        /// </summary>
        private void Component_PageEnterEvent(object sender, PageEnterArgs e)
        {
            UpdateButtons();
        }

        #endregion Event handlers of detector and channel page

        #region Event handlers of buttons

        private void buAppendLine_Click(object sender, EventArgs e)
        {
            m_TimeTableGrid.AddRow();
        }

        private void buInsertLine_Click(object sender, EventArgs e)
        {
            m_TimeTableGrid.InsertRowAtSelection();
        }

        /// <summary>
        /// After removal the selection and error state may have changed, so the buttons are
        /// refreshed at once.
        /// </summary>
        private void buDeleteLines_Click(object sender, EventArgs e)
        {
            m_TimeTableGrid.RemoveSelectedRows();
            UpdateButtons();
        }

        private void buSort_Click(object sender, EventArgs e)
        {
            m_TimeTableGrid.Sort();
        }

        #endregion Event handlers of buttons

        #region Event handlers of channelTimeGrid

        private void channelTimeGrid_SelectionChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        private void channelTimeGrid_ValidationErrorChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        #endregion Event handlers of channelTimeGrid

        #region Private helper methods

        /// <summary>
        /// Append and Sort are disabled while the grid reports an error; Insert and Delete follow
        /// what the grid allows for the current selection.
        /// </summary>
        private void UpdateButtons()
        {
            buttonAppendLine.Enabled = !m_TimeTableGrid.HasError;
            buttonInsertLine.Enabled = m_TimeTableGrid.CanInsertRowAtSelection;
            buttonDeleteLines.Enabled = m_TimeTableGrid.CanRemoveSelectedRows;
            buttonSort.Enabled = !m_TimeTableGrid.HasError;
        }

        private void DoGridChecks()
        {
        }

        /// <summary>
        /// Returns the first non-null value in the row whose symbol has exactly the given name, or
        /// null.
        /// </summary>
        private static ISymbolValue FindSymbolValue(ChannelTimeGridRowValues rowValues, string symbolName)
        {
            foreach (ISymbolValue symbolValue in rowValues.Values)
            {
                if (symbolValue != null)
                {
                    if (symbolValue.Symbol.Name == symbolName)
                    {
                        return symbolValue;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Among the rows of the given channel timed from 0 to timeStep inclusive that carry the
        /// symbol, keeps the latest, and on a tie the later row in the list wins. Example: rows at
        /// 1 and 4 minutes with timeStep 4 return the 4-minute value. When no row qualifies, the
        /// instrument setup value is used.
        /// </summary>
        private ISymbolValue FindSymbolValueAtTime(IList<ChannelTimeGridRowValues> rowValueList, IChannelDescription channel, string symbolName, double timeStep)
        {
            ISymbolValue result = null;
            double maxTime = 0;

            foreach (ChannelTimeGridRowValues rowValue in rowValueList)
            {
                if (rowValue.Channel == channel)
                {
                    if (rowValue.Time.Minutes >= maxTime)
                    {
                        if (rowValue.Time.Minutes <= timeStep)
                        {
                            ISymbolValue symbolValue = FindSymbolValue(rowValue, symbolName);
                            if (symbolValue != null)
                            {
                                result = symbolValue;
                                maxTime = rowValue.Time.Minutes;
                            }
                        }
                    }
                }
            }

            if (result == null)
            {
                result = GetInitialSymbolValue(channel, symbolName);
            }
            return result;
        }

        /// <summary>
        /// Builds the child symbol name from the channel name, a dot and the symbol name. It
        /// returns the value of the last matching property step across all time steps of the
        /// instrument setup stage, or null.
        /// </summary>
        private ISymbolValue GetInitialSymbolValue(IChannelDescription channel, string symbolName)
        {
            string propertyName = channel.Name + "." + symbolName;

            ISymbol propertySymbol = m_Detector.Symbol.Child(propertyName);
            ISymbolValue symbolValue = null;
            ISeparationMethodStage stage = m_EditMethod.Stages.GetStage(SeparationMethodStage.InstrumentSetupMethod);
            foreach (ITimeStep it in stage.TimeSteps)
            {
                foreach (ISymbolStep symbolStep in it.SymbolSteps)
                {
                    IPropertyStep propertyStep = symbolStep as IPropertyStep;
                    if (propertyStep != null)
                    {
                        if (propertySymbol == symbolStep.Symbol)
                        {
                            symbolValue = propertyStep.SymbolValue;
                        }
                    }
                }
            }

            return symbolValue;
        }

        #endregion Private helper methods

        // ------------------ private fields ------------------------

        private readonly IDetector m_Detector;
        /// <summary>
        /// Column source for the grid, passed to it in Initialize.
        /// </summary>
        private readonly IList<IProperty> m_PropertiesToEdit;
        /// <summary>
        /// Set in Initialize; the detector and page-entry handlers rely on it.
        /// </summary>
        private IPage m_Page;
        private IEditMethod m_EditMethod;
    }
}
