/*
 * Builds the horizontal tool strip shown above a chart: an owner-drawn combo for picking the main
 * chart, up to six toggle buttons for extra chart flavours, peak and sub-peak marker toggles, a
 * stencil edit toggle with undo and redo buttons, and a left-aligned position label. The buttons
 * do not use CheckOnClick. OnButtonMouseDown records each press, and OnButtonMouseUp acts on it: a
 * left click flips the checked state and background bitmap and raises the matching event, and a
 * right click builds a context menu of filter flags, regions or stencil commands. Menu handlers
 * update the filter fields, or the regions dictionary fetched through GetRegionsOfInterest, and
 * raise change events so the host can read the new state back through properties. Flavour buttons
 * are filled from AdditionalChartFlavours and report display or hiding through their
 * CheckedChanged handler, while the nested combo host keeps a parallel ChartItem list and widens
 * itself as items change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Norrato.TOFDS.TracerUtils;
using System.Drawing;
using Norrato.TOFDS.UserInterface.UserControls;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.UserInterface.Properties;

namespace Norrato.TOFDS.UserInterface
{
    /// <summary>
    /// Extension of ToolStrip which is used to provide ALWAYS VISIBLE access to chart controls, rather 
    /// that a side panel.
    /// </summary>
    public class ChartToolStrip : ToolStrip
    {
        #region private members
        /// <summary>
        /// Maximum number of additioanl chart flavours that can be shown and hidden via buttons on the 
        /// tool strip.
        /// </summary>
        private const int MAXIMUM_ADDITIONAL_FLAVOURS = 6;
        /// <summary>
        /// Peak filter flags shown as ticks in the peak button's right-click menu; starts with
        /// every peak flag set and is changed by OnPeakMarkerFilterSelected.
        /// </summary>
        private PeakMarkerFilters m_peakMarkerFilter = PeakMarkerFilters.All;
        /// <summary>
        /// Sub-peak filter flags; each single-bit value is one tick in the sub-peak context menu,
        /// and menu clicks set or clear that bit here.
        /// </summary>
        private SubPeakMarkerFilters m_subPeakMarkerFilter = SubPeakMarkerFilters.Selected | SubPeakMarkerFilters.AllVisiblePeaks | SubPeakMarkerFilters.Markers;
        /// <summary>
        /// Control implementing chart selection combo
        /// </summary>
        private ToolStripChartComboBox     m_AvailableCharts;

        /// <summary>
        /// Abstraction for peak marker buttons and seperator
        /// </summary>
        private ToolStripSeparator m_PeakSeperator;        
        /// <summary>
        /// Toggle buttons whose Checked state is flipped by hand in OnButtonMouseUp, because
        /// CheckOnClick is false; the background bitmap is swapped at the same time to show the
        /// state.
        /// </summary>
        private ToolStripButton m_PeaksButton;
        private ToolStripButton m_SubPeaksButton;

        /// <summary>
        /// Abstraction for stencil editing button and seperator
        /// </summary>
        private ToolStripSeparator m_AnnotationSeperator;
        /// <summary>
        /// Toggle for stencil editing; a left click flips it and raises EditAnnotations, and a
        /// right click opens the style and stencil command menu.
        /// </summary>
        private ToolStripButton m_AnnotationsButton;
        
        /// <summary>
        /// Abstraction for undo / redo buttons
        /// </summary>
        private ToolStripButton m_UndoButton;
        /// <summary>
        /// Undo and redo start hidden and disabled; the host turns them on through UndoVisible,
        /// UndoEnabled, RedoVisible and RedoEnabled, and a left click on them raises an event
        /// without toggling them.
        /// </summary>
        private ToolStripButton m_RedoButton;

        /// <summary>
        /// Abstraction for addiitonal chart flavour seperator and buttons
        /// </summary>
        private ToolStripSeparator m_ChartFlavourSeperator;
        /// <summary>
        /// Fixed pool of MAXIMUM_ADDITIONAL_FLAVOURS buttons created once in the constructor;
        /// UpdateAdditionalFlavourButtons shows, retags or hides them, so none are ever added or
        /// removed later.
        /// </summary>
        private ToolStripButton[] m_ChartFlavourButtons;

        /// <summary>
        /// <para>Contains the collection of additional chart flavour / data source pairs.</para>
        /// <para>This data will be displayed as buttons on the tool strip and will allow SIMPLE
        /// toggling of the additional data sources.  Multi-button selection is supported.</para>
        /// </summary>
        private KeyValuePair<IChartDataSource,ChartFlavour>[]   m_AdditionalChartFlavours;

        /// <summary>
        /// Button backgrounds for the checked and unchecked states
        /// </summary>
        private Bitmap m_bmpBackUnchecked;
        /// <summary>
        /// Both bitmaps are created in the constructor, shared by every toggle button as its
        /// BackgroundImage and released in Dispose.
        /// </summary>
        private Bitmap m_bmpBackChecked;

        #endregion

        /// <summary>
        /// PeakData and AnnotationData setters mirror these flags onto the visibility of the
        /// related buttons and separators.
        /// </summary>
        private bool m_bPeakData = true;        
        private bool m_bAnnotationData = true;
        /// <summary>
        /// Left-aligned label added first to Items; its size is fixed and it never moves into the
        /// overflow menu.
        /// </summary>
        private ToolStripSplitLabel currentPositionIndicator;
                /// <summary>
                /// Holds only whether stencils are shown; it chooses between the Hide and Show
                /// entries in the stencil context menu and is set by the Show and Hide commands.
                /// </summary>
                private bool m_bShowAnnotations = true;

        #region Public events

        /// <summary>
        /// These events pass this strip as sender and null arguments. They are raised only from
        /// mouse or menu actions, never from the matching property setters, so setting a property
        /// from code does not echo back to the host.
        /// </summary>
        public event EventHandler PeakMarkerVisibleChanged;
        public event EventHandler SubPeakMarkerVisibleChanged;
        public event EventHandler AnnotationVisibleChanged;
        public event EventHandler PeakMarkerFilterChanged;
        public event EventHandler SubPeakMarkerFilterChanged;
        public event EventHandler LoadAnnotationTemplate;
        public event EventHandler SaveAnnotationTemplate;
        public event EventHandler EditAnnotations;
        public event EventHandler UndoAnnotations;
        public event EventHandler RedoAnnotations;
        public event EventHandler SelectedIndexChanged;

        /// <summary>
        /// Events that support the display and disappearence of additional chart flavours.
        /// </summary>
        public event AddPointSourceEventHandler AdditionalChartDisplayed;
        /// <summary>
        /// Raised from ChartFlavourButtonCheckedChanged with the data source and flavour pair
        /// stored in the button's Tag.
        /// </summary>
        public event RemovePointSourceEventHandler AdditionalChartHidden;

        /// <summary>
        /// Queried each time the peak menu is built and each time a region command runs; it returns
        /// region name to visible flag, and with several subscribers the last handler's dictionary
        /// is the one used.
        /// </summary>
        public event GetRegionOfInterestEventHandler GetRegionsOfInterest;
        /// <summary>
        /// Carries the dictionary of region name to visible flag after a region menu command has
        /// changed it.
        /// </summary>
        public event RegionOfInterestFilterChangedEventHandler RegionOfInterestFilterChanged;

        /// <summary>
        /// Properties that control the properties of additional chart flavours and their display
        /// buttons.
        /// </summary>
        public KeyValuePair<IChartDataSource,ChartFlavour>[]  AdditionalChartFlavours
        {
            // Returns the array last assigned, or the empty array set in the constructor, never
            // null unless the host assigns null.
            get
            { return m_AdditionalChartFlavours; }

            // Assigning a new array rebuilds the flavour buttons at once; changing elements of the
            // current array in place does not update the buttons.
            set
            { 
                // Must be stored before the rebuild, because UpdateAdditionalFlavourButtons reads
                // the field and not the value argument.
                m_AdditionalChartFlavours = value;
                UpdateAdditionalFlavourButtons();
            }
        }

        /// <summary>
        /// Properties that control the display of the peak and sub peak toolstrip
        /// buttons
        /// </summary>
        public bool PeakMarkerVisible
        {
            // Reads the button's checked state, which is the single store for peak marker
            // visibility.
            get
            { return m_PeaksButton.Checked; }

            // Updates the check and the background together so they stay in step; no
            // PeakMarkerVisibleChanged event is raised.
            set
            {
                m_PeaksButton.Checked = value;
                 // Swaps between the two shared bitmaps so the checked look does not depend on the
                 // system renderer.
                 m_PeaksButton.BackgroundImage = value ? m_bmpBackChecked : m_bmpBackUnchecked;
            }
        }

        /// <summary>
        /// Works the same way as PeakMarkerVisible, but for the sub-peak button.
        /// </summary>
        public bool SubPeakMarkerVisible
        {
            // Reads the sub-peak button's checked state, which is the single store for sub-peak
            // marker visibility.
            get
            { return m_SubPeaksButton.Checked; }

            // Sets check and background together and raises no SubPeakMarkerVisibleChanged event.
            set
            {
                m_SubPeaksButton.Checked = value;
                // Uses the same shared bitmaps as the other toggle buttons.
                m_SubPeaksButton.BackgroundImage = value ? m_bmpBackChecked : m_bmpBackUnchecked;
            }
        }

        #endregion

        #region Public Members
        /// <summary>
        /// Control implementing the annotation visibility state and edit state
        /// </summary>
        public bool AnnotationVisible
        {
            // Reflects the last Show or Hide stencil command or host assignment; it has no button
            // of its own.
            get { return m_bShowAnnotations; }
            // Only stores the flag, so the context menu offers the opposite command next time; no
            // AnnotationVisibleChanged event is raised.
            set { m_bShowAnnotations = value; }
        }

        /// <summary>
        /// Stencil editing state is kept in the annotations button's Checked property.
        /// </summary>
        public bool AnnotationEditing
        {
            // Reads the annotations button's checked state, which a left click flips in
            // OnButtonMouseUp.
            get { return m_AnnotationsButton.Checked; }
            // Setting it also swaps the background bitmap so the button looks pressed or released;
            // no EditAnnotations event is raised.
            set {
                // The Checked value written here is what the getter returns afterwards.
                m_AnnotationsButton.Checked = value;
                // Uses the same checked and unchecked bitmaps as the peak buttons.
                m_AnnotationsButton.BackgroundImage = value ? m_bmpBackChecked : m_bmpBackUnchecked;
            }

        }

        /// <summary>
        /// Pass-through to the undo button's visibility, which starts false.
        /// </summary>
        public bool UndoVisible
        {
            // Returns the undo button's Visible property as it currently stands.
            get { return m_UndoButton.Visible; }
            // Showing the button does not enable it; UndoEnabled must be set separately.
            set { m_UndoButton.Visible = value; }
        }

        /// <summary>
        /// While disabled, the button cannot be clicked, so UndoAnnotations is not raised.
        /// </summary>
        public bool UndoEnabled
        {
            // Returns the undo button's Enabled property as it currently stands.
            get { return m_UndoButton.Enabled; }
            // Passes the value straight to the undo button's Enabled property.
            set { m_UndoButton.Enabled = value; }
        }

        /// <summary>
        /// Pass-through to the redo button's visibility, which starts false.
        /// </summary>
        public bool RedoVisible
        {
            // Returns the redo button's Visible property as it currently stands.
            get { return m_RedoButton.Visible; }
            // Showing the button does not enable it; RedoEnabled must be set separately.
            set { m_RedoButton.Visible = value; }
        }

        /// <summary>
        /// While disabled, the redo button cannot raise RedoAnnotations.
        /// </summary>
        public bool RedoEnabled
        {
            // Returns the redo button's Enabled property as it currently stands.
            get { return m_RedoButton.Enabled; }
            // Passes the value straight to the redo button's Enabled property.
            set { m_RedoButton.Enabled = value; }
        }

        /// <summary>
        /// The host reads this after PeakMarkerFilterChanged; setting it raises nothing, but the
        /// next peak menu shows the new ticks.
        /// </summary>
        public PeakMarkerFilters PeakMarkerFilter
        {
            // Returns the peak filter flags as last set by the host or by a menu click.
            get { return m_peakMarkerFilter; }
            // Stores the flags only; the change shows up the next time the peak menu is built.
            set { m_peakMarkerFilter = value; }
        }

        /// <summary>
        /// The host reads this after SubPeakMarkerFilterChanged; setting it raises nothing.
        /// </summary>
        public SubPeakMarkerFilters SubPeakMarkerFilter
        {
            // Returns the sub-peak filter flags as last set by the host or by a menu click.
            get { return m_subPeakMarkerFilter; }
            // Stores the flags only; the change shows up the next time the sub-peak menu is built.
            set { m_subPeakMarkerFilter = value; }
        }

        /// <summary>
        /// Says whether the chart has peak data; false hides both peak buttons and their separator
        /// together.
        /// </summary>
        public bool PeakData
        {
            // Returns the stored flag, which starts true.
            get { return m_bPeakData; }
            // The flag is stored first, then copied onto three items so they always show or hide
            // as a group.
            set
            {
                // Stores the new peak data flag before it is applied to the buttons.
                m_bPeakData = value;
                // Only visibility changes here; the checked state of the peak buttons is kept
                // while they are hidden.
                m_PeaksButton.Visible = m_bPeakData;
                // The sub-peak button follows the same flag as the peak button.
                m_SubPeaksButton.Visible = m_bPeakData;
                // The separator is hidden with the buttons so no empty divider is left behind.
                m_PeakSeperator.Visible = m_bPeakData;
            }
        }

        /// <summary>
        /// Says whether the chart has stencil data; false hides the stencil button and its
        /// separator, but not undo or redo.
        /// </summary>
        public bool AnnotationData
        {
            // Returns the stored flag, which starts true.
            get { return m_bAnnotationData; }
            // Stores the flag first, then copies it onto the stencil button and its separator.
            set 
            {
                // Stores the new stencil data flag before it is applied to the items.
                m_bAnnotationData = value;
                // Only visibility changes here; the button's checked state is kept while it is
                // hidden.
                m_AnnotationsButton.Visible = m_bAnnotationData;
                // The separator is hidden with the button so no empty divider is left behind.
                m_AnnotationSeperator.Visible = m_bAnnotationData;
            }
        }
        #endregion
        #region Construct / Destruct
        /// <summary>
        /// Creates every item up front. Later code only shows, hides or retags them and never adds
        /// or removes items.
        /// </summary>
        public ChartToolStrip()
        {
            // Starts with an empty array so UpdateAdditionalFlavourButtons and the getter never
            // see null before the host assigns flavours.
            m_AdditionalChartFlavours           = new KeyValuePair<IChartDataSource, ChartFlavour>[0];

            #region button backgrounds
            // 20 by 20 bitmap filled with the system control colour, used as the unchecked
            // background.
            m_bmpBackUnchecked = new Bitmap(20, 20);
            // The Graphics object is disposed right after the fill, while the bitmap lives on as a
            // field.
            using (Graphics g = Graphics.FromImage(m_bmpBackUnchecked))
                g.FillRectangle(SystemBrushes.Control, 0, 0, 20, 20);

            // Checked background, filled with the fixed RGB colour below.
            m_bmpBackChecked = new Bitmap(20, 20);
            // The brush is not in a using block, so it is disposed by hand after the fill.
            Brush bkg = new SolidBrush(Color.FromArgb(153, 204, 255));
            // The Graphics object is disposed right after the fill, while the bitmap lives on as a
            // field.
            using (Graphics g = Graphics.FromImage(m_bmpBackChecked))
                g.FillRectangle(bkg, 0, 0, 20, 20);
            // Releases the brush now that both bitmaps are filled.
            bkg.Dispose();
            #endregion
            #region Create tool strip items

            // Custom host around a ComboBox; its Items keep a ChartItem list in step with the
            // combo's own items.
            m_AvailableCharts = new ToolStripChartComboBox();
            
            m_AnnotationSeperator = new ToolStripSeparator();
            m_PeaksButton = new ToolStripButton();
            m_PeakSeperator = new ToolStripSeparator();
            m_SubPeaksButton = new ToolStripButton();
            m_AnnotationsButton = new ToolStripButton();

            m_UndoButton = new ToolStripButton();
            m_RedoButton = new ToolStripButton();

            #endregion
            // Suspends layout while the many items are configured and added, then resumes once at
            // the end.
            this.SuspendLayout();

            // 
            // toolStrip2
            // 
            m_AnnotationSeperator.Alignment = ToolStripItemAlignment.Right;
            // Right-aligned items are laid out from the right edge in the order they are added to
            // Items.
            m_PeakSeperator.Alignment = ToolStripItemAlignment.Right;

            // The combo sits on the right like the buttons, leaving the left side for the position
            // label.
            m_AvailableCharts.Alignment = ToolStripItemAlignment.Right;
            // Leaves a small gap on the right and bottom of the combo.
            m_AvailableCharts.Margin = new Padding(0, 0, 1, 1);
            // Design name for the combo host.
            m_AvailableCharts.Name = "toolStripComboBoxCharts";
            // Starting width of 121; OnCollectionChanged may widen it later but never narrows it.
            m_AvailableCharts.Size = new System.Drawing.Size(121, 23);
            // The list is still empty here, so the guarded SelectedIndex setter ignores this
            // value.
            m_AvailableCharts.SelectedIndex = 0;
            // Forwards the combo's change to the outer SelectedIndexChanged event.
            m_AvailableCharts.SelectedIndexChanged += new System.EventHandler(OnListSelectedIndexChanged);
                  
            // Image-only button; the Text below shows as its tooltip.
            m_PeaksButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            // Peak button is right-aligned with the other buttons.
            m_PeaksButton.Alignment = ToolStripItemAlignment.Right;
            // Toggling is done by hand in OnButtonMouseUp; CheckOnClick would toggle on right
            // clicks as well and skip the background swap.
            m_PeaksButton.CheckOnClick = false;
            // Starts unchecked, so it gets the unchecked background.
            m_PeaksButton.BackgroundImage = m_bmpBackUnchecked;
            // Peak icon taken from the project resources.
            m_PeaksButton.Image = Resources.PeakIcon;
            // Magenta pixels in the icon are drawn as transparent.
            m_PeaksButton.ImageTransparentColor = Color.Magenta;
            // Small padding on the top and right, matching the other buttons.
            m_PeaksButton.Margin = new Padding(0, 1, 1, 0);
            // Design name for the peak button.
            m_PeaksButton.Name = "toolStripButtonPeakMarkers";
            // Same size as the other image buttons.
            m_PeaksButton.Size = new System.Drawing.Size(23, 20);
            // Tooltip text that also points to the right-click filter menu.
            m_PeaksButton.Text = "Show peak markers (right click for filters menu)";
            // Both mouse handlers are shared by every peak, sub-peak, stencil, undo and redo
            // button; down records the press and up acts on it.
            m_PeaksButton.MouseDown += new MouseEventHandler(OnButtonMouseDown);
            // MouseUp compares the release with the press recorded by MouseDown before acting.
            m_PeaksButton.MouseUp += new MouseEventHandler(OnButtonMouseUp);

            // Sub-peak button is set up the same way as the peak button.
            m_SubPeaksButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            // Right-aligned like the peak button.
            m_SubPeaksButton.Alignment = ToolStripItemAlignment.Right;
            // Toggling is done by hand in OnButtonMouseUp.
            m_SubPeaksButton.CheckOnClick = false;
            // Starts unchecked, so it gets the unchecked background.
            m_SubPeaksButton.BackgroundImage = m_bmpBackUnchecked;
            // Sub-peak icon taken from the project resources.
            m_SubPeaksButton.Image = Resources.SubPeakIcon;
            // Magenta pixels in the icon are drawn as transparent.
            m_SubPeaksButton.ImageTransparentColor = Color.Magenta;
            // Small padding on the top and right, matching the other buttons.
            m_SubPeaksButton.Margin = new Padding(0, 1, 1, 0);
            // Design name for the sub-peak button.
            m_SubPeaksButton.Name = "toolStripButtonSubPeaks";
            // Same size as the other image buttons.
            m_SubPeaksButton.Size = new System.Drawing.Size(23, 20);
            // Tooltip text that also points to the right-click filter menu.
            m_SubPeaksButton.Text = "Show sub-peak markers (right-click for filters menu)";
            // Shares the same press and release handlers as the peak button.
            m_SubPeaksButton.MouseDown += new MouseEventHandler(OnButtonMouseDown);
            // The release handler acts on the press recorded for this button.
            m_SubPeaksButton.MouseUp += new MouseEventHandler(OnButtonMouseUp);
            
            //
            // toolStripButtonAnnotations
            //
            m_AnnotationsButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            // Toggled by hand in OnButtonMouseUp; its right click opens the style and command menu
            // instead.
            m_AnnotationsButton.CheckOnClick = false;
            // Starts unchecked, so it gets the unchecked background.
            m_AnnotationsButton.BackgroundImage = m_bmpBackUnchecked;
            // Stencil icon taken from the project resources.
            m_AnnotationsButton.Image = Resources.AnnotationIcon;
            // Magenta pixels in the icon are drawn as transparent.
            m_AnnotationsButton.ImageTransparentColor = Color.Magenta;
            // Small padding on the top and right, matching the other buttons.
            m_AnnotationsButton.Margin = new Padding(0, 1, 1, 0);
            // Design name for the stencil button.
            m_AnnotationsButton.Name = "toolStripButtonAnnotations";
            // Same size as the other image buttons.
            m_AnnotationsButton.Size = new System.Drawing.Size(23, 20);
            // Tooltip text that also points to the right-click options.
            m_AnnotationsButton.Text = "Edit stencils (right click for options)";
            // Shares the press handler with the other toggle buttons.
            m_AnnotationsButton.MouseDown +=new MouseEventHandler(OnButtonMouseDown);
            // Shares the release handler with the other toggle buttons.
            m_AnnotationsButton.MouseUp += new MouseEventHandler(OnButtonMouseUp);
            // Right-aligned like the other buttons.
            m_AnnotationsButton.Alignment = ToolStripItemAlignment.Right;

            //
            // toolStripButtonUndo
            //
            m_UndoButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            // Undo is a plain push button; OnButtonMouseUp skips the toggle for it and only raises
            // UndoAnnotations.
            m_UndoButton.CheckOnClick = false;
            // Uses the unchecked background, which never changes for this button.
            m_UndoButton.BackgroundImage = m_bmpBackUnchecked;
            // Undo icon taken from the project resources.
            m_UndoButton.Image = Resources.UndoActive;
            // Magenta pixels in the icon are drawn as transparent.
            m_UndoButton.ImageTransparentColor = Color.Magenta;
            // Small padding on the top and right, matching the other buttons.
            m_UndoButton.Margin = new Padding(0, 1, 1, 0);
            // Design name for the undo button.
            m_UndoButton.Name = "toolStripButtonUndo";
            // Same size as the other image buttons.
            m_UndoButton.Size = new System.Drawing.Size(23, 20);
            // Text shown as the tooltip.
            m_UndoButton.Text = "Undo";
            // Shares the press handler with the other buttons.
            m_UndoButton.MouseDown += new MouseEventHandler(OnButtonMouseDown);
            // Shares the release handler with the other buttons.
            m_UndoButton.MouseUp += new MouseEventHandler(OnButtonMouseUp);
            // Stays disabled until the host sets UndoEnabled.
            m_UndoButton.Enabled = false;
            // Stays hidden until the host sets UndoVisible.
            m_UndoButton.Visible = false;
            // Right-aligned like the other buttons.
            m_UndoButton.Alignment = ToolStripItemAlignment.Right;

            //
            // toolStripButtonRedo
            //
            m_RedoButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            // Redo follows the same push-button rules as undo and raises RedoAnnotations.
            m_RedoButton.CheckOnClick = false;
            // Uses the unchecked background, which never changes for this button.
            m_RedoButton.BackgroundImage = m_bmpBackUnchecked;
            // Redo icon taken from the project resources.
            m_RedoButton.Image = Resources.RedoActive;
            // Magenta pixels in the icon are drawn as transparent.
            m_RedoButton.ImageTransparentColor = Color.Magenta;
            // Small padding on the top and right, matching the other buttons.
            m_RedoButton.Margin = new Padding(0, 1, 1, 0);
            // Design name for the redo button.
            m_RedoButton.Name = "toolStripButtonRedo";
            // Same size as the other image buttons.
            m_RedoButton.Size = new System.Drawing.Size(23, 20);
            // Text shown as the tooltip.
            m_RedoButton.Text = "Redo";
            // Shares the press handler with the other buttons.
            m_RedoButton.MouseDown += new MouseEventHandler(OnButtonMouseDown);
            // Shares the release handler with the other buttons.
            m_RedoButton.MouseUp += new MouseEventHandler(OnButtonMouseUp);
            // Stays disabled until the host sets RedoEnabled.
            m_RedoButton.Enabled = false;
            // Stays hidden until the host sets RedoVisible.
            m_RedoButton.Visible = false;
            // Right-aligned like the other buttons.
            m_RedoButton.Alignment = ToolStripItemAlignment.Right;

            // 
            // toolStripButtonChartFlavours
            // 
            m_ChartFlavourButtons = new ToolStripButton[MAXIMUM_ADDITIONAL_FLAVOURS];
            // Each pool button starts hidden and untagged; UpdateAdditionalFlavourButtons later
            // gives it a caption, image, transparent colour and a data source and flavour pair as
            // Tag.
            for ( int iButton = 0 ; iButton < MAXIMUM_ADDITIONAL_FLAVOURS ; ++iButton )
            {
                // Creates one pool button; none are added later.
                m_ChartFlavourButtons[iButton]              = new ToolStripButton();
                // Hidden until a flavour is assigned to it.
                m_ChartFlavourButtons[iButton].Visible      = false;
                // Right-aligned like the other buttons.
                m_ChartFlavourButtons[iButton].Alignment    = ToolStripItemAlignment.Right;
                // Numbered placeholder tooltip, replaced by the flavour caption once a flavour is
                // assigned.
                m_ChartFlavourButtons[iButton].ToolTipText  = "Additional Chart " + iButton;
                // Default icon, also used later when a flavour has no toolbar bitmap.
                m_ChartFlavourButtons[iButton].Image        = Resources.ShowSpectrum;
                // Starting transparent key, replaced by the flavour's own colour when the button
                // is assigned.
                m_ChartFlavourButtons[iButton].ImageTransparentColor    = Color.FromArgb( 255, 0, 220 );
                // Image-only button.
                m_ChartFlavourButtons[iButton].DisplayStyle = ToolStripItemDisplayStyle.Image;
                // Every pool button starts unchecked.
                m_ChartFlavourButtons[iButton].CheckState   = CheckState.Unchecked;
                // Click flips Checked by hand; the CheckedChanged handler then reports display or
                // hiding, so the two handlers work as a pair.
                m_ChartFlavourButtons[iButton].Click        += new EventHandler(ChartFlavourButtonclick);
                // Any change to Checked, from a click or from UpdateAdditionalFlavourButtons,
                // raises the display or hide event.
                m_ChartFlavourButtons[iButton].CheckedChanged += new EventHandler(ChartFlavourButtonCheckedChanged);
            }

            //
            // m_ChartFlavourSeperator
            //
            m_ChartFlavourSeperator = new ToolStripSeparator();
            // Right-aligned divider before the flavour buttons; it is visible only while at least
            // one flavour button is in use.
            m_ChartFlavourSeperator.Alignment = ToolStripItemAlignment.Right;

            //
            // currentPositionIndicator
            //

            currentPositionIndicator = new ToolStripSplitLabel();
            // Left-aligned, so it sits apart from the right-aligned group.
            currentPositionIndicator.Alignment = ToolStripItemAlignment.Left;
            // Fixed size of 200 by 30.
            currentPositionIndicator.Size = new System.Drawing.Size(200, 30);
            // Never moves into the overflow menu when the strip is narrow.
            currentPositionIndicator.Overflow = ToolStripItemOverflow.Never;

            // 
            // this
            //
            this.AllowMerge = false;
            // Lets the right-aligned items spill into the overflow drop-down when the strip is too
            // narrow.
            this.CanOverflow = true;
            // No grip is drawn, so the strip cannot be dragged by the user.
            this.GripStyle = ToolStripGripStyle.Hidden;
            // The order below decides the on-screen order; among right-aligned items the combo is
            // added first, so it is placed nearest the right edge and later items stack to its
            // left.
            Items.Add(currentPositionIndicator);        // status item
            // Chart selection combo, placed nearest the right edge.
            Items.Add(m_AvailableCharts);
            // Divider placed before the flavour buttons.
            Items.Add(m_ChartFlavourSeperator);
            // Flavour buttons follow in pool order, including the ones still hidden.
            for( int iButton = 0 ; iButton < MAXIMUM_ADDITIONAL_FLAVOURS ; ++iButton )
                Items.Add( m_ChartFlavourButtons[iButton] );
            // Divider that AnnotationData shows and hides.
            Items.Add(m_AnnotationSeperator);
            // Redo, then undo, then the stencil button.
            Items.Add(m_RedoButton);
            // Undo button, hidden until the host shows it.
            Items.Add(m_UndoButton);
            // Stencil edit button.
            Items.Add(m_AnnotationsButton);            
            // Divider that PeakData shows and hides.
            Items.Add(m_PeakSeperator);
            // Sub-peak button, then peak button, added last.
            Items.Add(m_SubPeaksButton);
            // Peak button, added last among the right-aligned items.
            Items.Add(m_PeaksButton);
            // Lays items out horizontally and sends any that do not fit to the overflow menu.
            LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
            // Sits at the top-left of its parent.
            Location = new System.Drawing.Point(0, 0);
            // Design name for the strip.
            Name = "toolStrip1";
            // Uses the system control colour, like the unchecked background bitmap.
            BackColor = SystemColors.Control;
            // Draws with the system renderer.
            RenderMode = ToolStripRenderMode.System;
            // Starting size of 600 by 30.
            Size = new System.Drawing.Size(600, 30);
            // Stretches to the full width of its container.
            Stretch = true;
            // First in tab order.
            TabIndex = 0;
            // Design text for the strip.
            Text = "toolStrip1";
            // Resumes layout without an immediate pass, then runs one explicit layout with all
            // items in place.
            this.ResumeLayout(false);
            // Runs the single layout pass now that every item has been added.
            this.PerformLayout();

        }

        /// <summary>
        /// Raised for flavour buttons only. Tag must already hold a data source and flavour pair,
        /// which UpdateAdditionalFlavourButtons sets before a button becomes visible; a button that
        /// never had one would fail the unboxing cast.
        /// </summary>
        void ChartFlavourButtonCheckedChanged(object sender, EventArgs e)
        {
            // Only flavour buttons are wired to this handler, so the cast holds.
            ToolStripButton btn = (ToolStripButton)sender;
            // Reads the data source and flavour pair stored on the button.
            KeyValuePair<IChartDataSource, ChartFlavour> pair = (KeyValuePair<IChartDataSource, ChartFlavour>)btn.Tag;

            // Checked means the extra chart should be displayed; unchecked means it should be
            // hidden.
            if ( btn.Checked )
            {
                // Sends the stored pair so the host can add that chart.
                if ( AdditionalChartDisplayed != null )
                    AdditionalChartDisplayed( this, new PointSourceEventArgs( pair.Key, pair.Value ) );
            }
            else
            {
                // Sends the same pair so the host can remove that chart.
                if ( AdditionalChartHidden != null )
                    AdditionalChartHidden( this, new PointSourceEventArgs( pair.Key, pair.Value ) );
            }
        }

        /// <summary>
        /// Flavour buttons do not set CheckOnClick, so the click flips Checked here, which fires
        /// ChartFlavourButtonCheckedChanged.
        /// </summary>
        void ChartFlavourButtonclick(object sender, EventArgs e)
        {
            // Only flavour buttons are wired to this handler, so the cast holds.
            ToolStripButton btn = (ToolStripButton)sender;
            // Flipping Checked fires ChartFlavourButtonCheckedChanged, which raises the display or
            // hide event.
            btn.Checked = !btn.Checked;
        }

        /// <summary>
        /// Releases the two shared background bitmaps and sets the fields to null so a second call
        /// does nothing, then lets the base class dispose the items.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Bitmaps are released only on an explicit dispose, not from finalization.
            if (disposing)
            {

                // Releases the checked background bitmap if it still exists.
                if (m_bmpBackChecked != null)
                    m_bmpBackChecked.Dispose();
                // Releases the unchecked background bitmap if it still exists.
                if (m_bmpBackUnchecked != null)
                    m_bmpBackUnchecked.Dispose();
                // Nulling both fields stops a repeated dispose from touching them again.
                m_bmpBackChecked        = null;
                m_bmpBackUnchecked      = null;
            }
            // The base class then disposes the tool strip and its items.
            base.Dispose(disposing);
        }
        #endregion

        #region Public Members

        /// <summary>
        /// Control allowing selection of charts and checking against current state
        /// </summary>
        public int ListItemsCount
        {
            // Counts the collection's internal ChartItem list through enumeration; it stays equal
            // to the combo's item count because every change goes to both.
            get { return m_AvailableCharts.Items.Count(); }
        }
        /// <summary>
        /// The setter ignores values outside the current item range, so -1 cannot be used to clear
        /// the selection.
        /// </summary>
        public int ListSelectedIndex
        {
            // Returns the combo's selected index, or -1 when nothing is selected.
            get { return m_AvailableCharts.SelectedIndex; }
            // Passes through the host's range check before reaching the combo.
            set { m_AvailableCharts.SelectedIndex = value; }
        }
        /// <summary>
        /// Shows or hides the chart selection combo.
        /// </summary>
        public bool ShowChartList
        {
            // Returns the combo host's Visible property.
            get { return m_AvailableCharts.Visible; }
            // Passes the value straight to the combo host.
            set { m_AvailableCharts.Visible = value; }
        }

        /// <summary>
        /// Returns null when nothing is selected; otherwise the ChartItem at the selected index,
        /// read from the parallel list.
        /// </summary>
        public object ListSelectedItem
        {
            // Reads the selection from the parallel list rather than from the combo's own items.
            get 
            {
                // Guards the -1 case before ElementAt, which would throw for a negative index.
                if (m_AvailableCharts.SelectedIndex < 0) return null;
                // Index positions match because ChartItemCollection adds to and clears the list
                // and the combo together.
                object o = m_AvailableCharts.Items.ElementAt(m_AvailableCharts.SelectedIndex);
                // Returned as an object; callers cast it to ChartItem.
                return o;
            }
        }
        /// <summary>
        /// Clears the items from the chart list view
        /// </summary>
        public void ClearListItems()
        {
            // Clears the list and the combo together and raises CollectionChanged, which keeps the
            // current combo width because it never shrinks.
            m_AvailableCharts.Items.Clear();
        }

        /// <summary>
        /// Adds a range of chart list items to the chart selection list view
        /// </summary>
        /// <param name="arrItems"></param>
        public void AddItemRange(ChartItem[] arrItems)
        {
            // Adds to both stores and raises CollectionChanged once for the whole range, which may
            // widen the combo.
            m_AvailableCharts.Items.AddRange(arrItems);
        }

        /// <summary>
        /// Relays the host's index change as this strip's SelectedIndexChanged with null arguments;
        /// handler exceptions are traced and not thrown back to the combo.
        /// </summary>
        private void OnListSelectedIndexChanged(object sender, EventArgs e)
        {
            // Guards the handler call so a failure is traced instead of propagating.
            try
            {
                // Raised only when a handler is attached, with null arguments.
                if (SelectedIndexChanged != null)
                    SelectedIndexChanged(this, null);
            }
            catch (Exception ex)
            {
                // Logs the exception through the tracer.
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Assigns flavours to pool buttons in array order, up to MAXIMUM_ADDITIONAL_FLAVOURS. For
        /// example, 8 flavours fill all 6 buttons and the last 2 are not shown, 2 flavours fill
        /// buttons 0 and 1 and hide 2 to 5, and 0 flavours hide every button and the separator.
        /// </summary>
        private void UpdateAdditionalFlavourButtons()
        {
            // Counts the buttons filled so far; it rises in step with iFlavour.
            int             iNumButtonsInUse        = 0;
            // Math.Min keeps the loop within both the pool and the array.
            for ( int iFlavour = 0 ; iFlavour < Math.Min( MAXIMUM_ADDITIONAL_FLAVOURS, m_AdditionalChartFlavours.Length ) ; ++iFlavour )
            {
                // The button becomes visible as soon as it gets a flavour.
                m_ChartFlavourButtons[iNumButtonsInUse].Visible                     = true;
                // The flavour caption replaces the placeholder tooltip.
                m_ChartFlavourButtons[iNumButtonsInUse].ToolTipText                 = m_AdditionalChartFlavours[iFlavour].Value.sCaption;
                // Stores the whole pair so the CheckedChanged handler can report it later.
                m_ChartFlavourButtons[iNumButtonsInUse].Tag                         = m_AdditionalChartFlavours[iFlavour];
                // A flavour without a toolbar bitmap falls back to the default icon, so a button
                // never keeps the previous flavour's image.
                if (m_AdditionalChartFlavours[iFlavour].Value.bmpToolbar != null)
                    m_ChartFlavourButtons[iNumButtonsInUse].Image                   = m_AdditionalChartFlavours[iFlavour].Value.bmpToolbar;
                else
                    m_ChartFlavourButtons[iNumButtonsInUse].Image                   = Resources.ShowSpectrum;
                // The transparent key comes from the flavour, replacing the one set in the
                // constructor.
                m_ChartFlavourButtons[iNumButtonsInUse].ImageTransparentColor       = m_AdditionalChartFlavours[iFlavour].Value.ToolBarButtonTransparentColor;
                // Moves on to the next pool button.
                ++iNumButtonsInUse;
            }

            // Unused buttons are hidden and unchecked. Unchecking one that was checked fires
            // CheckedChanged and so raises AdditionalChartHidden with the pair still in its Tag.
            for( int iButton = iNumButtonsInUse; iButton < MAXIMUM_ADDITIONAL_FLAVOURS ; ++iButton )
            {
                // Hides the unused button.
                m_ChartFlavourButtons[iButton].Visible      = false;
                // Clears its check so it starts unchecked if it is used again.
                m_ChartFlavourButtons[iButton].Checked      = false;
            }
            // The separator shows only when at least one flavour button is in use.
            m_ChartFlavourSeperator.Visible = ( iNumButtonsInUse > 0);
        }
        #endregion

        #region non-public members

        /// <summary>
        /// Style ticked in the stencil menu and set by OnAnnotationStyleSelected; starts as the
        /// enum's default value.
        /// </summary>
        public AnnotationStyle NextAnnotationStyle{ get; set; }
        /// <summary>
        /// Raised with null arguments after a style is picked from the stencil menu.
        /// </summary>
        public event EventHandler AnnotationStyleSelected;
        /// <summary>
        /// Counts set bits across all 32 positions. The menus list only enum values with exactly
        /// one bit, so 0 gives 0 and is skipped, 4 gives 1 and is listed, and a combined value such
        /// as 6 gives 2 and is skipped.
        /// </summary>
        private int CountBits(uint ui)
        {
            // Running total of set bits.
            int count = 0;
            // Single-bit mask that moves left one place each pass.
            uint test = 1;
            // Checks every one of the 32 bit positions.
            for (int i = 0; i < 32; i++)
            {
                // Adds one when the masked bit is set.
                if ((ui & test) != 0) count++;
                // Moves the mask to the next bit.
                test <<= 1;
            }
            // Returns the number of set bits.
            return count;
        }

        /// <summary>
        /// Acts only when the release is on the same button, with the same mouse button, within 3
        /// pixels on each axis of the press. A press at (5,5) released at (7,6) counts as a click;
        /// a release at (7,9) does not, because Y moved 4. The recorded press is cleared at the end
        /// either way.
        /// </summary>
        private void OnButtonMouseUp(object sender, MouseEventArgs e)
        {
            // Any exception from event handlers or menu building is traced rather than propagated.
            try
            {
                // m_cButton is null if no press was recorded, so a release without a matching
                // press fails this test.
                if (m_cButton == (ToolStripButton)sender && m_button == e.Button)
                {
                    // Horizontal movement must stay under 3 pixels.
                    if (Math.Abs(e.Location.X - m_pt.X) < 3)
                    {
                        // Vertical movement must also stay under 3 pixels.
                        if (Math.Abs(e.Location.Y - m_pt.Y) < 3)
                        {
                            // Left click flips the toggle state and raises the button's event.
                            if (e.Button == MouseButtons.Left)
                            {
                                // Undo and redo are push buttons and keep their state.
                                if (m_cButton != m_UndoButton && m_cButton != m_RedoButton)
                                {
                                    // Flips the toggle by hand because CheckOnClick is false.
                                    m_cButton.Checked = !m_cButton.Checked;
                                    // Swaps the background so it matches the new state.
                                    m_cButton.BackgroundImage = m_cButton.Checked ? m_bmpBackChecked : m_bmpBackUnchecked;
                                }
                                // The toggle has already happened here, so handlers read the new
                                // state through PeakMarkerVisible, SubPeakMarkerVisible or
                                // AnnotationEditing.
                                if (m_cButton == m_PeaksButton && this.PeakMarkerVisibleChanged != null)
                                    PeakMarkerVisibleChanged(this, null);
                                else if (m_cButton == m_SubPeaksButton && SubPeakMarkerVisibleChanged != null)
                                    SubPeakMarkerVisibleChanged(this, null);
                                else if (m_cButton == m_AnnotationsButton)
                                {
                                    // Raised only when a handler is attached.
                                    if (EditAnnotations != null)
                                    {
                                        // Handlers can read the new editing state through
                                        // AnnotationEditing.
                                        EditAnnotations(this, null);
                                    }
                                }
                                else if (m_cButton == m_UndoButton && UndoAnnotations != null) 
                                    UndoAnnotations(this, null);
                                else if (m_cButton == m_RedoButton && RedoAnnotations != null)
                                    RedoAnnotations(this, null);
                            }
                            else if (e.Button == MouseButtons.Right)
                            {
                                // n tracks the index of the next menu item. Items are read back by
                                // index, so n must be increased for every item added, separators
                                // included.
                                int n = 0;
                                // A new context menu is built on each right click.
                                ContextMenuStrip menu = new ContextMenuStrip();
                                // Peak menu: one tick item per single-bit filter flag, then an
                                // optional Regions submenu.
                                if (m_cButton == m_PeaksButton)
                                {
                                    // All values of the peak filter enum, in the order GetValues
                                    // returns them.
                                    PeakMarkerFilters[] arr = (PeakMarkerFilters[])Enum.GetValues(typeof(PeakMarkerFilters));
                                    // Assumes the localized names come back in the same order as
                                    // GetValues, because arrNames[i] labels arr[i].
                                    string[] arrNames = Localization.AllEnumStrings(typeof(PeakMarkerFilters));
                                    // Visits each enum value once.
                                    for (int i = 0; i < arr.Length; i++)
                                    {
                                        // Skips values that are not exactly one bit, such as none
                                        // or combined values.
                                        if (CountBits((uint)arr[i]) != 1) continue;
                                        // Adds one menu item for this single-bit flag.
                                        menu.Items.Add(arrNames[i], null, new EventHandler(OnPeakMarkerFilterSelected));
                                        ((ToolStripMenuItem)menu.Items[n]).Checked = ((m_peakMarkerFilter & arr[i]) != 0);
                                        // The flag stored in Tag is what
                                        // OnPeakMarkerFilterSelected sets or clears.
                                        menu.Items[n++].Tag = arr[i];
                                    }

                                    //
                                    // now add the regions of interest part
                                    //
                                    Dictionary<string, bool> dRegions = null;
                                    // Asks the host for the current region names and flags.
                                    if ( GetRegionsOfInterest != null )
                                       dRegions = GetRegionsOfInterest( this, new EventArgs() );

                                    // With no handler, or a null result, the Regions submenu is
                                    // left out.
                                    if ( dRegions != null )
                                    {
                                        // Parent item that holds the region entries.
                                        ToolStripMenuItem   regionItem  = (ToolStripMenuItem)menu.Items.Add( "Regions" );

                                        // Copies and sorts the names so the submenu is
                                        // alphabetical, whatever the dictionary order.
                                        List<string>    sortedNames = new List<string>( dRegions.Keys );
                                        // Sorts the region names alphabetically.
                                        sortedNames.Sort();
                                        
                                        // One entry per region name.
                                        foreach( string sRegionName in sortedNames )
                                        {
                                           // Adds the region as a submenu entry.
                                           ToolStripMenuItem    newItem = (ToolStripMenuItem)regionItem.DropDownItems.Add( sRegionName, null, OnRegionFilterSelected );
                                           // Each region entry keeps the dictionary as it was when
                                           // the menu was built; OnRegionFilterSelected compares
                                           // it with a fresh one.
                                           newItem.Tag        = dRegions;
                                           // Ticked when the region is currently shown.
                                           newItem.Checked    = dRegions[sRegionName];
                                        }

                                        // Separator between the region entries and the all-regions
                                        // commands.
                                        regionItem.DropDownItems.Add( new ToolStripSeparator() );
                                        // Turns every region on at once.
                                        regionItem.DropDownItems.Add( Localization.LocalizeString( MsgIds.ShowAllRegions ), null, OnShowAllRegionsClick );
                                        // Turns every region off at once.
                                        regionItem.DropDownItems.Add( Localization.LocalizeString( MsgIds.HideAllRegions ), null, OnHideAllRegionsClick );
                                    }
                                }
                                else if (m_cButton == m_SubPeaksButton)
                                {
                                    // Sub-peak menu: flags with values below 1024 come first, then
                                    // a separator, then single-bit flags at 1024 or above.
                                    SubPeakMarkerFilters[] arr = (SubPeakMarkerFilters[])Enum.GetValues(typeof(SubPeakMarkerFilters));
                                    // Assumes the names line up with the GetValues order.
                                    string[] arrNames = Localization.AllEnumStrings(typeof(SubPeakMarkerFilters));
                                    // First pass over the enum values.
                                    for (int i = 0; i < arr.Length; i++)
                                    {
                                        // Values at or above 1024 are left for the second group.
                                        if ((int)arr[i] >= 1024) continue;
                                        // Only single-bit values are listed.
                                        if (CountBits((uint)arr[i]) != 1) continue;
                                        // Adds one menu item for this flag.
                                        menu.Items.Add(arrNames[i], null, new EventHandler(OnSubPeakMarkerFilterSelected));
                                        ((ToolStripMenuItem)menu.Items[n]).Checked = ((m_subPeakMarkerFilter & arr[i]) != 0);
                                        // The flag stored in Tag is what
                                        // OnSubPeakMarkerFilterSelected sets or clears.
                                        menu.Items[n++].Tag = arr[i];
                                    }
                                    // Separator between the two groups.
                                    menu.Items.Add(new ToolStripSeparator());
                                    // Keeps n level with Items.Count after the separator.
                                    n++;        // we've already added one!
                                    // Second pass over the same values.
                                    for (int i = 0; i < arr.Length; i++)
                                    {
                                        // Only values of 1024 and above are taken here.
                                        if ((int)arr[i] < 1024) continue;
                                        // Only single-bit values are listed.
                                        if (CountBits((uint)arr[i]) != 1) continue;
                                        // Adds one menu item for this flag.
                                        menu.Items.Add(arrNames[i], null, new EventHandler(OnSubPeakMarkerFilterSelected));
                                        ((ToolStripMenuItem)menu.Items[n]).Checked = ((m_subPeakMarkerFilter & arr[i]) != 0);
                                        // Tagged in the same way as the first group.
                                        menu.Items[n++].Tag = arr[i];
                                    }
                                }
                                else if (m_cButton == m_AnnotationsButton)
                                {
                                    // Stencil menu: style entries, then load, save and a show or
                                    // hide command.
                                    List<string> style_names = new List<string>(Localization.AllEnumStrings(typeof(AnnotationStyle)));
                                    // The last localized style name is dropped, so the final enum
                                    // value is never offered.
                                    style_names.RemoveAt(style_names.Count - 1);
                                    // One menu entry per remaining style name.
                                    for (int n1 = 0; n1 < style_names.Count; n1++)
                                    {
                                        // Adds one entry for this style.
                                        menu.Items.Add(style_names[n1], null, new EventHandler(OnAnnotationStyleSelected));
                                        ((ToolStripMenuItem)menu.Items[n]).Checked = (int)NextAnnotationStyle == n1;
                                        // Tags the entry with the style whose value equals its
                                        // position, which assumes styles are numbered 0, 1, 2 and
                                        // so on in name order.
                                        menu.Items[n++].Tag = (AnnotationStyle)n1;
                                    }
                                    // Separator between the styles and the commands.
                                    menu.Items.Add(new ToolStripSeparator());
                                    // Keeps n level with Items.Count.
                                    n++;        // we've already added one!
                                    // Command that raises LoadAnnotationTemplate.
                                    menu.Items.Add(Localization.LocalizeString(MsgIds.LoadStencil), null, new EventHandler(OnAnnotationCommandSelected));
                                    // Tags the load entry with its command.
                                    menu.Items[n++].Tag = AnnotationCommands.Load;
                                    // Command that raises SaveAnnotationTemplate.
                                    menu.Items.Add(Localization.LocalizeString(MsgIds.SaveStencil), null, new EventHandler(OnAnnotationCommandSelected));
                                    // Tags the save entry with its command.
                                    menu.Items[n++].Tag = AnnotationCommands.Save;
                                    // Offers only the opposite of the current visibility, so
                                    // exactly one of Hide or Show appears.
                                    if (m_bShowAnnotations)
                                    {
                                        // Stencils are shown, so the hide command is offered.
                                        menu.Items.Add(Localization.LocalizeString(MsgIds.HideStencil), null, new EventHandler(OnAnnotationCommandSelected));
                                        // Tags the hide entry with its command.
                                        menu.Items[n++].Tag = AnnotationCommands.Hide;
                                    }
                                    else
                                    {
                                        // Stencils are hidden, so the show command is offered.
                                        menu.Items.Add(Localization.LocalizeString(MsgIds.ShowStencil), null, new EventHandler(OnAnnotationCommandSelected));
                                        // Tags the show entry with its command.
                                        menu.Items[n++].Tag = AnnotationCommands.Show;
                                    }
                                }
                                // The undo and redo buttons add no items, so no menu opens for
                                // them.
                                if (menu.Items.Count > 0)
                                {
                                    // The strip's top-left in screen coordinates plus the button's
                                    // left and bottom edges puts the menu just under the button;
                                    // this needs Parent to be non-null.
                                    Point pt = Parent.PointToScreen(Location);
                                    // Adds the button's left edge within the strip.
                                    pt.X += m_cButton.Bounds.Left;
                                    // Adds the button's bottom edge so the menu opens below it.
                                    pt.Y += m_cButton.Bounds.Bottom;
                                    // Opens the menu at the computed screen point.
                                    menu.Show(pt);
                                }
                            }
                        }
                    }
                }
                // Clears the recorded press so the next release must follow a new press.
                m_cButton = null;
                // Resets the recorded press location.
                m_pt = new Point();
                // Resets the recorded mouse button.
                m_button = MouseButtons.None;
            }
            catch (Exception ex)
            {
                // Logs the exception through the tracer.
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Records which button was pressed, where and with which mouse button, for OnButtonMouseUp
        /// to compare against; any error here is swallowed.
        /// </summary>
        private void OnButtonMouseDown(object sender, MouseEventArgs e)
        {
            // The cast is the only step here that can throw.
            try
            {
                // The pressed button, compared on release.
                m_cButton = (ToolStripButton)sender;
                // Press location, compared on release.
                m_pt = e.Location;
                // Mouse button used for the press.
                m_button = e.Button;
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// The item's Checked value is the state from when the menu was built, so a ticked item
        /// clears its bit and an unticked one sets it. For example, a filter of A|B with B clicked
        /// becomes A.
        /// </summary>
        private void OnPeakMarkerFilterSelected(object sender, EventArgs e)
        {
            // Exceptions are traced rather than propagated.
            try
            {
                // The flag stored when the menu was built.
                PeakMarkerFilters val = (PeakMarkerFilters)((ToolStripMenuItem)sender).Tag;
                // Ticked means the flag is on, so it is cleared; otherwise it is set.
                if (((ToolStripMenuItem)sender).Checked)
                    m_peakMarkerFilter &= ~val;
                else
                    m_peakMarkerFilter |= val;
                // Raised after the field changes, so the host reads the new value through
                // PeakMarkerFilter.
                if (PeakMarkerFilterChanged != null)
                    PeakMarkerFilterChanged(this, null);
            }
            catch (Exception ex)
            {
                // Logs the exception through the tracer.
                Tracer.Exception(ex);
            }
        }


        /// <summary>
        /// Fetches the current regions and sets every flag to true in that same dictionary, then
        /// passes it in the change event; nothing happens if no dictionary comes back.
        /// </summary>
        private void OnShowAllRegionsClick(object sender, EventArgs e)
        {
            // Exceptions are traced rather than propagated.
            try
            {
                // Stays null when no handler supplies regions.
                Dictionary<string, bool>    dRegions = null;
                // Fetches a fresh dictionary rather than the one stored when the menu was built.
                if ( GetRegionsOfInterest != null )
                    dRegions = GetRegionsOfInterest( this, new EventArgs() );

                // Nothing is changed or raised without a dictionary.
                if ( dRegions != null )
                {
                    // Copies the keys first, because changing values while enumerating the
                    // dictionary's key collection would throw.
                    List<string>    lKeys = new List<string>( dRegions.Keys );
                    // Visits every region.
                    for( int i = 0 ; i < lKeys.Count ; ++i )
                    {
                        // Turns this region on.
                        dRegions[lKeys[i]] = true;
                    }

                    // Passes the updated dictionary to the host.
                    if ( RegionOfInterestFilterChanged != null )
                        RegionOfInterestFilterChanged( this, new RegionOfInterestFilterChangedEventArgs( dRegions ) );
                }

            }
            catch ( Exception ex )
            {
                // Logs the exception through the tracer.
                Tracer.Exception( ex );
            }
        }

        /// <summary>
        /// Same as OnShowAllRegionsClick, but sets every flag to false.
        /// </summary>
        private void OnHideAllRegionsClick(object sender, EventArgs e)
        {
            // Exceptions are traced rather than propagated.
            try
            {
                // Stays null when no handler supplies regions.
                Dictionary<string, bool>    dRegions = null;
                // Fetches a fresh dictionary.
                if ( GetRegionsOfInterest != null )
                    dRegions = GetRegionsOfInterest( this, new EventArgs() );

                // Nothing is changed or raised without a dictionary.
                if ( dRegions != null )
                {
                    // Keys are copied before values are written, for the same reason as above.
                    List<string>    lKeys = new List<string>( dRegions.Keys );
                    // Visits every region.
                    for( int i = 0 ; i < lKeys.Count ; ++i )
                    {
                        // Turns this region off.
                        dRegions[lKeys[i]] = false;
                    }

                    // Passes the updated dictionary to the host.
                    if ( RegionOfInterestFilterChanged != null )
                        RegionOfInterestFilterChanged( this, new RegionOfInterestFilterChangedEventArgs( dRegions ) );
                }

            }
            catch ( Exception ex )
            {
                // Logs the exception through the tracer.
                Tracer.Exception( ex );
            }
        }

        /// <summary>
        /// Combines a fresh region dictionary with the one stored when the menu was built: the
        /// clicked region gets the opposite of its tick, other regions present then get their
        /// stored value, and regions added since keep their current value.
        /// </summary>
        private void OnRegionFilterSelected(object sender, EventArgs e)
        {
            // Exceptions are traced rather than propagated.
            try
            {
                // The clicked region entry.
                ToolStripMenuItem           menu    = (ToolStripMenuItem)sender;
                // Dictionary saved in Tag when the menu was built.
                Dictionary<string, bool>    dItems  = (Dictionary<string, bool>)menu.Tag;

                // Stays null when no handler supplies regions.
                Dictionary<string, bool>    dRegions = null;
                // Fetches a fresh dictionary to update.
                if ( GetRegionsOfInterest != null )
                    dRegions = GetRegionsOfInterest( this, new EventArgs() );
                
                // Nothing is changed or raised without a fresh dictionary.
                if ( dRegions != null )
                {
                    // Keys are copied because values are written inside the loop.
                    List<string>    lKeys = new List<string>( dRegions.Keys );
                    // Visits every region in the fresh dictionary.
                    for( int i = 0 ; i < lKeys.Count ; ++i )
                    {
                        // The entry is matched by its text, which is the region name it was added
                        // with.
                        if ( dItems.ContainsKey(lKeys[i]) )
                            dRegions[lKeys[i]] = lKeys[i] == menu.Text ? !menu.Checked : dItems[lKeys[i]];
                    }

                    // Raises the change with the updated fresh dictionary.
                    if ( RegionOfInterestFilterChanged != null )
                        RegionOfInterestFilterChanged( this, new RegionOfInterestFilterChangedEventArgs( dRegions ) );
                }
            }
            catch (Exception ex)
            {
                // Logs the exception through the tracer.
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Same set-or-clear rule as the peak filter, applied to m_subPeakMarkerFilter.
        /// </summary>
        private void OnSubPeakMarkerFilterSelected(object sender, EventArgs e)
        {
            // Exceptions are traced rather than propagated.
            try
            {
                // The flag stored in Tag when the menu was built.
                SubPeakMarkerFilters val = (SubPeakMarkerFilters)((ToolStripMenuItem)sender).Tag;
                // Ticked means the flag is on, so it is cleared; otherwise it is set.
                if (((ToolStripMenuItem)sender).Checked)
                    m_subPeakMarkerFilter &= ~val;
                else
                    m_subPeakMarkerFilter |= val;
                // Raised after the field changes, so the host reads the new value through
                // SubPeakMarkerFilter.
                if (SubPeakMarkerFilterChanged != null)
                    SubPeakMarkerFilterChanged(this, null);
            }
            catch (Exception ex)
            {
                // Logs the exception through the tracer.
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Stores the chosen style before raising AnnotationStyleSelected, so handlers can read
        /// NextAnnotationStyle.
        /// </summary>
        private void OnAnnotationStyleSelected(object sender, EventArgs e)
        {
            // Exceptions are traced rather than propagated.
            try
            {
                // The style stored in Tag when the menu was built.
                AnnotationStyle val = (AnnotationStyle)((ToolStripMenuItem)sender).Tag;
                // The next stencil menu ticks this style.
                NextAnnotationStyle = val;
                // Raised only when a handler is attached.
                if (AnnotationStyleSelected != null)
                    AnnotationStyleSelected(this, null);
            }
            catch (Exception ex)
            {
                // Logs the exception through the tracer.
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Load and save only raise their events. Show and hide set m_bShowAnnotations before
        /// raising AnnotationVisibleChanged, so handlers see the new AnnotationVisible value.
        /// </summary>
        private void OnAnnotationCommandSelected(object sender, EventArgs e)
        {
            // Exceptions are traced rather than propagated.
            try
            {
                // The command stored in Tag when the menu was built.
                AnnotationCommands val = (AnnotationCommands)((ToolStripMenuItem)sender).Tag;
                // Each command has its own case.
                switch (val)
                {
                    // Load only raises its event.
                    case AnnotationCommands.Load:
                        // Raised only when a handler is attached.
                        if (LoadAnnotationTemplate != null)
                            LoadAnnotationTemplate(this, null);
                        // Ends the load case.
                        break;
                    // Save only raises its event.
                    case AnnotationCommands.Save:
                        // Raised only when a handler is attached.
                        if (SaveAnnotationTemplate != null)
                            SaveAnnotationTemplate(this, null);
                        // Ends the save case.
                        break;
                    // Show sets the flag before notifying.
                    case AnnotationCommands.Show:
                        // The flag is set first so handlers see the new state.
                        m_bShowAnnotations = true;
                        // Raised only when a handler is attached.
                        if (AnnotationVisibleChanged != null)
                            AnnotationVisibleChanged(this, null);
                        // Ends the show case.
                        break;
                    // Hide clears the flag before notifying.
                    case AnnotationCommands.Hide:
                        // The flag is cleared first so handlers see the new state.
                        m_bShowAnnotations = false;
                        // Raised only when a handler is attached.
                        if (AnnotationVisibleChanged != null)
                            AnnotationVisibleChanged(this, null);
                        // Ends the hide case.
                        break;
                }
            }
            catch (Exception ex)
            {
                // Logs the exception through the tracer.
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Keys passed to Localization.LocalizeString for the stencil and region command captions.
        /// </summary>
        private enum MsgIds
        {
            /// <summary>
            /// Caption key for the load stencil command.
            /// </summary>
            LoadStencil,
            /// <summary>
            /// Caption key for the save stencil command.
            /// </summary>
            SaveStencil,
            /// <summary>
            /// Caption key for the show stencil command.
            /// </summary>
            ShowStencil,
            /// <summary>
            /// Caption key for the hide stencil command.
            /// </summary>
            HideStencil,
            /// <summary>
            /// Caption key for the show all regions command.
            /// </summary>
            ShowAllRegions,
            /// <summary>
            /// Caption key for the hide all regions command.
            /// </summary>
            HideAllRegions,
        }
        /// <summary>
        /// Stored in the Tag of stencil command menu items and switched on in
        /// OnAnnotationCommandSelected.
        /// </summary>
        private enum AnnotationCommands
        {
            /// <summary>
            /// Raises LoadAnnotationTemplate.
            /// </summary>
            Load,
            /// <summary>
            /// Raises SaveAnnotationTemplate.
            /// </summary>
            Save,
            /// <summary>
            /// Sets stencils visible and raises AnnotationVisibleChanged.
            /// </summary>
            Show,
            /// <summary>
            /// Sets stencils hidden and raises AnnotationVisibleChanged.
            /// </summary>
            Hide,
        }

        #region non-public properties
        /// <summary>
        /// Press state shared by every toggle and push button: set on mouse down, compared and then
        /// cleared on mouse up.
        /// </summary>
        private ToolStripButton m_cButton; private Point m_pt; private MouseButtons m_button;
        #endregion

        /// <summary>
        /// The standard Windows mouse-activate message number.
        /// </summary>
        private const int WM_MOUSEACTIVATE = 0x0021; 
        /// <summary>
        /// On the mouse-activate message the strip takes keyboard focus first, if it can and does
        /// not already have it; every message still goes on to the base handler.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // Only the mouse-activate message is handled here.
            if (m.Msg == WM_MOUSEACTIVATE)
            {
                // Focus is requested only when the strip can take it.
                if (this.CanFocus)
                {
                    // Skips the call when the strip already has focus.
                    if (!this.Focused)
                        this.Focus();
                }
            }

            // Every message, including this one, is still passed to the base class.
            base.WndProc(ref m);
        }

        #endregion

        #region Public definitions

        /// <summary>
        /// Structure representing a single chart item
        /// </summary>
        /// 
        public class ChartItem
        {
            /// <summary>
            /// Data source for this chart entry, passed to the host as given.
            /// </summary>
            public IChartDataSource DataSource;
            /// <summary>
            /// Caption used both for owner drawing and for ToString.
            /// </summary>
            public string Caption;
            /// <summary>
            /// Its clrChart colour is drawn as the swatch in the combo item.
            /// </summary>
            public ChartFlavour Flavour;
            /// <summary>
            /// Stores the three values exactly as given.
            /// </summary>
            public ChartItem(IChartDataSource cds, ChartFlavour flav, string cap)
            {
                // Assigns the data source, flavour and caption.
                DataSource = cds; Flavour = flav; Caption = cap;
            }
            /// <summary>
            /// The ComboBox uses ToString for an item's text, so this returns the caption.
            /// </summary>
            public override string ToString()
            {
                // Returns the caption as given, which may be null.
                return Caption;
            }
        }
        
        /// <summary>
        /// Class representing a list of chart items displayed in a drop down combo control
        /// </summary>
        public class ChartItemCollection : IEnumerable<ChartItem>
        {
            #region non-public members
            /// <summary>
            /// The combo whose Items this collection keeps in step.
            /// </summary>
            private System.Windows.Forms.ComboBox m_cb;
            /// <summary>
            /// Parallel list that enumeration and ElementAt read from; it is changed only together
            /// with the combo's items.
            /// </summary>
            private List<ChartItem> m_list = new List<ChartItem>();
            #endregion

            /// <summary>
            /// Only keeps a reference to the combo; existing combo items are not copied into the
            /// list.
            /// </summary>
            public ChartItemCollection(ComboBox cb){ m_cb = cb; }
            /// <summary>
            /// Enumerates the parallel list, not the combo's items.
            /// </summary>
            public virtual IEnumerator<ChartItem> GetEnumerator()
            {
                // Returns the list's own enumerator.
                return m_list.GetEnumerator();
            }

            /// <summary>
            /// Non-generic form that uses the same enumerator.
            /// </summary>
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                // Delegates to the generic enumerator.
                return GetEnumerator();
            }

            /// <summary>
            /// Raised after every Add, AddRange and Clear; the combo host uses it to resize.
            /// </summary>
            public event EventHandler CollectionChanged;
            /// <summary>
            /// Writes to the list first and then the combo, so both hold the same items in the same
            /// order.
            /// </summary>
            public void Add(ChartItem ci)
            {
                // Adds to the parallel list first.
                m_list.Add(ci);
                // Then adds the same item to the combo.
                m_cb.Items.Add(ci);
                // Raised only when a handler is attached.
                if (CollectionChanged != null)
                    CollectionChanged(this, null);
            }
            /// <summary>
            /// Same order as Add, with one CollectionChanged for the whole range.
            /// </summary>
            public void AddRange(ChartItem[] arrci)
            {
                // Adds the whole range to the list.
                m_list.AddRange(arrci);
                // Adds the same range to the combo.
                m_cb.Items.AddRange(arrci);
                // Raised once for the whole range.
                if (CollectionChanged != null)
                    CollectionChanged(this, null);
            }
            /// <summary>
            /// Empties both stores and raises CollectionChanged.
            /// </summary>
            public void Clear()
            {
                // Empties the parallel list.
                m_list.Clear();
                // Empties the combo's items.
                m_cb.Items.Clear();
                // Raised only when a handler is attached.
                if (CollectionChanged != null)
                    CollectionChanged(this, null);
            }
        }

        #endregion

        #region Private definitions

        /// <summary>
        /// Hosts a ComboBox in the tool strip, draws each item as a colour swatch plus caption, and
        /// widens itself to fit the longest caption.
        /// </summary>
        private class ToolStripChartComboBox : ToolStripControlHost
        {
            #region non-public members

            /// <summary>
            /// Collection that keeps the ChartItem list and the combo's items in step.
            /// </summary>
            private ChartItemCollection m_items;
            /// <summary>
            /// The hosted ComboBox, taken from the base Control.
            /// </summary>
            private ComboBox m_inner;
            #endregion

            #region Public Events

            /// <summary>
            /// Relays the inner combo's SelectedIndexChanged with null arguments.
            /// </summary>
            public event EventHandler SelectedIndexChanged;

            #endregion
            
            #region Construct
            
            /// <summary>
            /// The ComboBox is created inline for the base constructor and then read back through
            /// Control.
            /// </summary>
            public ToolStripChartComboBox() :
                base(new ComboBox())
            {
                // Reads back the hosted ComboBox.
                m_inner = (ComboBox)Control;                
                // The list can only be picked from; no text can be typed.
                m_inner.DropDownStyle = ComboBoxStyle.DropDownList;
                // Resets the drop-down height each time the list opens.
                m_inner.DropDown += new EventHandler(M_inner_DropDown);
                // Owner-draw variable mode makes the combo call MeasureItem and DrawItem for each
                // item.
                m_inner.DrawMode = DrawMode.OwnerDrawVariable;
                // Draws each item as a swatch and caption.
                m_inner.DrawItem += new DrawItemEventHandler(OnChartComboBoxDrawItem);
                // Measures each item's caption.
                m_inner.MeasureItem += new MeasureItemEventHandler(OnChartComboBoxMeasureItem);
                // Relays selection changes.
                m_inner.SelectedIndexChanged += new EventHandler(OnComboBoxIndexChanged);
                // Must be created after m_inner is set, because the collection writes into that
                // combo.
                m_items = new ChartItemCollection(m_inner);
                // Any change to the collection recomputes the width.
                m_items.CollectionChanged += new EventHandler(OnCollectionChanged);
            }

            /// <summary>
            /// Sets the list height to 100 pixels whenever the list opens.
            /// </summary>
            private void M_inner_DropDown(object sender, EventArgs e)
            {
                // Fixed list height of 100 pixels.
                m_inner.DropDownHeight = 100;
            }
            #endregion

            #region Public Members
            /// <summary>
            /// Read-only access to the item collection.
            /// </summary>
            public ChartItemCollection Items { get { return m_items; } }
            /// <summary>
            /// Values outside 0 to Count-1 are ignored, so setting 0 on an empty list does nothing.
            /// </summary>
            public int SelectedIndex
            {
                // Returns the inner combo's index, or -1 when nothing is selected.
                get { return m_inner.SelectedIndex; }
                // Out-of-range values are ignored rather than passed on.
                set { if (value >= 0 && value < m_inner.Items.Count) m_inner.SelectedIndex = value; }
            }

            #endregion

            #region Event Handlers
            /// <summary>
            /// Handler exceptions are traced, not thrown back into the ComboBox.
            /// </summary>
            void OnComboBoxIndexChanged(object sender, EventArgs e)
            {
                // Guards the handler call.
                try
                {
                    // Raised only when a handler is attached.
                    if (SelectedIndexChanged != null)
                        SelectedIndexChanged(this, null);
                }
                catch (Exception ex)
                {
                    // Logs the exception through the tracer.
                    Tracer.Exception(ex);
                }
            }            

            /// <summary>
            /// Measures every item and grows the host to the widest caption plus 30, never
            /// shrinking. For example, at width 121 an item measured at 110 needs 140, so the width
            /// becomes 140; after Clear nothing is measured and the width stays.
            /// </summary>
            private void OnCollectionChanged(object sender, EventArgs e)
            {
                // Exceptions are traced rather than propagated.
                try
                {
                    // A temporary Graphics from the combo is used for measuring and then disposed.
                    using (Graphics g = m_inner.CreateGraphics())
                    {
                        Size sz = new Size(Width, Height);
                        // Measures every item.
                        for (int i = 0; i < m_inner.Items.Count; i++)
                        {
                            // Builds measure arguments for item i.
                            MeasureItemEventArgs e1 = new MeasureItemEventArgs(g, i);
                            // Reuses the owner-draw measurement so the width matches what is
                            // drawn.
                            OnChartComboBoxMeasureItem(m_inner, e1);
                            // The extra 30 on top of the measured width leaves room beyond the
                            // caption.
                            if (e1.ItemWidth+30 > sz.Width)
                                sz.Width = e1.ItemWidth+30;
                        }
                        // Only grows; a smaller result leaves the width unchanged.
                        if (sz.Width > Width)
                            Size = new Size(sz.Width, Height);
                    }

                    // Sets the list height back to 100 after each change.
                    m_inner.DropDownHeight = 100;
                }
                catch (Exception ex)
                {
                    // Logs the exception through the tracer.
                    Tracer.Exception(ex);
                }
            }

            /// <summary>
            /// Draws a three-pixel-thick line in the flavour colour from X+2 to X+12, then the
            /// caption at X+15, which is why measuring adds 15 to the caption width; index -1 draws
            /// nothing.
            /// </summary>
            private void OnChartComboBoxDrawItem(object sender, DrawItemEventArgs e)
            {
                // Exceptions are traced rather than propagated.
                try
                {
                    // The combo that raised the draw.
                    ComboBox cb = (ComboBox)sender;
                    
                    // Graphics supplied by the draw event.
                    Graphics g = e.Graphics;
                    // Skips the -1 index and any index past the end.
                    if (e.Index >= 0 && e.Index < cb.Items.Count)
                    {
                        // Draws the normal or selected background first.
                        e.DrawBackground();
                        // Items are ChartItem objects added through ChartItemCollection.
                        ChartItem item = (ChartItem)cb.Items[e.Index];
                        // Pen in the flavour colour for the swatch.
                        Pen p = new Pen(item.Flavour.clrChart);
                        // Three one-pixel lines at the vertical centre minus 1, centre and centre
                        // plus 1 make the swatch.
                        for (int i = -1; i < 2; i++)
                        {
                            // Y position of this line relative to the vertical centre.
                            int y = e.Bounds.Y + e.Bounds.Height / 2 + i;
                            // Each line runs from X+2 to X+12.
                            g.DrawLine(p, new Point(e.Bounds.X + 2, y), new Point(e.Bounds.X + 12, y));
                        }

                        // Caption starts at X+15, just right of the swatch, drawn in black.
                        g.DrawString(item.Caption, Font, Brushes.Black, e.Bounds.X + 15, e.Bounds.Y);
                        // The focus rectangle is drawn only while the list is open.
                        if (cb.DroppedDown) e.DrawFocusRectangle();
                        // Releases the pen after drawing.
                        p.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    // Logs the exception through the tracer.
                    Tracer.Exception(ex);
                }
            }

            /// <summary>
            /// Item height is the caption height, and width is the caption width plus 15 for the
            /// swatch; OnCollectionChanged also calls this to size the host.
            /// </summary>
            private void OnChartComboBoxMeasureItem(object sender, MeasureItemEventArgs e)
            {
                // Exceptions are traced rather than propagated.
                try
                {
                    // The combo that raised the measure.
                    ComboBox cb = (ComboBox)sender;
                    // Out-of-range indexes leave the default size.
                    if (e.Index >= 0 && e.Index < cb.Items.Count)
                    {
                        // Items are ChartItem objects added through ChartItemCollection.
                        ChartItem item = (ChartItem)cb.Items[e.Index];
                        // Measures with the host's Font, the same one used for drawing.
                        SizeF sz = e.Graphics.MeasureString(item.Caption, Font);
                        // Item height is the caption height.
                        e.ItemHeight = (int)sz.Height;
                        // For example, a caption 95 pixels wide gives 110.
                        e.ItemWidth = (int)sz.Width + 15;
                    }
                }
                catch (Exception ex)
                {
                    // Logs the exception through the tracer.
                    Tracer.Exception(ex);
                }
            }
            #endregion
        }
        
        #endregion
    }
}
