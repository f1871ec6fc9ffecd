using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Norrato.TOFDS.GlobalObject;

namespace Norrato.TOFDS.UserInterface
{
    /// <summary>
    /// Provides interface through which user can select a color.
    /// </summary>
    public partial class ColourSelect : UserControl, ILocalisedControl
    {        
        #region Data members

        private Color m_selectedColour = Color.Black;

        /// <summary>
        /// Hue, Saturation bitmap static as this is a fixed size
        /// </summary>
        static Bitmap HSLBitmap;
        
        #endregion

        #region Public events

        /// <summary>
        /// Can fire several times for one gesture: on each value change, then again on mouse up, or
        /// on mouse leave during a drag, of the graph or trackbars.
        /// </summary>
        public event EventHandler ColourChanged;

        #endregion

        /// <summary>
        /// Built once and shared by every instance as a BackgroundImage, so no instance should
        /// dispose it.
        /// </summary>
        static ColourSelect()
        {
            // Create 360x360 graph of Hue,Saturation to colour mapping
            HSLBitmap = CreateHSLBitmap();
        }

        #region Public properties

        /// <summary>
        /// Gets or sets the selected color shown in dialog box.
        /// </summary>
        public Color SelectedColour
        {
            get { return m_selectedColour; }
            // The setter never raises ColourChanged. It also shows panelPrevious, filled with the
            // new value. Every control handler is unhooked first, because otherwise assigning Red
            // would run OnRGBChanged with the old Green and Blue and overwrite m_selectedColour.
            set 
            { 
                m_selectedColour = value;

                // Set the previous colour rectangle
                this.panelPrevious.BackColor = value;
                this.panelPrevious.Visible = true;
                this.labelPrev.Visible = true;

                // try/finally guarantees the handlers are re-attached even if an assignment
                // throws, for example on a value outside a control's Minimum..Maximum. Removing
                // with a new EventHandler works because delegates compare equal by target and
                // method.
                try
                {
                    // Disable event handlers
                    this.trackBarAlpha.ValueChanged -= new EventHandler(OnRGBChanged);
                    this.numericUpDownRed.ValueChanged -= new EventHandler(OnRGBChanged);
                    this.numericUpDownGreen.ValueChanged -= new EventHandler(OnRGBChanged);                
                    this.numericUpDownBlue.ValueChanged -= new EventHandler(OnRGBChanged);
                    this.numericUpDownHue.ValueChanged -= new EventHandler(OnHSLChanged);
                    this.numericUpDownSat.ValueChanged -= new EventHandler(OnHSLChanged);
                    this.numericUpDownLum.ValueChanged -= new EventHandler(OnHSLChanged);
                    this.trackBarLum.ValueChanged -= new EventHandler(OnHSLChanged);

                    this.trackBarAlpha.Value = (int)m_selectedColour.A;
                    this.numericUpDownRed.Value = (decimal)m_selectedColour.R;
                    this.numericUpDownGreen.Value = m_selectedColour.G;
                    this.numericUpDownBlue.Value = m_selectedColour.B;

                    // Calculate the HSL values from the RGB
                    float H, S, L;
                    ColourSelect.Colour2HSL(this.m_selectedColour, out H, out S, out L);
                    // Same 0..240 scaling as OnRGBChanged. trackBarLum uses 0..360, so L 0.5 gives
                    // 120 on the numeric control and 180 on the trackbar.
                    this.numericUpDownHue.Value = (decimal)((int)(H * 240f / 359f));
                    this.numericUpDownSat.Value = (decimal)((int)(S * 240f));
                    this.numericUpDownLum.Value = (decimal)((int)(L * 240f));
                    this.trackBarLum.Value = ((int)(L * 360f));

                    this.SetTestColour(m_selectedColour, H, S);
                }
                finally
                {
                    // Enable event handlers
                    this.trackBarAlpha.ValueChanged += new EventHandler(OnRGBChanged);
                    this.numericUpDownRed.ValueChanged += new EventHandler(OnRGBChanged);
                    this.numericUpDownGreen.ValueChanged += new EventHandler(OnRGBChanged);
                    this.numericUpDownBlue.ValueChanged += new EventHandler(OnRGBChanged);
                    this.numericUpDownHue.ValueChanged += new EventHandler(OnHSLChanged);
                    this.numericUpDownSat.ValueChanged += new EventHandler(OnHSLChanged);
                    this.numericUpDownLum.ValueChanged += new EventHandler(OnHSLChanged);
                    this.trackBarLum.ValueChanged += new EventHandler(OnHSLChanged);
                }
            }
        }

