/*
 * Edits a colour gradient palette. A vertical strip on the left draws the palette from factor 0 at
 * the bottom to factor 1 at the top, with draggable markers. A grid has one row per inner step
 * with relative and absolute value boxes, and a colour picker recolours the selected step. Every
 * edit changes the shared m_current palette and then calls UpdateGradientBitmap, which redraws the
 * strip, records the marker hotspots and rebuilds the grid, so that call must follow any change to
 * the step list. Named palettes and the working palette are read from palettes.xml in the
 * application data folder when the control is built, and SavePalettes writes them back; it also
 * runs when the host form closes. Steps 0 and Count-1 are end steps with no marker or grid row,
 * and their colours follow the first and last inner steps.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Xml.Linq;
using System.Globalization;

using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.UserInterface
{
    /// <summary>
    /// m_current is the only palette the controls edit. Choosing an entry in comboBoxPalettes
    /// copies it into m_current instead of editing the entry itself.
    /// </summary>
    public class GradientPaletteSelect : UserControl
    {
        /// <summary>
        /// Keys passed to Localization; each attribute holds the default text shown for its key.
        /// </summary>
        private enum MsgIds
        {
            [DefaultMessageAttribute("Palette name cannot be blank")]
            ErrBlankPaletteName,

            [DefaultMessageAttribute("Palette template names cannot be overwritten - please select a different name.")]
            ErrReadOnlyPaletteName,

            [DefaultMessageAttribute("Palette name already exists - do you wish to overwrite it?")]
            QueryOverwritePalette,

            [DefaultMessageAttribute("Untitled Palette")]
            UntitledPalette,

            [DefaultMessageAttribute("&Insert colour")]
            MenuInsertColour,

            [DefaultMessageAttribute("&Cancel")]
            MenuCancel,

            [DefaultMessageAttribute("&Delete colour")]
            MenuDeleteColour,

            [DefaultMessageAttribute("Template palettes may not be deleted.")]
            ErrDeleteReadOnlyPalette,

            [DefaultMessageAttribute("Are you sure you wish to delete this palette?")]
            QueryDeletePalette
        }

        /// <summary>
        /// The order of setup matters here: stored palettes must be loaded before m_current can
        /// fall back to a template, and the template handler is hooked last.
        /// </summary>
        public GradientPaletteSelect()
        {
            InitializeComponent();

            // OnLoad hooks the host form's FormClosing so that palettes are saved on close.
            // OnResize redraws the strip at the new size.
            Load += new EventHandler(OnLoad);
            Resize += new EventHandler(OnResize);

            // Attach event handlers.
            panelGradient.MouseMove += new MouseEventHandler(OnGradientMouseMove);
            panelGradient.MouseUp += new MouseEventHandler(OnGradientMouseUp);
            panelGradient.MouseDown += new MouseEventHandler(OnGradientMouseDown);
            panelGradient.MouseLeave += new EventHandler(OnGradientMouseLeave);
            panelGradient.MouseEnter += new EventHandler(OnGradientMouseEnter);

            // ColourChanged writes the picker's colour into whichever step index colourSelect.Tag
            // currently holds.
            colourSelect.ColourChanged += new EventHandler(OnColourChanged);

            // LoadStoredPalettes sets m_current only when the file has a usable Current entry, so
            // null here means none was found.
            m_current = null;
            LoadStoredPalettes();
            // The combo always has at least one item at this point, because LoadStoredPalettes
            // adds DefaultPalette when nothing was loaded.
            if (m_current == null)
            {
                m_current = new GradientPalette((GradientPalette)comboBoxPalettes.Items[0], true);
                // A copy of a read-only template gets a name that no combo entry uses. The lowest
                // free " (n)" suffix is appended, compared case-insensitively. For example, if
                // "Default" and "default (1)" both exist, the copy becomes "Default (2)".
                if (((GradientPalette)comboBoxPalettes.Items[0]).ReadOnly)
                {
                    List<string> existingNames = new List<string>();

                    foreach (GradientPalette palette in comboBoxPalettes.Items)
                        existingNames.Add(palette.Name.ToLower());

                    if (existingNames.Contains(m_current.Name.ToLower()))
                    {
                        int iIndex = 1;
                        while (existingNames.Contains(m_current.Name.ToLower() + " (" + iIndex.ToString() + ")"))
                            iIndex++;

                        m_current.Name = m_current.Name + " (" + iIndex.ToString() + ")";
                    }
                }
            }

            // Setting the text raises TextChanged when the text differs, and OnPaletteNameChanged
            // then copies it into m_current.Name.
            textBoxPalette.Text = Localization.LocalizeString(MsgIds.UntitledPalette);
            UpdateGradientBitmap();

            // Hooked only after m_current is set up. From here on, picking a template replaces
            // m_current with a copy of it.
            comboBoxPalettes.SelectedIndexChanged += new EventHandler(OnTemplateSelected);
        }

        /// <summary>
        /// Receives the number of inner steps and returns the factors to assign to them, lowest
        /// step first.
        /// </summary>
        public delegate float[] ScalingFunctionDelegate(int iSize);
        /// <summary>
        /// Write-only. The matching toolbar button is shown only while a delegate is assigned.
        /// </summary>
        public ScalingFunctionDelegate GradientFn
        {
            set
            {
                m_GradientFn = value;
                toolStripButtonGradient.Visible = (m_GradientFn != null);
            }
        }
        public ScalingFunctionDelegate MedianFn
        {
            set
            {
                m_MedianFn = value;
                toolStripButtonMedian.Visible = (m_MedianFn != null);
            }
        }
        /// <summary>
        /// The value that a factor of 1.0 stands for in the Absolute column. Setting it redraws, so
        /// every row's absolute box and its limits are rescaled.
        /// </summary>
        public double Maximum
        {
            get { return m_dMaxIntensity; }
            set
            {
                m_dMaxIntensity = value;
                UpdateGradientBitmap();
            }
        }
        /// <summary>
        /// When true, SavePalettes writes the Current entry already on disk, or the default palette
        /// if there is no file, instead of the on-screen palette.
        /// </summary>
        public bool PreventCurrentUpdate { get; set; }
        /// <summary>
        /// Raised with null EventArgs after any of the linear, log, exp, gradient or median presets
        /// is applied.
        /// </summary>
        public event EventHandler PresetScaleSelected;

        /// <summary>
        /// Builds a new read-only instance on each read, so callers can change the result freely.
        /// Its factors rise from 0 to 1.
        /// </summary>
        static GradientPalette DefaultPalette
        {
            get
            {
                return new GradientPalette() { Name = "Default", ReadOnly = true, Gradient = {
                    new GradientPalette.GradientPaletteStep(0.0f, Color.FromArgb(  0,  64,  16, 112)),
                    new GradientPalette.GradientPaletteStep(0.01f, Color.FromArgb(255,  64,  16, 112)),
                    new GradientPalette.GradientPaletteStep(0.14f, Color.FromArgb(255,  32,  32, 223)),
                    new GradientPalette.GradientPaletteStep(0.27f, Color.FromArgb(255,  21, 150, 150)),
                    new GradientPalette.GradientPaletteStep(0.42f, Color.FromArgb(255,  23, 168,  23)),
                    new GradientPalette.GradientPaletteStep(0.54f, Color.FromArgb(255, 115, 200,  30)),
                    new GradientPalette.GradientPaletteStep(0.68f, Color.FromArgb(255, 223, 223,  32)),
                    new GradientPalette.GradientPaletteStep(0.82f, Color.FromArgb(255, 198, 125,  28)),
                    new GradientPalette.GradientPaletteStep(0.95f, Color.FromArgb(255, 222,  35,  35)),
                    new GradientPalette.GradientPaletteStep(0.98f, Color.FromArgb(255, 233, 100, 100)),
                    new GradientPalette.GradientPaletteStep(0.99f, Color.FromArgb(255, 244, 170, 170)),
                    new GradientPalette.GradientPaletteStep(1.0f, Color.FromArgb(255, 255, 255, 255))}};
            }
        }
        /// <summary>
        /// Reads the file on every call. It returns the default palette when the file does not
        /// exist, and null when the file has no Current entry or that entry has fewer than two
        /// steps.
        /// </summary>
        public static GradientPalette CurrentPalette
        {
            get
            {
                GradientPalette current = null;
                if (File.Exists(Preferences.AppDataPath("palettes.xml")))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    // With no resolver, external entities and DTDs are not fetched while loading.
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(Preferences.AppDataPath("palettes.xml"));
                    if (xmlDoc != null)
                    {
                        XmlNode node;
                        // The document's first node is taken as the root, and Current is looked up
                        // as its direct child.
                        if ((node = xmlDoc.FirstChild.SelectSingleNode("Current")) != null)
                        {
                            GradientPalette p = new GradientPalette(node);
                            // The working palette is always presented as an editable untitled
                            // palette, whatever name was stored with it.
                            p.Name = Localization.LocalizeString(MsgIds.UntitledPalette);
                            p.ReadOnly = false;

                            if (p.Gradient.Count > 1)
                                current = p;
                        }
                    }
                }
                else
                    current = DefaultPalette;

                return current;
            }
        }
        /// <summary>
        /// Live palette used by the Image control manager.  This property is updated with the gradient scaling components as they
        /// are dragged on the scaling control panel.
        /// </summary>
        public GradientPalette LivePalette
        {
            // Each read returns a new copy carrying the current LogCoefficient and ExpCoefficient,
            // so later edits here do not change a palette a caller already holds.
            get { return new GradientPalette(m_current, false) { LogCoefficient = LogCoefficient, ExpCoefficient = ExpCoefficient }; }
            set
            {
                // Stores a copy, so later edits here do not change the caller's palette. Setting
                // the name text also syncs m_current.Name through TextChanged.
                m_current = new GradientPalette(value, true);
                textBoxPalette.Text = m_current.Name;
                UpdateGradientBitmap();
            }
        }

        /// <summary>
        /// Rebuilds the template list from palettes.xml and may set m_current from its Current
        /// entry. The combo never ends up empty.
        /// </summary>
        private void LoadStoredPalettes()
        {
            comboBoxPalettes.Items.Clear();
            if (File.Exists(Preferences.AppDataPath("palettes.xml")))
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(Preferences.AppDataPath("palettes.xml"));
                if (xmlDoc != null)
                {
                    XmlNode node;
                    // Only Palette children that have a name attribute and at least two steps are
                    // listed. A gradient needs at least two colours to be drawn.
                    foreach (XmlNode node2 in xmlDoc.FirstChild.SelectNodes("Palette"))
                    {
                        if ((node = node2.Attributes.GetNamedItem("name")) != null)
                        {
                            GradientPalette p = new GradientPalette(node2);
                            if (p.Gradient.Count > 1)
                                comboBoxPalettes.Items.Add(p);
                        }
                    }

                    // The Current entry becomes m_current only when it has at least two steps.
                    // Otherwise m_current keeps its value and the constructor falls back to the
                    // first template.
                    if ((node = xmlDoc.FirstChild.SelectSingleNode("Current")) != null)
                    {
                        GradientPalette current = new GradientPalette(node);
                        current.Name = Localization.LocalizeString(MsgIds.UntitledPalette);
                        current.ReadOnly = false;

                        if (current.Gradient.Count > 1)
                        {
                            m_current = new GradientPalette(current, true);
                            if (current.ReadOnly)
                            {
                                // Make sure that the current palette doesn't have the same name as an existing palette by making up a new name if needed.
                                List<string> existingNames = new List<string>();

                                foreach (GradientPalette palette in comboBoxPalettes.Items)
                                    existingNames.Add(palette.Name.ToLower());

                                if (existingNames.Contains(m_current.Name.ToLower()))
                                {
                                    int iIndex = 1;
                                    while (existingNames.Contains(m_current.Name.ToLower() + " (" + iIndex.ToString() + ")"))
                                        iIndex++;

                                    m_current.Name = m_current.Name + " (" + iIndex.ToString() + ")";
                                }
                            }
                        }
                    }
                }
            }
            // This guarantees at least one item, which the constructor relies on when it reads
            // Items[0].
            if (comboBoxPalettes.Items.Count == 0)
                comboBoxPalettes.Items.Add(DefaultPalette);
        }
        /// <summary>
        /// Writes the whole palettes.xml by hand: a root element named xml, a Current block, then
        /// one Palette block per combo entry, each listing its steps in order.
        /// </summary>
        public void SavePalettes()
        {
            string strXml = "<xml>\r\n";

            strXml += "    <Current>\r\n";
            GradientPalette current = null;
            // With PreventCurrentUpdate set, the Current block is taken from the existing file, so
            // only the template list changes on disk.
            if (PreventCurrentUpdate)
                current = CurrentPalette;
            else
                current = new GradientPalette(m_current, false);
            // Colour is the ARGB value as unsigned uppercase hex, so opaque white becomes
            // FFFFFFFF. Factor is written with the invariant culture and at most six decimals, so
            // 1/3 becomes 0.333333 and 0.5 stays 0.5.
            foreach (GradientPalette.GradientPaletteStep step in current.Gradient)
                strXml += "        <Step colour=\"" + ((uint)step.StepColour.ToArgb()).ToString("X") + "\" factor=\"" + step.StepFactor.ToString("0.######", CultureInfo.InvariantCulture) + "\" />\r\n";
            strXml += "    </Current>\r\n";

            foreach (GradientPalette preset in comboBoxPalettes.Items)
            {
                // The name is escaped so that quotes, ampersands and angle brackets cannot break
                // the attribute. Read-only templates carry ro="1".
                strXml += "    <Palette name=\"" + System.Security.SecurityElement.Escape(preset.Name) + "\"" + (preset.ReadOnly ? " ro=\"1\"" : "") + ">\r\n";
                foreach (GradientPalette.GradientPaletteStep step in preset.Gradient)
                    strXml += "        <Step colour=\"" + ((uint)step.StepColour.ToArgb()).ToString("X") + "\" factor=\"" + step.StepFactor.ToString("0.######", CultureInfo.InvariantCulture) + "\" />\r\n";
                strXml += "    </Palette>\r\n";
            }

            strXml += "</xml>\r\n";

            // Replaces the whole file, so any palette that is not in the combo is dropped from it.
            File.WriteAllText(Preferences.AppDataPath("palettes.xml"), strXml);
        }
        /// <summary>
        /// Repaints the strip from m_current, stores each inner step's marker hotspot, and then
        /// refreshes the grid. It must run after any change to m_current.Gradient.
        /// </summary>
        private void UpdateGradientBitmap()
        {
            // Create bitmap for gradient strip
            int iWidth = panelGradient.Width;
            int iHeight = panelGradient.Height;

            Bitmap bitmap = new Bitmap(iWidth, iHeight);

            // The brush runs from bottom to top, 4 pixels inside each edge, so factor 0 is drawn
            // at the bottom of the strip and factor 1 at the top.
            LinearGradientBrush gradBrush = new LinearGradientBrush(new Point(0, iHeight - 4), new Point(0, 4),
                m_current.Gradient[m_current.Gradient.Count - 1].StepColour,
                m_current.Gradient[0].StepColour);
            // Colours and positions are copied step for step. GDI+ expects the first and last
            // positions to be 0 and 1, which the end steps hold.
            ColorBlend blend = new ColorBlend(m_current.Gradient.Count);
            for (int iStep = 0; iStep < m_current.Gradient.Count; iStep++)
            {
                blend.Colors[iStep] = m_current.Gradient[iStep].StepColour;
                blend.Positions[iStep] = m_current.Gradient[iStep].StepFactor;
            }
            gradBrush.InterpolationColors = blend;

            using (Graphics graph = Graphics.FromImage(bitmap))
            {
                // The gradient is drawn over black, so steps with partial alpha show as darker
                // colours. The right-hand 16 pixels are left for the markers.
                graph.FillRectangle(Brushes.Black, new Rectangle(0, 4, iWidth - 16, iHeight - 8));
                graph.FillRectangle(gradBrush, new Rectangle(0, 4, iWidth - 16, iHeight - 8));
                // Markers are drawn only for inner steps. For a 320-pixel-high panel, a step at
                // factor 0.5 sits at y = 1 + 312 × 0.5 = 157, and its 8×7 hotspot is what
                // FindBoundHotspot tests.
                for (int i = 1; i < m_current.Gradient.Count - 1; i++)
                {
                    graph.DrawIcon(Properties.Resources.IconBound, iWidth - 16, 1 + (int)((iHeight - 8) * (1.0 - m_current.Gradient[i].StepFactor)));
                    m_current.Gradient[i].HotSpot = new Rectangle(iWidth - 16, 1 + (int)((iHeight - 8) * (1.0 - m_current.Gradient[i].StepFactor)), 8, 7);
                }
            }
            gradBrush.Dispose();

            // The new image is swapped in before the old one is disposed, so the panel never
            // refers to a disposed bitmap.
            Image oldBmp = panelGradient.BackgroundImage;
            panelGradient.BackgroundImage = bitmap;
            if (oldBmp != null)
                oldBmp.Dispose();

            // Keeps the grid in step with the strip, so that row tags and value limits match the
            // current step indices.
            UpdateGradientGrid();
        }
        /// <summary>
        /// The ValueChanged handlers are detached for the whole rebuild, so setting limits and
        /// values below does not call back into OnGradFactorChanged and redraw recursively.
        /// </summary>
        private void UpdateGradientGrid()
        {
            // Remove event handlers from controls.
            foreach (Control control in panelGradientGrid.Controls)
            {
                ((NumericUpDown)control.Controls[3]).ValueChanged -= new EventHandler(OnGradFactorChanged);
                ((NumericUpDown)control.Controls[4]).ValueChanged -= new EventHandler(OnGradAbsValueChanged);
            }

            // Update or add as needed.
            int i = 0;
            // Row i shows step j = Count-2-i, so the top row is the highest inner step, as on the
            // strip. Other code finds a step's row with the name "GradPanel" + (Count - (index +
            // 2)).
            for (int j = m_current.Gradient.Count - 2; j >= 1; j--)
            {
                Panel panel = null, pnlColour = null;
                NumericUpDown nudRel, nudAbs = null;
                Button btnDel = null, btnIns = null;
                // Existing rows are reused by name. Their children are always in the order delete,
                // insert, colour, relative, absolute, and code elsewhere indexes them by that
                // order.
                if (panelGradientGrid.Controls.ContainsKey("GradPanel" + i.ToString()))
                {
                    panel = (Panel)panelGradientGrid.Controls["GradPanel" + i.ToString()];
                    btnDel = (Button)panel.Controls[0];
                    btnIns = (Button)panel.Controls[1];
                    pnlColour = (Panel)panel.Controls[2];
                    nudRel = (NumericUpDown)panel.Controls[3];
                    nudAbs = (NumericUpDown)panel.Controls[4];
                }
                else
                {
                    // A new row is built only when the palette has more inner steps than rows. Its
                    // position is fixed at 24 pixels per row from then on.
                    panel = new Panel();

                    btnDel = new Button();
                    btnDel.Location = new Point(0, 0);
                    btnDel.Name = "btnDelete";
                    btnDel.Size = new Size(24, 24);
                    btnDel.TabIndex = 0;
                    btnDel.Text = "X";
                    btnDel.UseVisualStyleBackColor = true;
                    btnDel.Click += new EventHandler(OnMenuDeleteColour);
                    btnDel.MouseDown += new MouseEventHandler(OnGradStepSelectedMouseDown);

                    btnIns = new Button();
                    btnIns.Location = new Point(26, 0);
                    btnIns.Name = "btnInsert";
                    btnIns.Size = new Size(24, 24);
                    btnIns.TabIndex = 1;
                    btnIns.Text = "▼";
                    btnIns.UseVisualStyleBackColor = true;
                    btnIns.Click += new EventHandler(OnMenuInsertColourBelow);
                    btnIns.MouseDown += new MouseEventHandler(OnGradStepSelectedMouseDown);

                    pnlColour = new Panel();
                    pnlColour.BorderStyle = BorderStyle.FixedSingle;
                    pnlColour.Location = new Point(56, 4);
                    pnlColour.Name = "gradColour";
                    pnlColour.Size = new Size(16, 16);
                    pnlColour.TabIndex = 2;
                    pnlColour.TabStop = true;
                    pnlColour.MouseDown += new MouseEventHandler(OnGradStepSelectedMouseDown);

                    nudRel = new NumericUpDownPrecision();
                    nudRel.Location = new Point(90, 2);
                    nudRel.DecimalPlaces = 6;
                    nudRel.Increment = 0.001M;
                    nudRel.Maximum = 1.0M;
                    nudRel.Name = "gradFactor";
                    nudRel.Size = new Size(68, 20);
                    nudRel.TabIndex = 3;
                    nudRel.TextAlign = HorizontalAlignment.Right;
                    nudRel.GotFocus += new EventHandler(OnGradStepSelected);

                    nudAbs = new NumericUpDownPrecision();
                    nudAbs.Location = new Point(173, 2);
                    nudAbs.Maximum = uint.MaxValue;
                    nudAbs.Name = "gradAbsValue";
                    nudAbs.Size = new Size(86, 20);
                    nudAbs.TabIndex = 4;
                    nudAbs.TextAlign = HorizontalAlignment.Right;
                    nudAbs.GotFocus += new EventHandler(OnGradStepSelected);

                    panel.Controls.Add(btnDel);
                    panel.Controls.Add(btnIns);
                    panel.Controls.Add(pnlColour);
                    panel.Controls.Add(nudRel);
                    panel.Controls.Add(nudAbs);

                    panel.Name = "GradPanel" + i.ToString();
                    panel.Size = new Size(262, 24);
                    panel.TabStop = true;
                    panel.MouseDown += new MouseEventHandler(OnGradStepSelectedMouseDown);

                    panel.Location = new Point(3, i * 24);

                    panelGradientGrid.Controls.Add(panel);
                }
                // Every part of the row is tagged with the step index, so any click or focus on
                // the row can tell which step it belongs to. The float half is unused for rows.
                panel.Tag = btnDel.Tag = btnIns.Tag = pnlColour.Tag = nudRel.Tag = nudAbs.Tag = new KeyValuePair<int, float>(j, 0);
                // Deleting is allowed only while more than four steps exist, so at least two inner
                // steps remain besides the two ends.
                btnDel.Enabled = m_current.Gradient.Count > 4;
                pnlColour.BackColor = m_current.Gradient[j].StepColour;
                // Limits come from the neighbouring steps, so a box cannot move its step past
                // either neighbour. With neighbours at 0.42 and 0.68 and Maximum 1000, relative is
                // held to 0.42 through 0.68 and absolute to 420 through 680.
                nudRel.Maximum = (decimal)m_current.Gradient[j + 1].StepFactor;
                nudRel.Minimum = (decimal)m_current.Gradient[j - 1].StepFactor;
                nudRel.Value = (decimal)m_current.Gradient[j].StepFactor;
                nudAbs.Maximum = (decimal)(m_current.Gradient[j + 1].StepFactor * m_dMaxIntensity);
                nudAbs.Minimum = (decimal)(m_current.Gradient[j - 1].StepFactor * m_dMaxIntensity);
                nudAbs.Value = (decimal)(m_current.Gradient[j].StepFactor * m_dMaxIntensity);

                i++;
            }
            // Rows left over from a palette with more steps are removed. Rows are numbered from 0
            // with no gaps, so removal stops at the first missing name.
            while (panelGradientGrid.Controls.ContainsKey("GradPanel" + i.ToString()))
            {
                panelGradientGrid.Controls.RemoveByKey("GradPanel" + i.ToString());
                i++;
            }

            // Reattach event handlers.
            foreach (Control control in panelGradientGrid.Controls)
            {
                ((NumericUpDown)control.Controls[3]).ValueChanged += new EventHandler(OnGradFactorChanged);
                ((NumericUpDown)control.Controls[4]).ValueChanged += new EventHandler(OnGradAbsValueChanged);
            }
        }
        /// <summary>
        /// Returns the lowest inner step index whose marker hotspot contains the point, or -1. The
        /// hotspots come from the last UpdateGradientBitmap call.
        /// </summary>
        private int FindBoundHotspot(Point mousePt)
        {
            int retVal = -1;
            for (int i = 1; i < m_current.Gradient.Count - 1; i++)
                if (m_current.Gradient[i].HotSpot.Contains(mousePt))
                {
                    retVal = i;
                    break;
                }

            return retVal;
        }

        /// <summary>
        /// The form is found on load rather than in the constructor. Failures are only logged.
        /// </summary>
        private void OnLoad(object sender, EventArgs e)
        {
            try
            {
                Form frm = null;
                if ((frm = FindForm()) != null)
                    frm.FormClosing += new FormClosingEventHandler(OnClosing);
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }
        /// <summary>
        /// Saves all palettes as the host form closes. A failed write is logged, and the close is
        /// not cancelled.
        /// </summary>
        private void OnClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                SavePalettes();
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }
        /// <summary>
        /// Adapts mouse-down events from row parts to OnGradStepSelected.
        /// </summary>
        private void OnGradStepSelectedMouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                OnGradStepSelected(sender, e);
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }
        /// <summary>
        /// Highlights the row for a step and points the colour picker at that step. The sender may
        /// be the row itself or one of its children, which is why the parent is highlighted in the
        /// second case.
        /// </summary>
        private void OnGradStepSelected(object sender, EventArgs e)
        {
            try
            {
                // Reset colours of all panels
                foreach (Control control in panelGradientGrid.Controls)
                    control.BackColor = SystemColors.Control;

                // Highlight sending panel
                if (((Control)sender).Parent == panelGradientGrid)
                    ((Control)sender).BackColor = SystemColors.Highlight;
                else
                    ((Control)sender).Parent.BackColor = SystemColors.Highlight;

                // Update fields for this selection
                if (((Control)sender).Tag is KeyValuePair<int, float>)
                {
                    int index = ((KeyValuePair<int, float>)((Control)sender).Tag).Key;
                    // Storing the index in colourSelect.Tag is how OnColourChanged knows which
                    // step to recolour.
                    colourSelect.Tag = index;
                    colourSelect.SelectedColour = m_current.Gradient[index].StepColour;
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }
        /// <summary>
        /// Copies the relative box into the step's factor. The box's limits already keep it between
        /// the neighbouring steps.
        /// </summary>
        private void OnGradFactorChanged(object sender, EventArgs e)
        {
            try
            {
                double dNew = (double)((NumericUpDown)sender).Value;
                int iIndex = ((KeyValuePair<int, float>)((NumericUpDown)sender).Tag).Key;

                m_current.Gradient[iIndex].StepFactor = (float)dNew;
                UpdateGradientBitmap();
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }
        private void OnGradAbsValueChanged(object sender, EventArgs e)
        {
            try
            {
                // Converts back to a factor by dividing by m_dMaxIntensity. With a Maximum of
                // 1000, an absolute value of 250 gives 0.25.
                double dNew = (double)((NumericUpDown)sender).Value / m_dMaxIntensity;
                int iIndex = ((KeyValuePair<int, float>)((NumericUpDown)sender).Tag).Key;

                m_current.Gradient[iIndex].StepFactor = (float)dNew;
                UpdateGradientBitmap();
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }
        /// <summary>
        /// Copies the chosen template into m_current, renaming copies of read-only templates as the
        /// constructor does, so a later save cannot collide with a template name.
        /// </summary>
        private void OnTemplateSelected(object sender, EventArgs e)
        {
            try
            {
                m_current = new GradientPalette((GradientPalette)comboBoxPalettes.SelectedItem, true);
                if (((GradientPalette)comboBoxPalettes.SelectedItem).ReadOnly)
                {
                    List<string> existingNames = new List<string>();

                    foreach (GradientPalette palette in comboBoxPalettes.Items)
                        existingNames.Add(palette.Name.ToLower());

                    if (existingNames.Contains(m_current.Name.ToLower()))
                    {
                        int iIndex = 1;
                        while (existingNames.Contains(m_current.Name.ToLower() + " (" + iIndex.ToString() + ")"))
                            iIndex++;

                        m_current.Name = m_current.Name + " (" + iIndex.ToString() + ")";
                    }
                }

                textBoxPalette.Text = m_current.Name;

                UpdateGradientBitmap();
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }
        /// <summary>
        /// Keeps m_current.Name in step with the text box, including when code sets the text.
        /// </summary>
        private void OnPaletteNameChanged(object sender, EventArgs e)
        {
            try
            {
                m_current.Name = textBoxPalette.Text;
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }
        /// <summary>
        /// Spaces the inner steps evenly from 0 to 1, leaving the end steps as they are. With 12
        /// steps there are 10 inner steps, so dStep = 1/9 and the factors run 0, 0.111, … up to 1.
        /// </summary>
        private void OnSelectLinearClick(object sender, EventArgs e)
        {
            try
            {
                float dStep = 1.0f / (m_current.Gradient.Count - 3);
                for (int i = 1; i < m_current.Gradient.Count - 1; i++)
                    m_current.Gradient[i].StepFactor = dStep * (i - 1);

                UpdateGradientBitmap();

                if (PresetScaleSelected != null)
                    PresetScaleSelected(this, null);
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }
        /// <summary>
        /// Spaces the inner steps by a mirrored logarithm. Step 1 is set to 0, steps 2 through
        /// Count-2 are set to ln(j) and divided by the largest, and then the list is reversed and
        /// each value subtracted from 1.
        /// </summary>
        private void OnSelectLogClick(object sender, EventArgs e)
        {
            try
            {
                m_current.Gradient[0].StepFactor = m_current.Gradient[1].StepFactor = 0;
                m_current.Gradient[m_current.Gradient.Count - 1].StepFactor = 1.0f;


                for (int j = 2; j < m_current.Gradient.Count - 1; j++)
                    m_current.Gradient[j].StepFactor = (float)Math.Log(j);

                // Trace with 5 steps: the raw values are 0, 0.693 and 1.099, the proportions are
                // 0, 0.631 and 1, and the final factors are 0, 0.369 and 1.
                float dScale = m_current.Gradient[m_current.Gradient.Count - 2].StepFactor;
                float[] adProportions = new float[m_current.Gradient.Count - 2];
                for (int i = 1; i < m_current.Gradient.Count - 1; i++)
                    adProportions[i - 1] = (float)(m_current.Gradient[i].StepFactor / dScale);

                // The reversal keeps the factors rising from the bottom, and it gives the largest
                // gap at the top, where the logarithm is flattest.
                for (int i = 0; i < adProportions.Length; i++)
                    m_current.Gradient[i + 1].StepFactor = 1.0f - adProportions[adProportions.Length - (i + 1)];

                UpdateGradientBitmap();

                if (PresetScaleSelected != null)
                    PresetScaleSelected(this, null);
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }
        /// <summary>
        /// This is the same scheme as the log preset, but with e^j. With 5 steps, e² and e³ give
        /// proportions 0, 0.368 and 1, and the final factors are 0, 0.632 and 1.
        /// </summary>
        private void OnSelectExpClick(object sender, EventArgs e)
        {
            try
            {
                m_current.Gradient[0].StepFactor = m_current.Gradient[1].StepFactor = 0;
                m_current.Gradient[m_current.Gradient.Count - 1].StepFactor = 1.0f;


                for (int j = 2; j < m_current.Gradient.Count - 1; j++)
                    m_current.Gradient[j].StepFactor = (float)Math.Exp(j);

                float dScale = m_current.Gradient[m_current.Gradient.Count - 2].StepFactor;
                float[] adProportions = new float[m_current.Gradient.Count - 2];
                for (int i = 1; i < m_current.Gradient.Count - 1; i++)
                    adProportions[i - 1] = (float)(m_current.Gradient[i].StepFactor / dScale);

                for (int i = 0; i < adProportions.Length; i++)
                    m_current.Gradient[i + 1].StepFactor = 1.0f - adProportions[adProportions.Length - (i + 1)];

                UpdateGradientBitmap();

                if (PresetScaleSelected != null)
                    PresetScaleSelected(this, null);
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }
        /// <summary>
        /// Asks the host's delegate for factors. It assigns them to inner steps 1 through Count-3,
        /// so the top inner step and the end steps keep their factors.
        /// </summary>
        private void OnSelectGradientClick(object sender, EventArgs e)
        {
            try
            {
                if (m_GradientFn != null)
                {
                    float[] scale = m_GradientFn(m_current.Gradient.Count - 2);
                    for (int i = 1; i < m_current.Gradient.Count - 2; i++)
                        m_current.Gradient[i].StepFactor = scale[i - 1];

                    UpdateGradientBitmap();

                    if (PresetScaleSelected != null)
                        PresetScaleSelected(this, null);
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }
        /// <summary>
        /// Works like the gradient preset, but uses the median delegate.
        /// </summary>
        private void OnSelectMedianClick(object sender, EventArgs e)
        {
            try
            {
                if (m_MedianFn != null)
                {
                    float[] scale = m_MedianFn(m_current.Gradient.Count - 2);
                    for (int i = 1; i < m_current.Gradient.Count - 2; i++)
                        m_current.Gradient[i].StepFactor = scale[i - 1];

                    UpdateGradientBitmap();

                    if (PresetScaleSelected != null)
                        PresetScaleSelected(this, null);
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }
        /// <summary>
        /// Redraws only when the control is larger than the 16-pixel marker column and 8-pixel
        /// margin that UpdateGradientBitmap subtracts.
        /// </summary>
        private void OnResize(object sender, EventArgs e)
        {
            try
            {
                if ((Width > 16) && (Height > 8))
                    UpdateGradientBitmap();
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }
        /// <summary>
        /// Applies the picker's colour to the step named in colourSelect.Tag. A Tag of -1, set
        /// after a delete, matches no step and is ignored.
        /// </summary>
        private void OnColourChanged(object sender, EventArgs e)
        {
            try
            {
                if (colourSelect.Tag is int)
                {
                    int index = (int)colourSelect.Tag;
                    if (index >= 0 && index < m_current.Gradient.Count)
                    {
                        m_current.Gradient[index].StepColour = colourSelect.SelectedColour;
                        // The end steps copy the colour of the first and last inner steps, so the
                        // strip shows no jump at either end.
                        if (index == 1)
                            m_current.Gradient[0].StepColour = colourSelect.SelectedColour;
                        if (index == m_current.Gradient.Count - 2)
                            m_current.Gradient[m_current.Gradient.Count - 1].StepColour = colourSelect.SelectedColour;

                        UpdateGradientBitmap();
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }
        /// <summary>
        /// Leaving or entering the strip drops any drag in progress, so a button released outside
        /// the panel cannot leave a marker stuck to the pointer.
        /// </summary>
        private void OnGradientMouseLeave(object sender, EventArgs e)
        {
            m_iSelectedBound = -1;
        }
        private void OnGradientMouseEnter(object sender, EventArgs e)
        {
            m_iSelectedBound = -1;
        }
        /// <summary>
        /// Drags the grabbed marker. The mouse y is mapped back to a factor and clamped between the
        /// neighbouring steps, so the step order is kept.
        /// </summary>
        private void OnGradientMouseMove(object sender, MouseEventArgs e)
        {
            if (m_iSelectedBound >= 0 && (m_ptMouseDown.X != e.Location.X || m_ptMouseDown.Y != e.Location.Y))
            {
                // This is the inverse of the marker position formula. In a 320-pixel panel, y =
                // 157 gives 1 - 156/312 = 0.5.
                float dNewValue = 1.0f - (float)(e.Location.Y - 1) / (float)(panelGradient.Height - 8);
                if (dNewValue < m_current.Gradient[m_iSelectedBound - 1].StepFactor)
                    m_current.Gradient[m_iSelectedBound].StepFactor = m_current.Gradient[m_iSelectedBound - 1].StepFactor;
                else if (dNewValue > m_current.Gradient[m_iSelectedBound + 1].StepFactor)
                    m_current.Gradient[m_iSelectedBound].StepFactor = m_current.Gradient[m_iSelectedBound + 1].StepFactor;
                else
                    m_current.Gradient[m_iSelectedBound].StepFactor = dNewValue;

                // Recording the move stops the following right-button release from opening a
                // context menu. The stored point lets a repeat event at the same spot do nothing.
                m_bMovedBound = true;
                m_ptMouseDown = e.Location;
                UpdateGradientBitmap();
                Refresh();
            }
        }
        /// <summary>
        /// A right click without a drag, inside the marker column, opens a menu. On a marker the
        /// menu offers delete; in a gap between steps it offers insert.
        /// </summary>
        private void OnGradientMouseUp(object sender, MouseEventArgs e)
        {
            int selectedBound = m_iSelectedBound;
            m_iSelectedBound = -1;

            if (!m_bMovedBound && (e.Button == MouseButtons.Right))
            {
                if (e.Location.X >= panelGradient.Width - 16)
                {
                    // Mouse on hot spot or gradient area - select nearest gradient step right-clicked
                    //  and show colour selection dialogue for that position
                    float dNewValue = 1.0f - (float)(e.Location.Y - 1) / (float)(panelGradient.Height - 8);

                    // No marker was hit, so the new step goes into the gap whose two factors lie
                    // strictly either side of the click. A click exactly on a step's factor finds
                    // no gap and shows no menu.
                    if (selectedBound == -1)
                    {
                        // Add new gradient step at this position
                        int iIndex = -1;
                        for (int i = 0; i < m_current.Gradient.Count - 1; i++)
                        {
                            if (dNewValue > m_current.Gradient[i].StepFactor && dNewValue < m_current.Gradient[i + 1].StepFactor)
                            {
                                iIndex = i;
                                break;
                            }
                        }

                        // With the default palette, a click at factor 0.5 lands between 0.42 at
                        // index 4 and 0.54 at index 5. That gives iIndex = 4, and the new step is
                        // inserted at index 5.
                        if (iIndex >= 0)
                        {
                            ContextMenuStrip menu = new ContextMenuStrip();

                            menu.Items.Add(Localization.LocalizeString(MsgIds.MenuInsertColour), null, new EventHandler(this.OnMenuInsertColour));
                            menu.Items.Add(new ToolStripSeparator());
                            menu.Items.Add(Localization.LocalizeString(MsgIds.MenuCancel));

                            // The menu item carries the lower step index and the clicked factor
                            // for OnMenuInsertColour.
                            menu.Items[0].Tag = new KeyValuePair<int, float>(iIndex, dNewValue);
                            menu.Show(panelGradient.PointToScreen(e.Location));
                        }
                    }
                    else
                    {
                        // Show context menu for gradient step
                        ContextMenuStrip menu = new ContextMenuStrip();

                        menu.Items.Add(Localization.LocalizeString(MsgIds.MenuDeleteColour), null, new EventHandler(this.OnMenuDeleteColour));
                        menu.Items.Add(new ToolStripSeparator());
                        menu.Items.Add(Localization.LocalizeString(MsgIds.MenuCancel));

                        menu.Items[0].Tag = new KeyValuePair<int, float>(selectedBound, dNewValue);
                        // This uses the same more-than-four-steps rule as the grid's delete
                        // buttons.
                        menu.Items[0].Enabled = m_current.Gradient.Count > 4;
                        menu.Show(panelGradient.PointToScreen(e.Location));
                    }
                }
            }
        }
        /// <summary>
        /// Starts a possible drag. The end steps are never grabbed, and a grabbed marker also
        /// selects its grid row.
        /// </summary>
        private void OnGradientMouseDown(object sender, MouseEventArgs e)
        {
            m_iSelectedBound = FindBoundHotspot(e.Location);
            if (m_iSelectedBound == 0 || m_iSelectedBound == m_current.Gradient.Count - 1)
                m_iSelectedBound = -1;
            if (m_iSelectedBound >= 0)
                OnGradStepSelected(panelGradientGrid.Controls["GradPanel" + (m_current.Gradient.Count - (m_iSelectedBound + 2)).ToString()], new EventArgs());

            // The drag state is reset on every press, so only movement after this press counts as
            // a drag.
            m_bMovedBound = false;
            m_ptMouseDown = e.Location;
        }
        /// <summary>
        /// Inserts a step halfway between the tagged step and the one below it. The tag comes from
        /// a grid row's ▼ button or from a menu item.
        /// </summary>
        private void OnMenuInsertColourBelow(object sender, EventArgs e)
        {
            KeyValuePair<int, float> kvpKeyVal = new KeyValuePair<int, float>(0, 0);
            bool bValid = false;

            if ((sender is ToolStripItem) && (((ToolStripItem)sender).Tag is KeyValuePair<int, float>))
            {
                kvpKeyVal = (KeyValuePair<int, float>)((ToolStripItem)sender).Tag;
                bValid = true;
            }
            else if ((sender is Control) && (((Control)sender).Tag is KeyValuePair<int, float>))
            {
                kvpKeyVal = (KeyValuePair<int, float>)((Control)sender).Tag;
                bValid = true;
            }
            if (bValid)
            {
                // For steps at 0.42 and 0.54 at indices 4 and 5 with Key 5, the new factor is
                // 0.48. It is inserted after index 4, so it takes index 5.
                float dNewValue = (m_current.Gradient[kvpKeyVal.Key].StepFactor + m_current.Gradient[kvpKeyVal.Key - 1].StepFactor) / 2.0f;
                ToolStripMenuItem newItem = new ToolStripMenuItem();
                newItem.Tag = new KeyValuePair<int, float>(kvpKeyVal.Key - 1, dNewValue);
                OnMenuInsertColour(newItem, new EventArgs());
            }
        }
        private void OnMenuInsertColourAbove(object sender, EventArgs e)
        {
            if ((sender is ToolStripItem) && (((ToolStripItem)sender).Tag is KeyValuePair<int, float>))
            {
                KeyValuePair<int, float> kvpKeyVal = (KeyValuePair<int, float>)((ToolStripItem)sender).Tag;

                float dNewValue = (m_current.Gradient[kvpKeyVal.Key + 1].StepFactor + m_current.Gradient[kvpKeyVal.Key].StepFactor) / 2.0f;
                ToolStripMenuItem newItem = new ToolStripMenuItem();
                newItem.Tag = new KeyValuePair<int, float>(kvpKeyVal.Key, dNewValue);
                OnMenuInsertColour(newItem, new EventArgs());
            }
        }
        /// <summary>
        /// Inserts a step after the step index in the tag's key, at the factor in its value. It
        /// then selects the new step in both the picker and the grid.
        /// </summary>
        private void OnMenuInsertColour(object sender, EventArgs e)
        {
            if ((sender is ToolStripItem) && (((ToolStripItem)sender).Tag is KeyValuePair<int, float>))
            {
                KeyValuePair<int, float> kvpKeyVal = (KeyValuePair<int, float>)((ToolStripItem)sender).Tag;

                // The colour is the channel-by-channel integer average of the two neighbours. A
                // new step next to an end takes that end's colour instead, so the end stays
                // matched to its nearest inner step.
                GradientPalette.GradientPaletteStep newStep = new GradientPalette.GradientPaletteStep(
                    kvpKeyVal.Value,
                    Color.FromArgb(
                        (m_current.Gradient[kvpKeyVal.Key].StepColour.A + m_current.Gradient[kvpKeyVal.Key + 1].StepColour.A) / 2,
                        (m_current.Gradient[kvpKeyVal.Key].StepColour.R + m_current.Gradient[kvpKeyVal.Key + 1].StepColour.R) / 2,
                        (m_current.Gradient[kvpKeyVal.Key].StepColour.G + m_current.Gradient[kvpKeyVal.Key + 1].StepColour.G) / 2,
                        (m_current.Gradient[kvpKeyVal.Key].StepColour.B + m_current.Gradient[kvpKeyVal.Key + 1].StepColour.B) / 2));

                // Handle special cases at top and bottom.
                if (kvpKeyVal.Key == 0)
                    newStep.StepColour = m_current.Gradient[0].StepColour;
                else if (kvpKeyVal.Key == m_current.Gradient.Count - 2)
                    newStep.StepColour = m_current.Gradient[m_current.Gradient.Count - 1].StepColour;

                // Every step above the insertion point shifts up by one index. The grid is rebuilt
                // below, so row tags follow.
                m_current.Gradient.Insert(kvpKeyVal.Key + 1, newStep);

                colourSelect.SelectedColour = newStep.StepColour;
                colourSelect.Tag = kvpKeyVal.Key + 1;

                UpdateGradientBitmap();
                // After the insert, the new step's index is Key+1 and Count has grown, so its row
                // is Count - (Key+1) - 2.
                OnGradStepSelected(panelGradientGrid.Controls["GradPanel" + (m_current.Gradient.Count - (kvpKeyVal.Key + 3)).ToString()], new EventArgs());
            }
        }
        /// <summary>
        /// Removes the tagged step and selects a neighbouring row. The tag comes from a grid row's
        /// X button or from the marker menu.
        /// </summary>
        private void OnMenuDeleteColour(object sender, EventArgs e)
        {
            KeyValuePair<int, float> kvpKeyVal = new KeyValuePair<int, float>(0, 0);
            bool bValid = false;

            if ((sender is ToolStripItem) && (((ToolStripItem)sender).Tag is KeyValuePair<int, float>))
            {
                kvpKeyVal = (KeyValuePair<int, float>)((ToolStripItem)sender).Tag;
                bValid = true;
            }
            else if ((sender is Control) && (((Control)sender).Tag is KeyValuePair<int, float>))
            {
                kvpKeyVal = (KeyValuePair<int, float>)((Control)sender).Tag;
                bValid = true;
            }
            if (bValid)
            {
                // Removing a step shifts the ones above it down by one index.
                m_current.Gradient.RemoveAt(kvpKeyVal.Key);

                // Fix up top and bottom colours
                if (kvpKeyVal.Key == 1)
                    m_current.Gradient[0].StepColour = m_current.Gradient[1].StepColour;
                // Count has already dropped here, so this case is the removal of the old top inner
                // step. The top end then takes the colour of the new top inner step.
                if (kvpKeyVal.Key == m_current.Gradient.Count - 1)
                    m_current.Gradient[m_current.Gradient.Count - 1].StepColour = m_current.Gradient[m_current.Gradient.Count - 2].StepColour;

                // -1 unbinds the picker, so a colour change before the next selection does
                // nothing.
                colourSelect.Tag = -1;

                UpdateGradientBitmap();

                // The step below the deleted one is selected. If that is the bottom end, step 1 is
                // selected instead, because end steps have no row.
                int iIndex = kvpKeyVal.Key - 1;
                if (iIndex == 0)
                    iIndex += 1;
                OnGradStepSelected(panelGradientGrid.Controls["GradPanel" + (m_current.Gradient.Count - (iIndex + 2)).ToString()], new EventArgs());
            }
        }
        /// <summary>
        /// Only resets the name. The current gradient is kept as the starting point for the new
        /// palette.
        /// </summary>
        private void OnNewPalette(object sender, EventArgs e)
        {
            textBoxPalette.Text = Localization.LocalizeString(MsgIds.UntitledPalette);
        }
        /// <summary>
        /// Adds m_current to the template list, or overwrites a same-named editable template after
        /// confirmation, and then writes the file at once.
        /// </summary>
        private void OnSavePalette(object sender, EventArgs e)
        {
            bool bSave = true;
            if (String.IsNullOrEmpty(m_current.Name))
            {
                Localization.LocalizeMsgBox(FindForm(), MsgIds.ErrBlankPaletteName, MessageBoxIcon.Exclamation);
                return;
            }
            foreach (GradientPalette existing in comboBoxPalettes.Items)
            {
                // Names are compared case-sensitively here, unlike the case-insensitive renaming
                // of template copies.
                if (String.Compare(existing.Name, textBoxPalette.Text) == 0 && existing.ReadOnly)
                {
                    Localization.LocalizeMsgBox(FindForm(), MsgIds.ErrReadOnlyPaletteName, MessageBoxIcon.Exclamation);
                    bSave = false;
                    break;
                }
                else if (String.Compare(existing.Name, textBoxPalette.Text) == 0)
                {
                    if (DialogResult.Yes == Localization.LocalizeMsgBox(FindForm(), MsgIds.QueryOverwritePalette, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                    {
                        GradientPalette updated = new GradientPalette(m_current, false);
                        // An overwrite replaces only the gradient. The template's name and
                        // read-only flag stay as they were.
                        existing.Gradient = updated.Gradient;
                        SavePalettes();
                    }
                    bSave = false;
                    break;
                }
            }
            // Stores a copy, so later edits to m_current do not change the saved template.
            if (bSave)
            {
                GradientPalette newPalette = new GradientPalette(m_current, false);
                comboBoxPalettes.Items.Add(newPalette);
                SavePalettes();
            }
        }
        /// <summary>
        /// Deletes the template whose name matches the text box, after confirmation, and saves at
        /// once. Read-only templates are refused.
        /// </summary>
        private void OnDeletePalette(object sender, EventArgs e)
        {
            foreach (object obj in comboBoxPalettes.Items)
            {
                GradientPalette existing = (GradientPalette)obj;
                if (String.Compare(existing.Name, textBoxPalette.Text) == 0 && existing.ReadOnly)
                {
                    Localization.LocalizeMsgBox(FindForm(), MsgIds.ErrDeleteReadOnlyPalette, MessageBoxIcon.Exclamation);
                    break;
                }
                else if (String.Compare(existing.Name, textBoxPalette.Text) == 0)
                {
                    if (DialogResult.Yes == Localization.LocalizeMsgBox(FindForm(), MsgIds.QueryDeletePalette, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                    {
                        // The loop ends right after the removal, so the enumeration never
                        // continues over the changed collection.
                        comboBoxPalettes.Items.Remove(obj);
                        SavePalettes();
                    }
                    break;
                }
            }
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            base.Dispose(disposing);
        }
        /// <summary>
        /// The strip that shows the gradient and takes marker drags and right-clicks.
        /// </summary>
        ImagePanel panelGradient;
        /// <summary>
        /// The palette being edited; every handler reads and changes this instance.
        /// </summary>
        private GradientPalette m_current;
        /// <summary>
        /// Pointer position at mouse-down, updated on each drag step.
        /// </summary>
        private System.Drawing.Point m_ptMouseDown;
        /// <summary>
        /// Set once a marker has been dragged since the last press. A right-button release is
        /// ignored while it is set.
        /// </summary>
        private bool m_bMovedBound = false;
        /// <summary>
        /// Scale for the Absolute column; replaced through Maximum.
        /// </summary>
        private double m_dMaxIntensity = 1224354343;
        /// <summary>
        /// Index of the marker being dragged, or -1 when none is.
        /// </summary>
        private int m_iSelectedBound = -1;
        /// <summary>
        /// Copied into each palette returned by LivePalette. This control does not otherwise read
        /// them.
        /// </summary>
        public double LogCoefficient;
        public double ExpCoefficient;
        private ColourSelect colourSelect;
        /// <summary>
        /// Supplies the gradient and median presets; while they are null, their toolbar buttons
        /// stay hidden.
        /// </summary>
        private ScalingFunctionDelegate m_GradientFn = null;
        private ScalingFunctionDelegate m_MedianFn = null;
        private System.Windows.Forms.ToolStrip toolStripOptions;
        private System.Windows.Forms.ToolStripButton toolStripButtonLinear;
        private System.Windows.Forms.ToolStripButton toolStripButtonLog;
        private System.Windows.Forms.ToolStripButton toolStripButtonExp;
        private System.Windows.Forms.ToolStripButton toolStripButtonGradient;
        private System.Windows.Forms.ToolStripButton toolStripButtonMedian;
        private System.Windows.Forms.Label labelPalette;
        private System.Windows.Forms.ToolStripButton toolStripButtonNewPalette;
        private System.Windows.Forms.ToolStripButton toolStripButtonSavePalette;
        private System.Windows.Forms.ToolStripButton toolStripButtonDeletePalette;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ComboBox comboBoxPalettes;
        private System.Windows.Forms.TextBox textBoxPalette;
        private System.Windows.Forms.Label labelTemplate;
        private System.Windows.Forms.Panel panelGradientGrid;
        private System.Windows.Forms.Label labelAbsoluteCol;
        private System.Windows.Forms.Label labelRelativeCol;
        private System.Windows.Forms.Label labelColourCol;

        /// <summary>
        /// Lays out the fixed controls. Grid rows are created later by UpdateGradientGrid, the
        /// gradient and median buttons start hidden until their delegates are set, and the strip is
        /// anchored top and bottom so that its height follows the control.
        /// </summary>
        private void InitializeComponent()
        {
            this.toolStripOptions = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonNewPalette = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonSavePalette = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonDeletePalette = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonLinear = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonLog = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonExp = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonGradient = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonMedian = new System.Windows.Forms.ToolStripButton();
            this.labelPalette = new System.Windows.Forms.Label();
            this.comboBoxPalettes = new System.Windows.Forms.ComboBox();
            this.textBoxPalette = new System.Windows.Forms.TextBox();
            this.labelTemplate = new System.Windows.Forms.Label();
            this.panelGradientGrid = new System.Windows.Forms.Panel();
            this.labelAbsoluteCol = new System.Windows.Forms.Label();
            this.labelRelativeCol = new System.Windows.Forms.Label();
            this.labelColourCol = new System.Windows.Forms.Label();
            this.colourSelect = new Norrato.TOFDS.UserInterface.ColourSelect();
            this.panelGradient = new Norrato.TOFDS.UserInterface.ImagePanel();
            this.toolStripOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripOptions
            // 
            this.toolStripOptions.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripOptions.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonNewPalette,
            this.toolStripButtonSavePalette,
            this.toolStripButtonDeletePalette,
            this.toolStripSeparator1,
            this.toolStripButtonLinear,
            this.toolStripButtonLog,
            this.toolStripButtonExp,
            this.toolStripButtonGradient,
            this.toolStripButtonMedian});
            this.toolStripOptions.Location = new System.Drawing.Point(0, 0);
            this.toolStripOptions.Name = "toolStripOptions";
            this.toolStripOptions.Size = new System.Drawing.Size(642, 25);
            this.toolStripOptions.TabIndex = 7;
            this.toolStripOptions.Text = "toolStrip1";
            // 
            // toolStripButtonNewPalette
            // 
            this.toolStripButtonNewPalette.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonNewPalette.Image = global::Norrato.TOFDS.UserInterface.Properties.Resources.NewPalette;
            this.toolStripButtonNewPalette.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonNewPalette.Name = "toolStripButtonNewPalette";
            this.toolStripButtonNewPalette.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonNewPalette.ToolTipText = "New palette";
            this.toolStripButtonNewPalette.Click += new System.EventHandler(this.OnNewPalette);
            // 
            // toolStripButtonSavePalette
            // 
            this.toolStripButtonSavePalette.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonSavePalette.Image = global::Norrato.TOFDS.UserInterface.Properties.Resources.SavePalette;
            this.toolStripButtonSavePalette.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonSavePalette.Name = "toolStripButtonSavePalette";
            this.toolStripButtonSavePalette.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonSavePalette.ToolTipText = "Save palette";
            this.toolStripButtonSavePalette.Click += new System.EventHandler(this.OnSavePalette);
            // 
            // toolStripButtonDeletePalette
            // 
            this.toolStripButtonDeletePalette.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonDeletePalette.Image = global::Norrato.TOFDS.UserInterface.Properties.Resources.DeletePalette;
            this.toolStripButtonDeletePalette.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonDeletePalette.Name = "toolStripButtonDeletePalette";
            this.toolStripButtonDeletePalette.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonDeletePalette.ToolTipText = "Delete palette";
            this.toolStripButtonDeletePalette.Click += new System.EventHandler(this.OnDeletePalette);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripButtonLinear
            // 
            this.toolStripButtonLinear.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonLinear.Image = global::Norrato.TOFDS.UserInterface.Properties.Resources.Linear;
            this.toolStripButtonLinear.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonLinear.Name = "toolStripButtonLinear";
            this.toolStripButtonLinear.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonLinear.ToolTipText = "Linear colour assignment";
            this.toolStripButtonLinear.Click += new System.EventHandler(this.OnSelectLinearClick);
            // 
            // toolStripButtonLog
            // 
            this.toolStripButtonLog.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonLog.Image = global::Norrato.TOFDS.UserInterface.Properties.Resources.Log;
            this.toolStripButtonLog.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonLog.Name = "toolStripButtonLog";
            this.toolStripButtonLog.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonLog.ToolTipText = "Assign colours using intensity logarithm";
            this.toolStripButtonLog.Click += new System.EventHandler(this.OnSelectLogClick);
            // 
            // toolStripButtonExp
            // 
            this.toolStripButtonExp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonExp.Image = global::Norrato.TOFDS.UserInterface.Properties.Resources.Exp;
            this.toolStripButtonExp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonExp.Name = "toolStripButtonExp";
            this.toolStripButtonExp.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonExp.ToolTipText = "Assign colours using intensity exponential";
            this.toolStripButtonExp.Click += new System.EventHandler(this.OnSelectExpClick);
            // 
            // toolStripButtonGradient
            // 
            this.toolStripButtonGradient.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonGradient.Image = global::Norrato.TOFDS.UserInterface.Properties.Resources.Gradient;
            this.toolStripButtonGradient.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonGradient.Name = "toolStripButtonGradient";
            this.toolStripButtonGradient.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonGradient.ToolTipText = "Assign colours using intensity gradients";
            this.toolStripButtonGradient.Click += new System.EventHandler(this.OnSelectGradientClick);
            this.toolStripButtonGradient.Visible = false;
            // 
            // toolStripButtonMedian
            // 
            this.toolStripButtonMedian.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonMedian.Image = global::Norrato.TOFDS.UserInterface.Properties.Resources.Median;
            this.toolStripButtonMedian.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonMedian.Name = "toolStripButtonMedian";
            this.toolStripButtonMedian.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonMedian.ToolTipText = "Assign colours using sorted intensities";
            this.toolStripButtonMedian.Click += new System.EventHandler(this.OnSelectMedianClick);
            this.toolStripButtonMedian.Visible = false;
            // 
            // labelPalette
            // 
            this.labelPalette.AutoSize = true;
            this.labelPalette.Location = new System.Drawing.Point(9, 31);
            this.labelPalette.Name = "labelPalette";
            this.labelPalette.Size = new System.Drawing.Size(43, 13);
            this.labelPalette.TabIndex = 8;
            this.labelPalette.Text = "Palette:";
            // 
            // comboBoxPalettes
            // 
            this.comboBoxPalettes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxPalettes.FormattingEnabled = true;
            this.comboBoxPalettes.Location = new System.Drawing.Point(419, 28);
            this.comboBoxPalettes.Name = "comboBoxPalettes";
            this.comboBoxPalettes.Size = new System.Drawing.Size(218, 21);
            this.comboBoxPalettes.TabIndex = 9;
            // 
            // textBoxPalette
            // 
            this.textBoxPalette.Location = new System.Drawing.Point(58, 28);
            this.textBoxPalette.Name = "textBoxPalette";
            this.textBoxPalette.Size = new System.Drawing.Size(181, 20);
            this.textBoxPalette.TabIndex = 10;
            this.textBoxPalette.TextChanged += new System.EventHandler(this.OnPaletteNameChanged);
            // 
            // labelTemplate
            // 
            this.labelTemplate.AutoSize = true;
            this.labelTemplate.Location = new System.Drawing.Point(359, 31);
            this.labelTemplate.Name = "labelTemplate";
            this.labelTemplate.Size = new System.Drawing.Size(54, 13);
            this.labelTemplate.TabIndex = 13;
            this.labelTemplate.Text = "Template:";
            // 
            // panelGradientGrid
            // 
            this.panelGradientGrid.AutoScroll = true;
            this.panelGradientGrid.Location = new System.Drawing.Point(47, 90);
            this.panelGradientGrid.Name = "panelGradientGrid";
            this.panelGradientGrid.Size = new System.Drawing.Size(284, 295);
            this.panelGradientGrid.TabIndex = 14;
            // 
            // labelAbsoluteCol
            // 
            this.labelAbsoluteCol.Location = new System.Drawing.Point(227, 65);
            this.labelAbsoluteCol.Name = "labelAbsoluteCol";
            this.labelAbsoluteCol.Size = new System.Drawing.Size(90, 18);
            this.labelAbsoluteCol.TabIndex = 16;
            this.labelAbsoluteCol.Text = "Absolute";
            this.labelAbsoluteCol.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelRelativeCol
            // 
            this.labelRelativeCol.Location = new System.Drawing.Point(142, 65);
            this.labelRelativeCol.Name = "labelRelativeCol";
            this.labelRelativeCol.Size = new System.Drawing.Size(79, 18);
            this.labelRelativeCol.TabIndex = 17;
            this.labelRelativeCol.Text = "Relative";
            this.labelRelativeCol.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelColourCol
            // 
            this.labelColourCol.Location = new System.Drawing.Point(91, 65);
            this.labelColourCol.Name = "labelColourCol";
            this.labelColourCol.Size = new System.Drawing.Size(45, 18);
            this.labelColourCol.TabIndex = 18;
            this.labelColourCol.Text = "Colour";
            this.labelColourCol.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // colourSelect
            // 
            this.colourSelect.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.colourSelect.Location = new System.Drawing.Point(337, 65);
            this.colourSelect.MaximumSize = new System.Drawing.Size(300, 320);
            this.colourSelect.MinimumSize = new System.Drawing.Size(300, 320);
            this.colourSelect.Name = "colourSelect";
            this.colourSelect.SelectedColour = System.Drawing.Color.Black;
            this.colourSelect.Size = new System.Drawing.Size(300, 320);
            this.colourSelect.TabIndex = 6;
            // 
            // panelGradient
            // 
            this.panelGradient.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.panelGradient.Location = new System.Drawing.Point(12, 65);
            this.panelGradient.Name = "panelGradient";
            this.panelGradient.Size = new System.Drawing.Size(29, 320);
            this.panelGradient.TabIndex = 0;
            // 
            // GradientPaletteSelect
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(642, 400);
            this.Controls.Add(this.labelColourCol);
            this.Controls.Add(this.labelRelativeCol);
            this.Controls.Add(this.labelAbsoluteCol);
            this.Controls.Add(this.panelGradientGrid);
            this.Controls.Add(this.labelTemplate);
            this.Controls.Add(this.textBoxPalette);
            this.Controls.Add(this.comboBoxPalettes);
            this.Controls.Add(this.labelPalette);
            this.Controls.Add(this.toolStripOptions);
            this.Controls.Add(this.colourSelect);
            this.Controls.Add(this.panelGradient);
            this.Name = "GradientPaletteSelect";
            this.Text = "GradientPaletteSelect";
            this.toolStripOptions.ResumeLayout(false);
            this.toolStripOptions.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
