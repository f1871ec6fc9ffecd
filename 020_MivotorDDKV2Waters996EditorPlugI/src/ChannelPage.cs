/*
 * Edits a detector's channels on an instrument method editor page: a channel grid with wavelength
 * and bandwidth columns, a data collection rate drop-down, and, when the detector has a 3D
 * channel, a panel for that channel's minimum and maximum wavelength and bunch width. The detector
 * constructor runs first, then Initialize, which hooks detector and page events and builds the
 * grid, the rate list and the 3D panel. Each page entry records which channels are active and
 * attaches range constraints to the grid rows and the 3D fields, and page leave detaches them
 * again. Validation requires values for active non-3D channels, removes timetable steps of
 * channels switched off since entry, and adds or removes an Autozero step in the initial setup
 * stage depending on whether any channel is active. The constraint callbacks are static and reach
 * the page through their hint argument.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;

using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;

using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;

using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

// ReSharper disable CheckNamespace
namespace Mivotor.DDK.V2.Waters996.EditorPlugIn
{
    public partial class ChannelPage : UserControl, IInitPage
    {
        /// <summary>
        /// Rates offered in the rate combo box; each is formatted through the property's numeric
        /// type before it is added.
        /// </summary>
        static readonly double[] DCRValues = new double[] { 0.05, 0.1, 0.25, 0.5, 1, 2, 5, 10 };

        /// <summary>
        /// Set only by the detector constructor; supplies the channel list and the Selected flag
        /// that drives page visibility.
        /// </summary>
        readonly IDetector m_Detector;
        /// <summary>
        /// This field and m_Page are set in Initialize, and every event handler below relies on
        /// both being present.
        /// </summary>
        IEditMethod m_EditorMethod;
        IPage m_Page;
        /// <summary>
        /// The Wavelength and Bandwidth columns; also used to find which timetable steps belong to
        /// a channel that was switched off.
        /// </summary>
        IList<ChannelGridColumnInfo> m_PropertiesToEdit;
        /// <summary>
        /// Activation state per channel editor index, captured in InitChannelGrid and again on
        /// every page entry; validation compares against it to find channels switched off since
        /// then.
        /// </summary>
        bool[] m_channelActivatedInitially;

        /// <summary>
        /// Binds the rate combo box to Data_Collection_Rate; stays null when the page symbol has no
        /// numeric property of that name.
        /// </summary>
        PropertyStepTextController m_DcrController;

        /// <summary>
        /// Null when no detector channel is a 3D channel; the 3D panel is then hidden and
        /// Exceeds3DWavelengthRange returns true for every row.
        /// </summary>
        IChannelDescription m_Channel3DField;
        /// <summary>
        /// Outer limits for any band edge, read by the static constraint callbacks through the
        /// hint; these defaults remain unless Init3DField finds the 3D channel's MinWavelength and
        /// MaxWavelength properties.
        /// </summary>
        internal double m_TotalMinWavelength = 189.4;
        internal double m_TotalMaxWavelength = 800.6;

        /// <summary>
        /// Created only when a 3D channel exists; its values are min wavelength (index 0), max
        /// wavelength (1) and bunch width (2).
        /// </summary>
        SymbolValueConstraintChecker m_Wavelength3DChecker;
        /// <summary>
        /// One checker per channel that has a Wavelength child, checker i being bound to grid row
        /// i.
        /// </summary>
        ChannelGridConstraintChecker[] m_WavelengthChecker;

        /// <summary>
        /// Leaves m_Detector null, and Initialize subscribes to the detector, so a page meant for
        /// use comes from the detector constructor.
        /// </summary>
        public ChannelPage()
        {
            InitializeComponent();
            // this default ctor is needed by the graphical designer
        }

        public ChannelPage(IDetector detector)
        {
            InitializeComponent();
            m_Detector = detector;

            // find the 3D Channel
            m_Channel3DField = m_Detector.Channels.FirstOrDefault(channel => channel.Symbol.IsPDA3DChannel());

            // set the Symbol Paths on the 3D controls
            if (m_Channel3DField != null)
            {
                // A channel symbol named Ch3D, for example, gives Ch3D.BunchWidth, replacing the
                // bare paths the designer assigns so the 3D controls bind beneath that channel.
                var symbolPathRoot = m_Channel3DField.Symbol.Name + @".";
                m_propTextBox3DBunchWidth.SymbolPath = symbolPathRoot + "BunchWidth";
                m_range3DBunchWidth.SymbolPath = symbolPathRoot + "BunchWidth";
                m_propTextBox3DMinWavelength.SymbolPath = symbolPathRoot + "MinWavelength";
                m_range3DMinWavelength.SymbolPath = symbolPathRoot + "MinWavelength";
                m_propTextBox3DMaxWavelength.SymbolPath = symbolPathRoot + "MaxWavelength";
                m_range3DMaxWavelength.SymbolPath = symbolPathRoot + "MaxWavelength";
            }
        }

        /// <summary>
        /// Call once after the detector constructor. It stores the page and method, subscribes the
        /// handlers, then builds the page in a fixed order.
        /// </summary>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            m_Page = page;
            m_EditorMethod = editMethod;

            m_Detector.SelectedChanged += DetectorSelectionChanged;

            m_Page.Component.PageEnterEvent += PageEnterEvent;
            m_Page.Component.PageValidationEvent += PageValidationEvent;
            m_Page.Component.PageLeaveEvent += PageLeaveEvent;

            // The grid must exist before Init3DField, which looks up the 3D channel's editor among
            // the grid editors, and before PageEnterEvent, which uses the checkers made here.
            InitChannelGrid();
            InitDataCollection();

            Init3DField();
        }

        /// <summary>
        /// Builds the grid from a copy of the detector's channels with the two editable columns,
        /// records each editor's initial activation and creates the per-row wavelength checkers.
        /// </summary>
        void InitChannelGrid()
        {
            // define properties to edit
            m_PropertiesToEdit = new List<ChannelGridColumnInfo>
                                     {
                                         new ChannelGridColumnInfo("Wavelength", Mivotor.DDK.V2.Waters996.EditorPlugIn.Properties.Resources.PropertyNameWavelength, true), 
                                         new ChannelGridColumnInfo("Bandwidth", Mivotor.DDK.V2.Waters996.EditorPlugIn.Properties.Resources.PropertyNameBandwidth, true)
                                     };
            // define channel grid
            m_ChannelGridControl.AcquisitionTimesVisible = true;
            m_ChannelGridControl.AcquisitionOnEnabled = false;
            IList<IChannelDescription> channelDescriptions = new List<IChannelDescription>(m_Detector.Channels);
            m_ChannelGridControl.Init(m_Page.Component, channelDescriptions, m_PropertiesToEdit);

            // Sized from the grid's editors, not the detector, because the validation and entry
            // loops index it by editor position.
            m_channelActivatedInitially = new bool[m_ChannelGridControl.ChannelsEditors.Count];

            for (var i = 0; i < m_ChannelGridControl.ChannelsEditors.Count; i++)
            {
                m_channelActivatedInitially[i] = m_ChannelGridControl.ChannelsEditors[i].Activated;
            }


            // Channels without a Wavelength child get no checker; PageEnterEvent skips any row
            // index at or beyond this count.
            int channelCount = m_Detector.Channels.Count(channel => channel.Symbol.Child("Wavelength") != null);
            m_WavelengthChecker = new ChannelGridConstraintChecker[channelCount];
            for (int i = 0; i < channelCount; i++)
            {
                m_WavelengthChecker[i] = new ChannelGridConstraintChecker(m_ChannelGridControl, i);
            }
        }

        /// <summary>
        /// Binds the rate combo box to the page symbol's Data_Collection_Rate property, or greys
        /// out label, combo and range label when that numeric property is absent.
        /// </summary>
        void InitDataCollection()
        {
            var dcrProperty = m_Page.Component.Symbol.Child("Data_Collection_Rate") as INumericProperty;
            if (dcrProperty == null)
            {
                m_labelDCR.Enabled = false;
                m_cboxDCR.Enabled = false;
                m_rangeDCR.Enabled = false;
                return;
            }

            m_DcrController = new PropertyStepTextController(m_Page.Component, m_cboxDCR, dcrProperty);

            // Only when the controller left one entry or none is the list rebuilt: a blank first
            // item like the other controls, then the eight rates, e.g. 0.25 rendered with the
            // property's type and default numeric format.
            if (m_cboxDCR.Items.Count <= 1)
            {
                m_cboxDCR.Items.Clear();
                m_cboxDCR.Items.Add(String.Empty); // just to stay consistent with the other controls

                ITypeNumeric typeNumeric = dcrProperty.DataType;

                foreach (double dcrValue in DCRValues)
                {
                    m_cboxDCR.Items.Add(typeNumeric.ToString(dcrValue, Mivotor.Torrerix.DDK.V2.Symbols.NumericFormatInfo.DefaultFormat));
                }
            }
        }

        /// <summary>
        /// Shows the 3D panel only for a detector with a 3D channel, follows that channel's
        /// activation and widens the outer wavelength limits from its property ranges.
        /// </summary>
        void Init3DField()
        {
            if (m_Channel3DField == null)
            {
                m_Panel3DField.Visible = false;
                return;
            }
            m_Panel3DField.Visible = true;

            var editor3DField =
                m_ChannelGridControl.ChannelsEditors.FirstOrDefault(
                    editor => editor.ChannelDescription == m_Channel3DField);
            // Switching the 3D channel on or off changes which grid wavelengths are allowed, so
            // the handler re-checks every row.
            editor3DField.ActivatedChanged += channelEditor3D_ActivatedChanged;

            var nProperty = m_Channel3DField.Symbol.Child("MinWavelength") as INumericProperty;
            if (nProperty != null)
            {
                // Band edges may lie half a resolution step outside the nominal range: a range
                // minimum of 200 with a resolution of 2 gives 199.
                m_TotalMinWavelength = nProperty.DataType.Range.Minimum - PlugIn.InstrumentResolution / 2.0;
            }

            nProperty = m_Channel3DField.Symbol.Child("MaxWavelength") as INumericProperty;
            if (nProperty != null)
            {
                m_TotalMaxWavelength = nProperty.DataType.Range.Maximum + PlugIn.InstrumentResolution / 2.0;
            }

            // Its values and constraints are only added in PageEnterEvent.
            m_Wavelength3DChecker = new SymbolValueConstraintChecker();
        }

        /// <summary>
        /// Hides the page and disables its component whenever the detector is not selected.
        /// </summary>
        void DetectorSelectionChanged(object sender, EventArgs e)
        {
            m_Page.Visible = m_Detector.Selected;
            m_Page.Component.Enabled = m_Detector.Selected;
        }

        /// <summary>
        /// Takes a fresh activation snapshot and attaches all constraints; PageLeaveEvent removes
        /// them, so the pair must stay balanced.
        /// </summary>
        void PageEnterEvent(object sender, PageEnterArgs e)
        {
            for (int i = 0; i < m_ChannelGridControl.ChannelsEditors.Count; i++)
            {
                m_channelActivatedInitially[i] = m_ChannelGridControl.ChannelsEditors[i].Activated;

                if (i < m_WavelengthChecker.Length)
                {
                    var check = m_WavelengthChecker[i];
                    // Wavelength becomes values index 0 and Bandwidth index 1; an index array of
                    // [1] hands the callback the bandwidth alone, while null hands it both in this
                    // order.
                    check.AddSymbolValues(new[] { "Wavelength", "Bandwidth" });
                    // Every row is tied to this page as hint, which the static callbacks cast back
                    // to ChannelPage to read the limits and 3D fields.
                    check.CheckOnAddConstraint = true; // To ensure that constraint will check also check layered symbol (Step Symbol) 

                    check.AddConstraint(new SymbolValueNumericConstraint(IsValidBand_BunchWidth, Mivotor.DDK.V2.Waters996.EditorPlugIn.Properties.Resources.InvalidBandwidth), new[] { 1 }, this);
                    check.AddConstraint(new SymbolValueNumericConstraint(ExceedsTotalMinimum, Mivotor.DDK.V2.Waters996.EditorPlugIn.Properties.Resources.InvalidWlRangeTotal), null, this);
                    check.AddConstraint(new SymbolValueNumericConstraint(ExceedsTotalMaximum, Mivotor.DDK.V2.Waters996.EditorPlugIn.Properties.Resources.InvalidWlRangeTotal), null, this);
                    check.AddConstraint(new SymbolValueNumericConstraint(Exceeds3DWavelengthRange, Mivotor.DDK.V2.Waters996.EditorPlugIn.Properties.Resources.InvalidWlRange), null, this);
                }
            }

            if (m_Channel3DField != null)
            {
                // Called with userChanged false, so the controllers' editor components are only
                // switched in Setup mode.
                EnableDisable3DFieldParameters(false);

                // The order of these calls fixes the indices used below: min 0, max 1, bunch width
                // 2.
                m_Wavelength3DChecker.AddSymbolValue(m_propTextBox3DMinWavelength.Controller.SymbolValue);
                m_Wavelength3DChecker.AddSymbolValue(m_propTextBox3DMaxWavelength.Controller.SymbolValue);
                m_Wavelength3DChecker.AddSymbolValue(m_propTextBox3DBunchWidth.Controller.SymbolValue);

                m_Wavelength3DChecker.CheckOnAddConstraint = true; // To ensure that constraint will check also check layered symbol (Step Symbol) 
                // Pairs: min against max, bunch width alone, min with bunch width for the lower
                // total limit, and max with bunch width for the upper total limit.
                m_Wavelength3DChecker.AddConstraint(new SymbolValueNumericConstraint(SymbolValueNumericConstraint.BinaryFirstLower, Mivotor.DDK.V2.Waters996.EditorPlugIn.Properties.Resources.Invalid3DWavelengthLimits), new[] { 0, 1 });
                m_Wavelength3DChecker.AddConstraint(new SymbolValueNumericConstraint(IsValidBand_BunchWidth, Mivotor.DDK.V2.Waters996.EditorPlugIn.Properties.Resources.Invalid3DBunchwidth), new[] { 2 }, this);
                m_Wavelength3DChecker.AddConstraint(new SymbolValueNumericConstraint(ExceedsTotalMinimum, Mivotor.DDK.V2.Waters996.EditorPlugIn.Properties.Resources.Invalid3DWavelengthRange), new[] { 0, 2 }, this);
                m_Wavelength3DChecker.AddConstraint(new SymbolValueNumericConstraint(ExceedsTotalMaximum, Mivotor.DDK.V2.Waters996.EditorPlugIn.Properties.Resources.Invalid3DWavelengthRange), new[] { 1, 2 }, this);

                // Grid rows depend on the 3D values through Exceeds3DWavelengthRange, so each 3D
                // change re-checks all rows.
                m_propTextBox3DMinWavelength.Controller.SymbolValue.OnValidation += Range3DField_Validation;
                m_propTextBox3DMaxWavelength.Controller.SymbolValue.OnValidation += Range3DField_Validation;
                m_propTextBox3DBunchWidth.Controller.SymbolValue.OnValidation += Range3DField_Validation;
            }
            m_ChannelGridControl.Refresh();
        }

        /// <summary>
        /// Runs the required-value check only for user validation; the timetable and Autozero
        /// updates below run for every context.
        /// </summary>
        void PageValidationEvent(object sender, PageValidationArgs e)
        {
            if (e.Context == PageEventContext.UserValidation)
            {
                for (int i = 0; i < m_ChannelGridControl.ChannelsEditors.Count; i++)
                {
                    IChannelEditor editor = m_ChannelGridControl.ChannelsEditors[i];
                    if (editor.ChannelDescription != m_Channel3DField)
                    {
                        if (editor.Activated)
                        {
                            foreach (ChannelGridColumnInfo channelGridColumnInfo in m_PropertiesToEdit)
                            {
                                var symbol = m_ChannelGridControl.GetSymbolValue(channelGridColumnInfo.PropertyName, i);

                                // Example: an active non-3D channel with an empty bandwidth fails
                                // with the column's display name, and the return skips the
                                // timetable and Autozero updates.
                                if ((symbol == null) || String.IsNullOrEmpty(symbol.BindingValue))
                                {
                                    var message = String.Format(Mivotor.DDK.V2.Waters996.EditorPlugIn.Properties.Resources.RecommendedValue, channelGridColumnInfo.DisplayName);
                                    e.Fail(message);
                                    return;
                                }
                            }
                        }
                    }
                }
            }

            var numberActivatedChannels = 0;
            // check if channel was recently deactivated and remove associated Timetable Steps
            for (int i = 0; i < m_ChannelGridControl.ChannelsEditors.Count; i++)
            {
                IChannelEditor editor = m_ChannelGridControl.ChannelsEditors[i];

                if (editor.Activated)
                {
                    numberActivatedChannels++;
                    continue;
                }

                // Only channels active at the last snapshot and inactive now lose their timetable
                // steps; channels that were never active are skipped.
                if (m_channelActivatedInitially[i]) // channel initially activated but now deactivated
                {
                    int countRemovedSymbols = RemoveTimeTableStepsForDeactivatedChannel(editor);

                    if (countRemovedSymbols > 0)
                    {
                        String.Format("Channel {1} deactivated, {0} associated time table steps removed from method!", countRemovedSymbols, editor.Name);
                    }
                }
            }

            // With at least one active channel the Autozero step is ensured; with none it is
            // removed.
            if (numberActivatedChannels > 0)
            {
                CreateAutozeroCommand(m_Page.Component.Symbol);
            }
            else
            {
                RemoveAutozeroCommand(m_Page.Component.Symbol);
            }
        }

        /// <summary>
        /// Clears the constraints and detaches the 3D handlers so the next PageEnterEvent does not
        /// add them a second time.
        /// </summary>
        void PageLeaveEvent(object sender, PageLeaveArgs e)
        {
            foreach (var channelGridConstraintChecker in m_WavelengthChecker)
            {
                channelGridConstraintChecker.Clear();
            }
            if (m_Wavelength3DChecker != null)
            {
                m_Wavelength3DChecker.Clear();
            }
            if (m_propTextBox3DMinWavelength.Controller.SymbolValue != null)
            {
                m_propTextBox3DMinWavelength.Controller.SymbolValue.OnValidation -= Range3DField_Validation;
            }
            if (m_propTextBox3DMaxWavelength.Controller.SymbolValue != null)
            {
                m_propTextBox3DMaxWavelength.Controller.SymbolValue.OnValidation -= Range3DField_Validation;
            }
            if (m_propTextBox3DBunchWidth.Controller.SymbolValue != null)
            {
                m_propTextBox3DBunchWidth.Controller.SymbolValue.OnValidation -= Range3DField_Validation;
            }
        }

        /// <summary>
        /// Runs with userChanged true, so the editor components follow the new state in any mode.
        /// </summary>
        void channelEditor3D_ActivatedChanged(object sender, EventArgs e)
        {
            EnableDisable3DFieldParameters(true);
            foreach (var channelGridConstraintChecker in m_WavelengthChecker)
            {
                channelGridConstraintChecker.Check();
            }
        }

        /// <summary>
        /// A 3D min, max or bunch width change re-runs every grid row's checks and redraws the
        /// grid.
        /// </summary>
        void Range3DField_Validation(object sender, ValidationEventArgs e)
        {
            foreach (ChannelGridConstraintChecker channelGridConstraintChecker in m_WavelengthChecker)
            {
                channelGridConstraintChecker.Check();
            }
            m_ChannelGridControl.Refresh();
        }

        /// <summary>
        /// True when the value lies within 0.01 of a whole multiple of the resolution: with a
        /// resolution of 2, 4.005 rounds to 2 steps, giving 4, a gap of 0.005 (valid); 5.2 rounds
        /// to 3 steps, giving 6, a gap of 0.8 (invalid).
        /// </summary>
        public static bool IsValidBand_BunchWidth(IList<double> values, object hint)
        {
            double bandwidth = values[0];
            return Math.Abs(Math.Round(bandwidth / PlugIn.InstrumentResolution) * PlugIn.InstrumentResolution - bandwidth) < 0.01;
        }

        /// <summary>
        /// Returns true when the band's lower edge stays at or above the total minimum: wavelength
        /// 200 with width 4 gives 198 &gt;= 189.4, so true.
        /// </summary>
        public static bool ExceedsTotalMinimum(IList<double> values, object hint)
        {
            var thisPage = hint as ChannelPage;
            Debug.Assert(thisPage != null);

            var halfBandWidth = values[1] / 2;

            return values[0] - halfBandWidth >= thisPage.m_TotalMinWavelength;
        }

        /// <summary>
        /// Returns true when the band's upper edge stays at or below the total maximum: wavelength
        /// 798 with width 8 gives 802 &gt; 800.6, so false.
        /// </summary>
        public static bool ExceedsTotalMaximum(IList<double> values, object hint)
        {
            var thisPage = hint as ChannelPage;
            Debug.Assert(thisPage != null);

            var halfBandWidth = values[1] / 2;

            return values[0] + halfBandWidth <= thisPage.m_TotalMaxWavelength;
        }

        /// <summary>
        /// Requires a grid band to lie inside the 3D range widened by half the bunch width; with no
        /// 3D editor or an inactive 3D channel every band passes.
        /// </summary>
        public static bool Exceeds3DWavelengthRange(IList<double> values, object hint)
        {
            var thisPage = hint as ChannelPage;
            Debug.Assert(thisPage != null);

            var editor3DField = thisPage.m_ChannelGridControl.ChannelsEditors.FirstOrDefault(editor => editor.ChannelDescription == thisPage.m_Channel3DField);
            if (editor3DField == null)
            {
                return true;
            }
            if (editor3DField.Activated == false)
            {
                return true;
            }
            
            // Get BunchWidth
            var halfBunchWidth = PlugIn.InstrumentResolution / 2;
            // Without a bunch width value, half a resolution step is the tolerance.
            var bunchWidth = thisPage.m_propTextBox3DBunchWidth.Controller.SymbolValue as INumericSymbolValue;
            if (bunchWidth?.Value != null)
            {
                halfBunchWidth = bunchWidth.Value.Value / 2;
            }

            // Get Min Wavelength
            double? minWavelength = null;
            var minValue = thisPage.m_propTextBox3DMinWavelength.Controller.SymbolValue as INumericSymbolValue;
            if (minValue != null)
            {
                minWavelength = minValue.Value;
            }

            // Get Max Wavelength
            double? maxWavelength = null;
            var maxValue = thisPage.m_propTextBox3DMaxWavelength.Controller.SymbolValue as INumericSymbolValue;
            if (maxValue != null)
            {
                maxWavelength = maxValue.Value;
            }

            // Example: min 200 and bunch width 4 allow lower edges down to 198; wavelength 199
            // with bandwidth 4 gives 197 and fails. A missing min or max skips that side.
            if (minWavelength != null && minWavelength.HasValue)
            {
                var minCalculated = (values[0] - values[1] / 2);
                if (minCalculated < minWavelength - halfBunchWidth)
                {
                    return false;
                }
            }

            if (maxWavelength != null && maxWavelength.HasValue)
            {
                var maxCalculated = (values[0] + values[1] / 2);
                if (maxCalculated > maxWavelength + halfBunchWidth)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Enables the 3D text boxes, labels and range labels only while the 3D channel is active;
        /// does nothing without a 3D channel or its editor.
        /// </summary>
        void EnableDisable3DFieldParameters(bool userChanged)
        {
            if (m_Channel3DField == null)
                return;

            var editor3DField = m_ChannelGridControl.ChannelsEditors.FirstOrDefault(editor => editor.ChannelDescription == m_Channel3DField);
            if (editor3DField == null)
                return;

            var activated3D = editor3DField.Activated;
            m_propTextBox3DBunchWidth.Enabled = activated3D;
            m_propTextBox3DMinWavelength.Enabled = activated3D;
            m_propTextBox3DMaxWavelength.Enabled = activated3D;
            m_Label3DBunchwidth.Enabled = activated3D;
            m_Label3DMinWavelength.Enabled = activated3D;
            m_Label3DMaxWavelength.Enabled = activated3D;
            m_range3DBunchWidth.Enabled = activated3D;
            m_range3DMinWavelength.Enabled = activated3D;
            m_range3DMaxWavelength.Enabled = activated3D;

            // Outside Setup mode the controllers' editor components are only switched when the
            // user toggled the channel, not on page entry.
            if ((m_Page.Component.EditMethod.Mode == EditMode.Setup) || userChanged)
            {
                m_propTextBox3DBunchWidth.Controller.EditorComponent.Enabled = activated3D;
                m_propTextBox3DMinWavelength.Controller.EditorComponent.Enabled = activated3D;
                m_propTextBox3DMaxWavelength.Controller.EditorComponent.Enabled = activated3D;
            }
        }

        /// <summary>
        /// Acts only with an open device view session and an Autozero child under the page symbol.
        /// </summary>
        void CreateAutozeroCommand(ISymbol parentSymbol)
        {
            if (m_EditorMethod.IsDeviceViewSessionOpen)
            {
                ISymbol autozeroSymbol = parentSymbol.Child("Autozero");
                if (autozeroSymbol != null)
                {
                    ISymbolStep autoZeroStep = m_EditorMethod.CreateStep(autozeroSymbol, m_Page.Component);
                    ITimeStep timeStep = m_EditorMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.InitialSetup, true);
                    // Inserted at the front only if no step with the Autozero path is already
                    // there, so repeated validations keep a single one.
                    if (FindStepInStage(autozeroSymbol.Path, timeStep) == null)
                    {
                        timeStep.SymbolSteps.Insert(0, autoZeroStep);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the Autozero step from the first initial setup time step, if the session is open
        /// and both the symbol and the step exist.
        /// </summary>
        void RemoveAutozeroCommand(ISymbol parentSymbol)
        {
            if (m_EditorMethod.IsDeviceViewSessionOpen)
            {
                ISymbol autozeroSymbol = parentSymbol.Child("Autozero");
                ITimeStep timeStep = m_EditorMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.InitialSetup, false);
                if ((timeStep != null) && (autozeroSymbol != null))
                {
                    ISymbolStep symbolStep = FindStepInStage(autozeroSymbol.Path, timeStep);
                    if (symbolStep != null)
                    {
                        symbolStep.Remove();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first step in the time step whose symbol path matches, or null for an empty
        /// path, a null time step or no match.
        /// </summary>
        static ISymbolStep FindStepInStage(string path, ITimeStep stage)
        {
            if (String.IsNullOrEmpty(path) || (stage == null))
            {
                return null;
            }

            foreach (ISymbolStep symbolStep in stage.SymbolSteps)
            {
                if (symbolStep.Symbol.Path == path)
                {
                    return symbolStep;
                }
            }

            return null;
        }

        /// <summary>
        /// Removes every Method stage symbol step whose symbol is one of the channel's Wavelength
        /// or Bandwidth children and returns how many were removed; returns 0 without a channel
        /// description, a method or an open session.
        /// </summary>
        int RemoveTimeTableStepsForDeactivatedChannel(IChannelEditor editor)
        {
            if ((editor.ChannelDescription == null) || (m_EditorMethod == null) || !m_EditorMethod.IsDeviceViewSessionOpen)
            {
                return 0;
            }

            var symbolStepsToRemove = new List<ISymbolStep>();
            ITimeStepCollection timeTableSteps = m_EditorMethod.Stages.GetStage(SeparationMethodStage.Method, false).TimeSteps;
            if ((timeTableSteps == null) || (timeTableSteps.Count == 0))
            {
                return 0;
            }

            foreach (ITimeStep symbolStep in timeTableSteps)
            {
                if (symbolStep != null)
                {
                    foreach (ISymbolStep subSymbolStep in symbolStep.SymbolSteps)
                    {
                        for (var i = 0; i < m_PropertiesToEdit.Count; i++)
                        {
                            // Compared through the interface type, so this is a reference
                            // comparison with the channel's own child symbol.
                            if (editor.ChannelDescription.Symbol.Child(m_PropertiesToEdit[i].PropertyName) == subSymbolStep.Symbol)
                            {
                                symbolStepsToRemove.Add(subSymbolStep);
                            }
                        }
                    }
                }
            }

            // Steps are collected first and removed afterwards so that no SymbolSteps collection
            // is changed while it is being enumerated.
            int count = symbolStepsToRemove.Count;
            foreach (ISymbolStep symbolStep in symbolStepsToRemove)
            {
                symbolStep.Remove();
            }

            return count;
        }
    }
}
