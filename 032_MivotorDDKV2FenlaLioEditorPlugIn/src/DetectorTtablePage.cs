/*
 * A user control page that edits per-channel time-table values of a detector in a
 * ChannelTimeGridControl. When the detector has more than one channel, it checks that the
 * wavelengths in effect for the first two channels at each row's time lie in the same band. The
 * constructor only stores the detector, column descriptions and channels page, and Initialize must
 * run next, because every handler uses the page and edit method it sets. Page entry, cell edits
 * and row deletion call DoGridChecks, which clears old wavelength errors and marks conflicting
 * pairs. Grid selection and error events refresh the buttons through UpdateButtons.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Mivotor.Torrerix.Help;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.DDK.V2.FenlaLio.EditorPlugIn.Properties;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.FenlaLio.EditorPlugIn
{
    internal partial class DetectorTtablePage : UserControl, IInitPage
    {
        /// <summary>
        /// Only stores its arguments and builds the controls; the grid gets its channels and
        /// columns later in Initialize.
        /// </summary>
        public DetectorTtablePage(IDetector detector, IList<ChannelGridColumnInfo> propertiesToEdit, ChannelsPage channelsPage)
        {
            m_Detector = detector;
            m_PropertiesToEdit = propertiesToEdit;
            m_ChannelPage = channelsPage;

            InitializeComponent();
        }

        /// <summary>
        /// Binds the page to its host. It sets the help topic, keeps page visibility and enablement
        /// in step with the detector's Selected flag, hooks page entry, and fills the grid with a
        /// copy of the detector's channels and the columns given to the constructor.
        /// </summary>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            m_Page = page;
            m_EditMethod = editMethod;

            ((IPageHelpSupport)page).TopicId = HelpTopicId.edm4150;

            m_Detector.SelectedChanged += detector_SelectedChanged;
            m_Page.Visible = m_Detector.Selected;
            m_Page.Component.Enabled = m_Detector.Selected;

            m_Page.Component.PageEnterEvent += Component_PageEnterEvent;

            // The order of this list matters: DoGridChecks uses positions 0 and 1 to pair the
            // channels and to name them in the error text.
            m_channelDescList = new List<IChannelDescription>(m_Detector.Channels);
            m_ChannelTimeGrid.Init(m_Page.Component, m_channelDescList, m_PropertiesToEdit);
        }

        #region Event handlers of detector and channel page

        /// <summary>
        /// Hides and disables the page when the detector is deselected, and shows and enables it
        /// again when it is selected.
        /// </summary>
        private void detector_SelectedChanged(object sender, EventArgs e)
        {
            m_Page.Visible = m_Detector.Selected;
            m_Page.Component.Enabled = m_Detector.Selected;
        }

        private void Component_PageEnterEvent(object sender, PageEnterArgs e)
        {
            // With no activated channel on the channels page, all four buttons are disabled and
            // the method returns before UpdateButtons, which would otherwise enable them again
            // from the grid state.
            if (m_ChannelPage.NumberOfActivatedChannels == 0)
            {
                buttonAppendLine.Enabled = false;
                buttonInsertLine.Enabled = false;
                buttonDeleteLines.Enabled = false;
                buttonSort.Enabled = false;
                return;
            }
            else
            {
                DoGridChecks();
                DoGridChecks();
            }

            UpdateButtons();
        }

        #endregion Event handlers of detector and channel page

        #region Event handlers of buttons

        private void buAppendLine_Click(object sender, EventArgs e)
        {
            m_ChannelTimeGrid.AddRow();
        }

        private void buInsertLine_Click(object sender, EventArgs e)
        {
            m_ChannelTimeGrid.InsertRowAtSelection();
        }

        /// <summary>
        /// Removing rows can remove the value a partner row was compared against, so the buttons
        /// are refreshed for the new selection and the wavelength check runs again.
        /// </summary>
        private void buDeleteLines_Click(object sender, EventArgs e)
        {
            m_ChannelTimeGrid.RemoveSelectedRows();
            UpdateButtons();
            DoGridChecks();
        }

        private void buSort_Click(object sender, EventArgs e)
        {
            m_ChannelTimeGrid.Sort();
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

        /// <summary>
        /// Every cell edit re-runs the wavelength check over all rows, not just the edited one,
        /// because a change can create or clear a conflict in the partner channel's rows.
        /// </summary>
        private void channelTimeGrid_CellValueChanged(object sender, GridCellValueChangedEventArgs e)
        {
            DoGridChecks();
        }

        #endregion Event handlers of channelTimeGrid

        #region Private helper methods

        /// <summary>
        /// Append and Sort stay disabled while the grid reports any error; Insert and Delete follow
        /// what the grid allows for the current selection.
        /// </summary>
        private void UpdateButtons()
        {
            buttonAppendLine.Enabled = !m_ChannelTimeGrid.HasError;
            buttonInsertLine.Enabled = m_ChannelTimeGrid.CanInsertRowAtSelection;
            buttonDeleteLines.Enabled = m_ChannelTimeGrid.CanRemoveSelectedRows;
            buttonSort.Enabled = !m_ChannelTimeGrid.HasError;
        }

        /// <summary>
        /// Does nothing for a single-channel detector. Otherwise, for each row holding a
        /// wavelength, it finds the other channel's wavelength in effect at that row's time, and if
        /// the two lie in different bands it sets the same error text on both values.
        /// </summary>
        private void DoGridChecks()
        {
            if (m_channelDescList.Count > 1)
            {
                IList<ChannelTimeGridRowValues> rowValueList = m_ChannelTimeGrid.GetRowValues();

                // The old errors are cleared before any comparison so that a value moved
                // back into its partner's band loses it.
                foreach (ChannelTimeGridRowValues rowValue in rowValueList)
                {
                    INumericSymbolValue wavelength = FindSymbolValue(rowValue, "Wavelength") as INumericSymbolValue;
                    if (wavelength != null && wavelength.Value != null && wavelength.Value.HasValue)
                    {
                        ((ISupportConstraintError)wavelength).ConstraintError.ResetError();
                    }
                }
                foreach (ChannelTimeGridRowValues rowValue in rowValueList)
                {
                    INumericSymbolValue wavelength1 = FindSymbolValue(rowValue, "Wavelength") as INumericSymbolValue;
                    if (wavelength1 != null)
                    {
                        if (wavelength1.Value != null)
                        {
                            if (wavelength1.Value.HasValue)
                            {

                                // IndexOf gives the position of the row's channel in the list, and
                                // 1 - index turns 0 into 1 and 1 into 0.
                                int index = m_channelDescList.IndexOf(rowValue.Channel);    // index of referenced channel
                                index = 1 - index;                                          // index of the ohter channel

                                INumericSymbolValue wavelength2 = FindSymbolValueAtTime(rowValueList, m_channelDescList[index], "Wavelength", rowValue.Time.Minutes) as INumericSymbolValue;     // return last value at or before the row's time
                                if (wavelength2 != null)
                                {
                                    if (wavelength2.Value != null)
                                    {
                                        if (wavelength2.Value.HasValue)
                                        {
                                            // Bands: up to 370 is band 0, above 370 up to 700 is
                                            // band 1, above 700 is band 2. Example: 350 against
                                            // 400 gives bands 0 and 1, so both values get the
                                            // error; 400 against 700 are both band 1, so neither
                                            // does.
                                            double value1 = (double)wavelength1.Value;
                                            int i1 = value1 <= 370 ? 0 : value1 <= 700 ? 1 : 2;
                                            double value2 = (double)wavelength2.Value;
                                            int i2 = value2 <= 370 ? 0 : value2 <= 700 ? 1 : 2;
                                            if (i1 != i2)
                                            {
                                                // The message always names the first and second
                                                // channel of the list in that order, whichever row
                                                // triggered it.
                                                string error = string.Format(Resources.ErrorWavelengthInterval, m_channelDescList[0].Symbol.Name, m_channelDescList[1].Symbol.Name);
                                                ((ISupportConstraintError)wavelength1).ConstraintError.SetError(error);
                                                ((ISupportConstraintError)wavelength2).ConstraintError.SetError(error);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first non-null value in the row whose symbol name matches exactly, or null
        /// if none matches.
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
        /// Scans the rows of the given channel timed from 0 to timeStep inclusive that hold the
        /// symbol, and keeps the one with the latest time; on equal times the later row in the list
        /// wins because of &gt;=. Example: rows at 0, 2 and 5 minutes with timeStep 3 yield the
        /// 2-minute value. If no row qualifies, the value from the instrument setup stage is used
        /// instead.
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
        /// Looks up the detector child symbol named as channel name, a dot and the symbol name,
        /// then walks every time step of the instrument setup stage. The last property step for
        /// that symbol wins, and null is returned when there is none.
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
        private readonly IList<ChannelGridColumnInfo> m_PropertiesToEdit;
        /// <summary>
        /// Filled in Initialize; null until then.
        /// </summary>
        private List<IChannelDescription> m_channelDescList;
        /// <summary>
        /// Read only on page entry, for its count of activated channels.
        /// </summary>
        private readonly ChannelsPage m_ChannelPage;
        private IPage m_Page;
        private IEditMethod m_EditMethod;
    }
}