        /// <summary>
        /// Flag to indicate whether the mouse is currently been clicked on the Hue/Lum graph
        /// and if is being dragged around the image
        /// </summary>
        public bool AdjustHueSat
        {
            get { return this.m_bAdjustHueSat; }
        }

        /// <summary>
        /// Flag to indicate whether the mouse is currently been clicked on the Lum trackbar
        /// </summary>
        public bool AdjustTrackBarLum
        {
            get { return this.m_bAdjustTrackBarLum; }
        }

        /// <summary>
        /// Flag to indicate whether the mouse is currently been clicked on the alpha trackbar
        /// </summary>
        public bool AdjustTrackBarAlpha
        {
            get { return this.m_bAdjustTrackBarAlpha; }
        }

        #endregion

        /// <summary>
        /// InitializeComponent must run first: CreateColourPanels reads label1.TabIndex. Handlers
        /// are attached after the designer sets trackBarAlpha.Value to 255, so that assignment
        /// raises nothing.
        /// </summary>
        public ColourSelect()
        {
            InitializeComponent();
            
            // Create the color pixel boxes preset colours
            CreateColourPanels();

            // Initialize HSL graph window to Saturation and L=0.5
            panelHueSat.BackgroundImageLayout = ImageLayout.Stretch;
            panelHueSat.BackgroundImage = HSLBitmap;
            // Display a cross hair/plus type image to represent the
            // selected point.
            panelHueSat.Overlay = Norrato.TOFDS.UserInterface.Properties.Resources.HueSatPos;

            // Establish event handler for user clicks in the hue/lum graph
            panelHueSat.MouseDown += new MouseEventHandler(OnHueSatMouseDown);
            panelHueSat.MouseMove += new MouseEventHandler(OnHueSatMouseMove);
            panelHueSat.MouseUp += new MouseEventHandler(OnHueSatMouseUp);
            panelHueSat.MouseEnter += new EventHandler(OnHueSatMouseEnter);
            panelHueSat.MouseLeave += new EventHandler(OnHueSatMouseLeave);

            trackBarAlpha.ValueChanged += new EventHandler(OnRGBChanged);
            trackBarAlpha.MouseLeave += new EventHandler(OnTrackBarAlphaMouseLeave);
            trackBarAlpha.MouseDown += new MouseEventHandler(OnTrackBarAlphaMouseDown);
            trackBarAlpha.MouseUp += new MouseEventHandler(OnTrackBarAlphaMouseUp);
            trackBarAlpha.Scroll += new EventHandler(OnTrackBarAlphaScroll);

            numericUpDownRed.ValueChanged += new EventHandler(OnRGBChanged);
            numericUpDownGreen.ValueChanged += new EventHandler(OnRGBChanged);
            numericUpDownBlue.ValueChanged += new EventHandler(OnRGBChanged);

            numericUpDownLum.ValueChanged += new EventHandler(OnHSLChanged);
            numericUpDownSat.ValueChanged += new EventHandler(OnHSLChanged);
            numericUpDownHue.ValueChanged += new EventHandler(OnHSLChanged);
            
            trackBarLum.ValueChanged += new EventHandler(OnHSLChanged);
            trackBarLum.MouseLeave += new EventHandler(OnTrackBarLumMouseLeave);
            trackBarLum.MouseDown += new MouseEventHandler(OnTrackBarLumMouseDown);
            trackBarLum.MouseUp += new MouseEventHandler(OnTrackBarLumMouseUp);
            trackBarLum.Scroll += new EventHandler(OnTrackBarLumMouseScroll);
        }

