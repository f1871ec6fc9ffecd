/*
 * A time-table page that flags wavelength entries whose band falls outside the allowed range. On
 * page enter it finds the detector's 3D channel. If that channel is active in the method, the
 * limits are the 3D MinWavelength and MaxWavelength values from the separation stage, widened by
 * half the bunch width; otherwise they are the instrument's total range. DoWavelengthCheck runs on
 * page enter when the grid has rows and again after every cell change, and it sets or clears the
 * error on each row's Wavelength value. A band is the wavelength plus or minus half the channel's
 * bandwidth.
 */
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Mivotor.DDK.V2.Waters996.EditorPlugIn.Properties;
using System.Linq;

namespace Mivotor.DDK.V2.Waters996.EditorPlugIn
{
    internal class TimetablePage : DetectorTimeTablePage
    {
        IContainer components;

        /// <summary>
        /// Fallback total limits, replaced on page enter by the 3D properties' range widened by
        /// half InstrumentResolution; e.g. a minimum of 190 gives 190 - 0.6 = 189.4.
        /// </summary>
        double m_TotalMinWavelength = 189.4;
        double m_TotalMaxWavelength = 800.6;

        /// <summary>
        /// Taken from the separation stage on page enter when the 3D channel is active, and set to
        /// null when it is not.
        /// </summary>
        INumericSymbolValue m_SymvalMinWavelength;
        INumericSymbolValue m_SymvalMaxWavelength;
        INumericSymbolValue m_SymvalBunchWidth;
        /// <summary>
        /// Chooses which limits DoWavelengthCheck applies: the 3D limits when true, the total
        /// limits when false.
        /// </summary>
        bool m_b3DFieldActivated;

        public TimetablePage(IDetector detector, List<ChannelGridColumnInfo> propertiesInTTable)
            : base(detector, propertiesInTTable, true)
        {
            InitializeComponent();

            // Each cell edit rechecks every row, not only the edited one.
            GridCellValueChanged += new EventHandler<GridCellValueChangedEventArgs>(Grid_CellValueChanged);
        }

        protected override void OnInitializePage()
        {
            // Page enter reloads the 3D state each time, so changes made on other pages are seen
            // when returning here.
            Page.Component.PageEnterEvent += new EventHandler<PageEnterArgs>(Component_PageEnterEvent);
        }

        void Component_PageEnterEvent(object sender, PageEnterArgs e)
        {
            // With no 3D channel, the flag stays false and the stored 3D values and total limits
            // keep whatever they held before.
            m_b3DFieldActivated = false;
            IChannelDescription symbolValues3DChannel = Detector.Channels.FirstOrDefault(channel => channel.Symbol.IsPDA3DChannel());

            if (symbolValues3DChannel != null)
            {
                m_b3DFieldActivated = EditMethod.Queries.IsChannelActivated(symbolValues3DChannel);
                if (m_b3DFieldActivated)
                {
                    // Each value comes from the last separation-stage step for that symbol, and is
                    // null if no step sets it.
                    m_SymvalMinWavelength = GetInitialSymbolValue(symbolValues3DChannel.Symbol.Child(Mivotor.DDK.V2.Waters996.EditorPlugIn.SymbolName.MinWavelength)) as INumericSymbolValue;
                    m_SymvalMaxWavelength = GetInitialSymbolValue(symbolValues3DChannel.Symbol.Child(Mivotor.DDK.V2.Waters996.EditorPlugIn.SymbolName.MaxWavelength)) as INumericSymbolValue;
                    m_SymvalBunchWidth = GetInitialSymbolValue(symbolValues3DChannel.Symbol.Child(Mivotor.DDK.V2.Waters996.EditorPlugIn.SymbolName.Bunchwidth)) as INumericSymbolValue;
                }
                else
                {
                    m_SymvalMinWavelength = null;
                    m_SymvalMaxWavelength = null;
                    m_SymvalBunchWidth = null;
                }

                if (GridRowCount > 0)
                {
                    // This check runs before the total limits below are refreshed, so with the 3D
                    // channel inactive it uses the limits from the previous page entry or the
                    // field defaults.
                    DoWavelengthCheck();
                    Refresh();
                }

                INumericProperty propWavelengthMin = symbolValues3DChannel.Symbol.Child(SymbolName.MinWavelength) as INumericProperty;
                if (propWavelengthMin != null)
                {
                    m_TotalMinWavelength = propWavelengthMin.DataType.Range.Minimum - DDK.V2.Waters996.EditorPlugIn.PlugIn.InstrumentResolution / 2.0;
                }

                propWavelengthMin = symbolValues3DChannel.Symbol.Child(SymbolName.MaxWavelength) as INumericProperty;
                if (propWavelengthMin != null)
                {
                    // The upper limit is widened by the same half-resolution, e.g. 800 + 0.6 =
                    // 800.6.
                    m_TotalMaxWavelength = propWavelengthMin.DataType.Range.Maximum + DDK.V2.Waters996.EditorPlugIn.PlugIn.InstrumentResolution / 2.0;
                }
            }
        }

        void Grid_CellValueChanged(object sender, GridCellValueChangedEventArgs e)
        {
            DoWavelengthCheck();
        }