        /// <summary>
        /// Builds 12 rows of 4 swatches, which is 48 panels. Preferences.OrderOfColours must hold
        /// at least 48 colours, otherwise indexing throws IndexOutOfRangeException.
        /// </summary>
        private void CreateColourPanels()
        {
            Color[] ColorArray = Preferences.OrderOfColours;
            Point PanelLoc = new Point(3, 17);
            int iIndex = 1;
            for (int r = 1; r <= 12; ++r)
            {
                for (int c = 1; c <= 4; ++c)
                {
                    Panel newPanel = new Panel();

                    newPanel.BackColor = ColorArray[iIndex - 1];
                    newPanel.BorderStyle = BorderStyle.FixedSingle;
                    // Panels are 16 pixels wide, on a 19-pixel horizontal and 22-pixel vertical
                    // pitch. Panel 5 (r = 2, c = 1) sits at (3, 39), and column 4 ends at x = 76,
                    // left of panelHueSat at 79.
                    newPanel.Location = new Point(PanelLoc.X + ((c - 1) * 19), PanelLoc.Y + ((r - 1) * 22));
                    newPanel.Name = "panel" + iIndex.ToString();
                    newPanel.Size = new Size(16, 16);
                    // Swatch n gets label1.TabIndex + n.
                    newPanel.TabIndex = this.label1.TabIndex + iIndex;
                    // Every swatch shares one handler, which takes the colour from the sender's
                    // BackColor.
                    newPanel.Click += new System.EventHandler(this.OnColourSelected);

                    Controls.Add(newPanel);
                    ++iIndex;
                }   
            }
        }

        /// <summary>
        /// Creates the initial Hue vs. Sat graph to provide backdrop for
        /// the ColourSelect form.  The graph is 360 units tall by 360 units wide
        /// creating a 129600 pixel bitmap.  For Hue the graph spans a complete colour
        /// wheel from 0..359 where values outside 0..359 should use a modulo function.
        /// For Saturation the graph ranges from 0 => 0 and 1 => 360.
        /// </summary>
        /// <returns>Drawn initial Hue/Sat graph</returns>
        private static Bitmap CreateHSLBitmap()
        {
            Bitmap bitmap = new Bitmap(360, 360);
            BitmapData bitmapData = null;

            bitmapData = bitmap.LockBits(new Rectangle(0, 0, 360, 360), 
                            System.Drawing.Imaging.ImageLockMode.ReadWrite, 
                            System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            IntPtr pbits = bitmapData.Scan0;
            int iStride = bitmapData.Stride;
            int iNextPixel, iPixelRowEnd;
            // The first row written is the bottom one, and each pass moves up one stride. Row i
            // holds saturation i / 360, so grey (S = 0) is at the bottom and S = 359/360 is at the
            // top. This matches fSat = 1 - Y / Height in the mouse handlers.
            int r = 359 * iStride;
            for (int i = 0; i < 360; ++i)
            {
                iNextPixel = r;
                iPixelRowEnd = iNextPixel + (360 * 4);
                
                // Colour rows from left to right so the starting point H = 0
                int iHue = 0;
                for (; iNextPixel < iPixelRowEnd; iNextPixel += 4)
                {
                    // Create the colour based on the Hue,Saturation,Luminesence
                    Color clr = ColourSelect.HSL2Colour(iHue, (float)((float)i / 360.0f), 0.5f);
                    // Store as a 32 bit pixel in the bitmap.
                    int iValue = ((int)clr.A << 24) | ((int)clr.R << 16) | ((int)clr.G << 8) | ((int)clr.B);

                    System.Runtime.InteropServices.Marshal.WriteInt32(pbits, iNextPixel, (int)iValue);
                    
                    ++iHue;
                }

                r -= iStride;
            }

            bitmap.UnlockBits(bitmapData);

            return bitmap;
        }

        /// <summary>
        /// Creates an Ascending bitmap of Alpha to colour transition graph
        /// </summary>
        /// <param name="clr">Base colour of graph</param>
        /// <param name="iWidth">Width of the bitmap</param>
        /// <param name="iHeight">Height of the bitmap</param>
        /// <returns>Alpha bitmap</returns>
        private Bitmap CreateAlphaBitmap(Color clr, int iWidth, int iHeight)
        {
            Bitmap bitmap = new Bitmap(iWidth, iHeight);
            BitmapData bitmapData = null;

            bitmapData = bitmap.LockBits(new Rectangle(0, 0, iWidth, iHeight),
                System.Drawing.Imaging.ImageLockMode.ReadWrite,
                System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            IntPtr pbits = bitmapData.Scan0;
            int iStride = bitmapData.Stride;
            int iNextPixel, iPixelRowEnd;
            int r = (iHeight - 1) * iStride;
            for (int i = 0; i < iHeight; ++i)
            {
                iNextPixel = r;
                iPixelRowEnd = iNextPixel + (iWidth * 4);

                int iAlpha = 0;
                for (; iNextPixel < iPixelRowEnd; iNextPixel += 4)
                {
                    // Create the colour based on the alpha colour...
                    Color clrSrc = Color.FromArgb((int)((float)iAlpha * 255f) / iWidth, clr);

                    // Store as a 32 bit pixel in the bitmap.
                    int iValue = ((int)clrSrc.A << 24) | ((int)clrSrc.R << 16) | ((int)clrSrc.G << 8) | ((int)clrSrc.B);

                    System.Runtime.InteropServices.Marshal.WriteInt32(pbits, iNextPixel, (int)iValue);

                    ++iAlpha;
                }

                r -= iStride;
            }

            bitmap.UnlockBits(bitmapData);

            return bitmap;
        }

        /// <summary>
        /// Creates rising Luminesence graph for selected H,S values
        /// </summary>
        /// <param name="H">Hue colour</param>
        /// <param name="S">Saturation value</param>
        /// <param name="iWidth">Width of the bitmap</param>
        /// <param name="iHeight">Height of the bitmap</param>
        /// <returns>Bitmap containing shades of Lum for selected H,S</returns>
        private Bitmap CreateLuminescenceBitmap(float H, float S, int iWidth, int iHeight)
        {
            Bitmap bitmap = new Bitmap(iWidth, iHeight);
            BitmapData bitmapData = null;

            bitmapData = bitmap.LockBits(new Rectangle(0, 0, iWidth, iHeight),
                            System.Drawing.Imaging.ImageLockMode.ReadWrite,
                            System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            IntPtr pbits = bitmapData.Scan0;
            int iStride = bitmapData.Stride;
            int iNextPixel, iPixelRowEnd;
            
            // Start from the bottom of the bitmap and work up scanning horizontally,
            // hence subtract from stride.
            int r = (iHeight - 1) * iStride;
            for (int i = 0; i < iHeight; ++i)
            {
                iNextPixel = r;
                iPixelRowEnd = iNextPixel + (iWidth * 4);

                int iLum = 0;
                for (; iNextPixel < iPixelRowEnd; iNextPixel += 4)
                {
                    // Create the colour based on the Hue,Saturation,Luminesence
                    Color clrSrc = HSL2Colour(H, S, (float)((float)i / (float)iHeight));

                    // Store as a 32 bit pixel in the bitmap.
                    int iValue = ((int)clrSrc.A << 24) | ((int)clrSrc.R << 16) | ((int)clrSrc.G << 8) | ((int)clrSrc.B);

                    System.Runtime.InteropServices.Marshal.WriteInt32(pbits, iNextPixel, (int)iValue);

                    ++iLum;
                }

                r -= iStride;
            }

            bitmap.UnlockBits(bitmapData);

            return bitmap;
        }

        /// <summary>
        /// Converts an RGB colour to an associated HSL colour value
        /// http://www.easyrgb.com/math.php?MATH=M19#text19
        /// </summary>
        /// <param name="c">Colour to convert</param>
        /// <param name="H">Hue</param>
        /// <param name="S">Saturation</param>
        /// <param name="L">Luminesence</param>
        public static void Colour2HSL(Color c, out float H, out float S, out float L)
        {
            // This should work rather nicely split up the color components to r,g and b
            float r = (float)((double)c.R / 255.0);
            float g = (float)((double)c.G / 255.0);
            float b = (float)((double)c.B / 255.0);

            float Max = (float)(Math.Max(Math.Max(r, g), b));
            float Min = (float)(Math.Min(Math.Min(r, g), b));
            float Delta = Max - Min;

            H = 0;
            S = 0;
            L = (float)((Max + Min) / 2.0);

            // A grey input (Max equal to Min) leaves H and S at 0, and the saturation division
            // below never runs. Its divisor 1 - |2L - 1| is zero only when L is 0 or 1, which
            // requires Max == Min, so the divisor is never zero.
            if (Delta != 0.0)
            {
                // Get the hue
                if (r == Max)
                {
                    // (g - b) / Delta lies in -1..1 here, so the % 6 has no effect. A negative
                    // result is wrapped below: r = 1, g = 0, b = 0.5 gives -30, stored as 330.
                    H = (float)(60.0 * (((g - b) / Delta % 6.0)));
                }
                else
                {
                    if (g == Max)
                    {
                        H = (float)(60.0 * (((b - r) / Delta) + 2.0));
                    }
                    else
                    {
                        if (b == Max)
                        {
                            H = (float)(60.0 * (((r - g) / Delta) + 4.0));
                        }
                    }
                }

                // Put the final colour range back to 0..359
                if (H < 0)
                    H = 360 + H;
                else if (H >= 360)
                    H = H - 360;

                // Get the Saturation
                S = (float)(Delta / (1.0 - Math.Abs(2 * L - 1)));
            }
        }

        /// <summary>
        /// Converts HSL colour to a RGB colour
        /// </summary>
        /// <param name="H">H in range 0..360</param>
        /// <param name="S">S in range 0..1</param>
        /// <param name="L">L in range 0..1</param>
        /// <returns>RGB colour</returns>
        public static Color HSL2Colour(float H, float S, float L)
        {
            // Chroma
            float C = (float)((1.0 - Math.Abs(2 * L - 1)) * S);
            float X = (float)(C * (1.0 - Math.Abs((H / 60.0) % 2.0 - 1)));
            float m = (float)(L - (C / 2.0));
            float r = 0, g = 0, b = 0;

            // Determine the colours here
            if (H >= 0 && H < 60)
            {
                r = C;
                g = X;
            }
            else if (H >= 60 && H < 120)
            {
                r = X;
                g = C;    
            }
            else if (H >= 120 && H < 180)
            {
                g = C;
                b = X;
            } 
            else if (H >= 180 && H < 240)
            {
                g = X;
                b = C;
            }
            else if (H >= 240 && H < 300)
            {
                r = X;
                b = C;
            } 
            else if (H >= 300 && H < 360)
            {
                r = C;
                b = X;
            }

            // Components are truncated, not rounded. The result is always opaque, so callers
            // re-apply alpha with Color.FromArgb(alpha, colour).
            return Color.FromArgb((int)((r + m) * 255.0), (int)((g + m) * 255.0), (int)((b + m) * 255.0));
        }

        /// <summary>
        /// Rebuilds all three previews on every change. A 2x2 light and dark grey checkerboard is
        /// drawn first, so a colour with alpha below 255 shows the pattern through it.
        /// </summary>
        private void SetTestColour(Color clr, float H, float S)
        {
            // Set a grid in the colour panel so user can see the composition of
            // the Alpha colour if the alpha value is < 255.
            Bitmap bmpTest = new Bitmap(panelTestColour.Width, panelTestColour.Height);
            Image tmpImage;

            using (Graphics testGraphics = Graphics.FromImage(bmpTest))
            {
                testGraphics.FillRectangle(Brushes.LightGray, panelTestColour.ClientRectangle);
                testGraphics.FillRectangle(Brushes.DarkGray, new Rectangle(0, 0, (int)(panelTestColour.Width / 2f), (int)(panelTestColour.Height / 2f)));
                testGraphics.FillRectangle(Brushes.DarkGray, new Rectangle((int)(panelTestColour.Width / 2f), (int)(panelTestColour.Height / 2f), (int)(panelTestColour.Width / 2f), (int)(panelTestColour.Height / 2f)));

                Brush b = new SolidBrush(clr);
                testGraphics.FillRectangle(b, panelTestColour.ClientRectangle);
                b.Dispose();
            }

            tmpImage = this.panelTestColour.BackgroundImage;
            // The new image is assigned before the old one is disposed, so the panel never holds a
            // disposed image.
            this.panelTestColour.BackgroundImage = bmpTest;

            if (tmpImage != null)
                tmpImage.Dispose();

            panelTestColour.Refresh();

            bmpTest = CreateAlphaBitmap(clr, panelAlphaGradient.Width, panelAlphaGradient.Height);
            tmpImage = panelAlphaGradient.BackgroundImage;
            panelAlphaGradient.BackgroundImage = bmpTest;

            if (tmpImage != null)
                tmpImage.Dispose();

            panelAlphaGradient.Refresh();

            bmpTest = CreateLuminescenceBitmap(H, S, panelLumGradient.Width, panelLumGradient.Height);
            tmpImage = panelLumGradient.BackgroundImage;
            panelLumGradient.BackgroundImage = bmpTest;

            if (tmpImage != null)
                tmpImage.Dispose();

            panelLumGradient.Refresh();

            // Update overlays on the hue, lum graph to show position of click
            panelHueSat.OverlayPosition = new Point((int)((float)((float)H * (float)panelHueSat.Width) / 360), (int)((1.0 - S) * (float)panelHueSat.Height));
            panelHueSat.Refresh();
        }

        /// <summary>
        /// The numeric Lum control (0..240) and trackBarLum (0..360) must show the same lightness.
        /// Whichever one sent the event is copied to the other while the other's handler is
        /// unhooked, so the copy does not bounce back. Example: trackbar 180 gives L 0.5, which
        /// gives numeric 120.
        /// </summary>
        private void OnHSLChanged(object sender, EventArgs e)
        {
            if (sender == trackBarLum)
            {
                float L = (float)((float)trackBarLum.Value / 360.0f);

                numericUpDownLum.ValueChanged -= new EventHandler(OnHSLChanged);
                numericUpDownLum.Value = (decimal)((int)(L * 240.0f));
                numericUpDownLum.ValueChanged += new EventHandler(OnHSLChanged);                
            }
            else if (sender == numericUpDownLum)
            {
                float L = ((float)numericUpDownLum.Value / 240.0f);

                trackBarLum.ValueChanged -= new EventHandler(OnHSLChanged);
                trackBarLum.Value = (int)(L * 360.0f);
                trackBarLum.ValueChanged += new EventHandler(OnHSLChanged);
            }

            // Update RGB controls too, with selected colour from graph
            // 'H' in range 0..359
            m_selectedColour = ColourSelect.HSL2Colour((float)((float)numericUpDownHue.Value * 359 / 240), 
                                                       (float)((float)numericUpDownSat.Value / 240),
                                                       (float)((float)numericUpDownLum.Value / 240));

            // Apply the correct amount alpha value too
            m_selectedColour = Color.FromArgb(trackBarAlpha.Value, m_selectedColour);

            // RGB is written with OnRGBChanged unhooked. Otherwise it would recompute H, S and L
            // from the truncated RGB and overwrite what the user just entered. The finally
            // re-attaches the handlers even if a Value assignment throws.
            try
            {
                // Stop recursive calls as changing RGB updates HSL again.
                numericUpDownRed.ValueChanged -= new EventHandler(OnRGBChanged);
                numericUpDownGreen.ValueChanged -= new EventHandler(OnRGBChanged);
                numericUpDownBlue.ValueChanged -= new EventHandler(OnRGBChanged);

                numericUpDownRed.Value = (decimal)m_selectedColour.R;
                numericUpDownGreen.Value = (decimal)m_selectedColour.G;
                numericUpDownBlue.Value = (decimal)m_selectedColour.B;
            }
            finally
            {
                numericUpDownRed.ValueChanged += new EventHandler(OnRGBChanged);
                numericUpDownGreen.ValueChanged += new EventHandler(OnRGBChanged);
                numericUpDownBlue.ValueChanged += new EventHandler(OnRGBChanged);
            }

            // Update the test colour
            this.SetTestColour(m_selectedColour, (float)((float)numericUpDownHue.Value * 359 / 240), 
                                                 (float)((float)numericUpDownSat.Value / 240));

            // Invoke event handler if bound
            if (ColourChanged != null)
                ColourChanged(this, new EventArgs());
        }

        /// <summary>
        /// Also fires for trackBarAlpha, so an alpha change rebuilds the colour from the current
        /// RGB values.
        /// </summary>
        private void OnRGBChanged(object sender, EventArgs e)
        {
            // Create the base colour
            m_selectedColour = Color.FromArgb(trackBarAlpha.Value, (int)numericUpDownRed.Value, (int)numericUpDownGreen.Value, (int)numericUpDownBlue.Value);

            try
            {
                // Stop recursive calls as changing RGB updates HSL
                this.numericUpDownHue.ValueChanged -= new EventHandler(OnHSLChanged);
                this.numericUpDownSat.ValueChanged -= new EventHandler(OnHSLChanged);
                this.numericUpDownLum.ValueChanged -= new EventHandler(OnHSLChanged);
                this.trackBarLum.ValueChanged -= new EventHandler(OnHSLChanged);

                // Calculate the HSL values from the RGB
                float H, S, L;
                ColourSelect.Colour2HSL(this.m_selectedColour, out H, out S, out L);
                // H (0..359.99) is scaled to the 0..240 control range and truncated. For example,
                // H 180 becomes 120, and SetTestColour then receives 120 * 359 / 240 = 179.5. A
                // grey colour gives H = S = 0, which places the overlay at the left edge.
                this.numericUpDownHue.Value = (decimal)((int)(H * 240.0f / 359.0f));
                this.numericUpDownSat.Value = (decimal)((int)(S * 240.0f));
                this.numericUpDownLum.Value = (decimal)((int)(L * 240.0f));
                this.trackBarLum.Value = (int)(L * 360.0f);

                this.SetTestColour(m_selectedColour, (float)((float)this.numericUpDownHue.Value * 359 / 240), (float)((float)this.numericUpDownSat.Value / 240));
            }
            finally
            {
                this.numericUpDownHue.ValueChanged += new EventHandler(OnHSLChanged);
                this.numericUpDownSat.ValueChanged += new EventHandler(OnHSLChanged);
                this.numericUpDownLum.ValueChanged += new EventHandler(OnHSLChanged);
                this.trackBarLum.ValueChanged += new EventHandler(OnHSLChanged);
            }

            // Invoke event handler if bound
            if (ColourChanged != null)
                ColourChanged(this, new EventArgs());
        }

        private void OnHueSatMouseDown(object sender, MouseEventArgs e)
        {
            // This handler is invoked by mouse down on the Hue/Saturation part of the control
            if (e.Button == MouseButtons.Left)
            {
                // We are now clicking on the HueSat graph with the return value
                // being true, so its clear to move around the graph
                m_bAdjustHueSat = true;

                // Left button was pressed
                float fHue = (float)e.Location.X / (float)panelHueSat.Width;
                if (fHue > 1)
                    fHue = 1;
                else if (fHue < 0)
                    fHue = 0;

                float fSat = 1.0f - ((float)e.Location.Y / (float)panelHueSat.Height);
                if (fSat > 1)
                    fSat = 1;
                else if (fSat < 0)
                    fSat = 0;

                // Both controls are unhooked so that setting Hue does not rebuild the colour
                // before Sat is set. OnHSLChanged is then called exactly once. Passing
                // numericUpDownSat as sender skips both lightness-sync branches.
                numericUpDownHue.ValueChanged -= new EventHandler(OnHSLChanged);
                numericUpDownSat.ValueChanged -= new EventHandler(OnHSLChanged);

                numericUpDownHue.Value = (decimal)(fHue * 240);
                numericUpDownSat.Value = (decimal)(fSat * 240);

                numericUpDownHue.ValueChanged += new EventHandler(OnHSLChanged);
                numericUpDownSat.ValueChanged += new EventHandler(OnHSLChanged);

                // Invoke the HSL changed handler by passing the selected Sat control
                OnHSLChanged(numericUpDownSat, new EventArgs());
            }
        }

        /// <summary>
        /// Moves only edit the colour between a left-button press on the graph and the flag being
        /// cleared. Any move without the left button ends the drag.
        /// </summary>
        private void OnHueSatMouseMove(object sender, MouseEventArgs e)
        {
            // This handler is invoked by mouse move on the Hue/Saturation graph
            // of the control, this then allows the user to edit values by dragging
            // the mouse around.
            if (e.Button == MouseButtons.Left && m_bAdjustHueSat == true)
            {
                // Left button was pressed
                float fHue = (float)e.Location.X / (float)panelHueSat.Width;
                if (fHue > 1)
                    fHue = 1;
                else if (fHue < 0)
                    fHue = 0;

                float fSat = 1.0f - ((float)e.Location.Y / (float)panelHueSat.Height);
                if (fSat > 1)
                    fSat = 1;
                else if (fSat < 0)
                    fSat = 0;

                numericUpDownHue.ValueChanged -= new EventHandler(OnHSLChanged);
                numericUpDownSat.ValueChanged -= new EventHandler(OnHSLChanged);

                numericUpDownHue.Value = (decimal)(fHue * 240);
                numericUpDownSat.Value = (decimal)(fSat * 240);

                numericUpDownHue.ValueChanged += new EventHandler(OnHSLChanged);
                numericUpDownSat.ValueChanged += new EventHandler(OnHSLChanged);

                // Invoke the HSL changed handler by passing the selected Sat control
                OnHSLChanged(numericUpDownSat, new EventArgs());
            }
            else
            {
                // Clear the flag.
                m_bAdjustHueSat = false;
            }
        }

        /// <summary>
        /// Raised on every mouse up over the graph, whether or not a drag took place.
        /// </summary>
        private void OnHueSatMouseUp(object sender, MouseEventArgs e)
        {
            m_bAdjustHueSat = false;

            // Invoke event handler if bound
            if (ColourChanged != null)
                ColourChanged(this, new EventArgs());
        }

        private void OnHueSatMouseEnter(object sender, EventArgs e)
        {
            m_bAdjustHueSat = false;
        }

        /// <summary>
        /// A drag that leaves the graph stops, and needs a new left-button press to resume.
        /// </summary>
        private void OnHueSatMouseLeave(object sender, EventArgs e)
        {
            m_bAdjustHueSat = false;
        }

        private void OnTrackBarLumMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                m_bAdjustTrackBarLum = true;
            }
        }

        private void OnTrackBarLumMouseUp(object sender, MouseEventArgs e)
        {
            m_bAdjustTrackBarLum = false;

            // Invoke event handler if bound
            if (ColourChanged != null)
                ColourChanged(this, new EventArgs());
        }

        /// <summary>
        /// Raised only if a drag was in progress, and the flag is cleared so it is reported once.
        /// </summary>
        private void OnTrackBarLumMouseLeave(object sender, EventArgs e)
        {
            if (m_bAdjustTrackBarLum == true)
            {
                m_bAdjustTrackBarLum = false;

                // Invoke event handler if bound
                if (ColourChanged != null)
                    ColourChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Raised only while a mouse drag is active. Keyboard changes are reported through
        /// ValueChanged alone.
        /// </summary>
        private void OnTrackBarLumMouseScroll(object sender, EventArgs e)
        {
            if (m_bAdjustTrackBarLum == true)
            {
                // Invoke event handler if bound
                if (ColourChanged != null)
                    ColourChanged(this, new EventArgs());
            }
        }

        private void OnTrackBarAlphaMouseLeave(object sender, EventArgs e)
        {
            if (m_bAdjustTrackBarAlpha == true)
            {
                m_bAdjustTrackBarAlpha = false;

                // Invoke event handler if bound
                if (ColourChanged != null)
                    ColourChanged(this, new EventArgs());
            }
        }

        private void OnTrackBarAlphaMouseUp(object sender, MouseEventArgs e)
        {
            m_bAdjustTrackBarAlpha = false;

            // Invoke event handler if bound
            if (ColourChanged != null)
                ColourChanged(this, new EventArgs());
        }

        /// <summary>
        /// Unlike the Lum trackbar, any mouse button starts an alpha drag.
        /// </summary>
        private void OnTrackBarAlphaMouseDown(object sender, MouseEventArgs e)
        {
            m_bAdjustTrackBarAlpha = true;
        }

        private void OnTrackBarAlphaScroll(object sender, EventArgs e)
        {
            if (m_bAdjustTrackBarAlpha == true)
            {
                // Invoke event handler if bound
                if (ColourChanged != null)
                    ColourChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// The SelectedColour setter overwrites panelPrevious with the new colour, so the old
        /// colour is saved first and restored afterwards. The setter raises nothing, so
        /// ColourChanged is raised here. panelPrevious is wired to this handler too, so clicking it
        /// reselects its own colour.
        /// </summary>
        private void OnColourSelected(object sender, EventArgs e)
        {
            // Store the old colour
            Color clrOld = panelPrevious.BackColor;

            // Pick the selected colour
            SelectedColour = ((Panel)sender).BackColor;

            // Restore the last color
            panelPrevious.BackColor = clrOld;

            // Invoke event handler if bound
            if (ColourChanged != null)
                ColourChanged(this, new EventArgs());
        }
    }
}