        private void DoWavelengthCheck()
        {
            var values = GetGridRowValues();

            foreach (var value in values)
            {
                // Picks the row's Wavelength value by exact name; rows without one are skipped.
                INumericSymbolValue symbolValue = value.Values.FirstOrDefault<ISymbolValue>(symVal => symVal.Symbol.Name == SymbolName.Wavelength) as INumericSymbolValue;

                if (symbolValue != null)
                {
                    if (symbolValue.Value.HasValue)
                    {
                        // Falls back to 1.2 when the channel has no Bandwidth child or no step
                        // gives it a value.
                        double bandwidth = DDK.V2.Waters996.EditorPlugIn.PlugIn.InstrumentResolution;
                        INumericSymbolValue symbolValueBandwidth = GetInitialSymbolValue(value.Channel.Symbol.Child(SymbolName.Bandwidth)) as INumericSymbolValue;
                        if (symbolValueBandwidth != null)
                        {
                            if (symbolValueBandwidth.Value.HasValue)
                            {
                                if (symbolValueBandwidth.Value.HasValue)
                                {
                                    bandwidth = symbolValueBandwidth.Value.Value;
                                }
                            }
                        }

                        // When the 3D channel is active, a row is judged only against the 3D
                        // limits, even if it also lies outside the total range.
                        if (m_b3DFieldActivated)
                        {
                            if (Exceeds3DWavelengthRange(symbolValue.Value.Value, bandwidth))
                            {
                                symbolValue.ConstraintError.SetError(Resources.InvalidWlRange);
                            }
                            else
                            {
                                symbolValue.ConstraintError.ResetError();
                            }
                        }
                        else
                        {
                            if (ExceedsTotalWavelengthRange(symbolValue.Value.Value, bandwidth))
                            {
                                symbolValue.ConstraintError.SetError(Resources.InvalidWlRangeTotal);
                            }
                            else
                            {
                                symbolValue.ConstraintError.ResetError();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Half the bunch width widens each 3D limit, with half of 1.2 when none is set, and a
        /// missing min or max skips that side. Example: min 200, max 400, bunch width 2; wavelength
        /// 250 with bandwidth 4 gives 248 to 252 inside 199 to 401, so false, while wavelength 200
        /// gives 198 &lt; 199, so true.
        /// </summary>
        private bool Exceeds3DWavelengthRange(double wavelength, double bandwidth)
        {
            double bunchwidth = DDK.V2.Waters996.EditorPlugIn.PlugIn.InstrumentResolution / 2.0;
            if (m_SymvalBunchWidth != null)
            {
                if (m_SymvalBunchWidth.Value.HasValue)
                {
                    if (m_SymvalBunchWidth.Value.HasValue)
                        bunchwidth = m_SymvalBunchWidth.Value.Value / 2.0;
                }
            }

            if (m_SymvalMinWavelength != null)
            {
                if (m_SymvalMinWavelength.Value.HasValue)
                {
                    if (m_SymvalMinWavelength.Value.HasValue)
                    {
                        double wl_min = wavelength - bandwidth / 2.0;
                        double val3D_wl_min = m_SymvalMinWavelength.Value.Value - bunchwidth;
                        if (wl_min < val3D_wl_min)
                            return true;
                    }
                }
            }

            if (m_SymvalMaxWavelength != null)
            {
                if (m_SymvalMaxWavelength.Value.HasValue)
                {
                    if (m_SymvalMaxWavelength.Value.HasValue)
                    {
                        double wl_max = wavelength + bandwidth / 2.0;
                        double val3D_wl_max = m_SymvalMaxWavelength.Value.Value + bunchwidth;
                        if (wl_max > val3D_wl_max)
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Example with the defaults: wavelength 190 and bandwidth 1.2 give a lower edge of 189.4,
        /// which is not below 189.4, so it passes; wavelength 190 with bandwidth 2 gives 189 and
        /// fails.
        /// </summary>
        private bool ExceedsTotalWavelengthRange(double wavelength, double bandwidth)
        {
            if (wavelength - (bandwidth / 2.0) < m_TotalMinWavelength)
                return true;
            if (wavelength + (bandwidth / 2.0) > m_TotalMaxWavelength)
                return true;
            return false;
        }

        /// <summary>
        /// Scans every time step of the separation stage and returns the value of the last property
        /// step whose symbol is this exact symbol instance, or null when symbol is null or no step
        /// matches.
        /// </summary>
        private ISymbolValue GetInitialSymbolValue(ISymbol symbol)
        {
            ISymbolValue foundSymbolValue = null;

            if (symbol == null)
                return foundSymbolValue;

            // Iterate over all time steps of the Separation stage
            foreach (ITimeStep timeStep in EditMethod.Stages.GetStage(SeparationMethodStage.Separation).TimeSteps)
            {
                // Iterate over its symbol steps
                foreach (ISymbolStep symbolStep in timeStep.SymbolSteps)
                {
                    IPropertyStep pstep = symbolStep as IPropertyStep;

                    if (pstep != null)
                    {
                        // if the compared step is one of the symbols given as function parameters, assign its value to the internal symbol value representation
                        if (symbol == symbolStep.Symbol)
                        {
                            foundSymbolValue = pstep.SymbolValue;
                        }
                    }
                }
            }
            return foundSymbolValue;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Base disposal always runs, whether or not the container was disposed.
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TimetablePage));
            this.SuspendLayout();
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "TimetablePage";
            this.TableTitle = "&Wavelength switching";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
