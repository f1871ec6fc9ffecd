using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS
//==============================================================================
{
  //============================================================================
  public class LegendData
  //============================================================================
  {
    #region Class Data

    /// <summary>
    /// A LegendData made with the parameterless constructor starts hidden with a null name. The
    /// two-argument constructor starts it visible.
    /// </summary>
    private bool m_bPeakVisible;        // is the peak marker displayed on the chart?
    private string m_sPeakName;         // the name displayed as the marker / legend text

    private Color m_objPeakColour = Color.Empty;            // the colour of the marker
    /// <summary>
    /// This stays Rectangle.Empty until DrawLegend lays the entry out. An empty rectangle contains
    /// no point, so a click never matches an entry that has not been drawn yet.
    /// </summary>
    private Rectangle m_rectClickDetectArea = Rectangle.Empty;  // the rectangle on the control corresponding to this legend data - used to detect mouse clicks

    #endregion


    #region Constructors

    public LegendData() { }

    public LegendData(string name, Color colour)
    {
      m_sPeakName = name;
      m_objPeakColour = colour;
      m_bPeakVisible = true;
    }

    #endregion


    #region Properties

    public bool PeakVisible
    {
      get { return m_bPeakVisible; }
      set { m_bPeakVisible = value; }
    }

    public Color PeakColour
    {
      get { return m_objPeakColour; }
      set { m_objPeakColour = value; }
    }

    public string PeakName
    {
      get { return m_sPeakName; }
      set { m_sPeakName = value; }
    }

    public Rectangle ClickDetectArea
    {
      get { return m_rectClickDetectArea; }
      set { m_rectClickDetectArea = value; }
    }

    #endregion

  }


  //============================================================================
  public class Legend : UserControl
  //============================================================================
  {
    #region Class Data
    /// <summary>
    /// These values are keys for Localization.LocalizeString. HideTrace and ShowTrace are also
    /// given the peak name as an argument.
    /// </summary>
    private enum MsgIds
    {
      Tick,       // displayed when peak visible
      Cross,      // displayed when peak not visible
      ShowTooltip,
      HideTooltip,
      ShowTrace,  // appears on mouse over when trace not visible
      HideTrace,  // appears on mouse over when trace visible
    }

    /// <summary>
    /// The setter keeps the caller's list rather than a copy, so the caller and the click handler
    /// share the same PeakVisible flags. Adding items afterwards does not resize the control; that
    /// only happens on the next ChangeSize.
    /// </summary>
    private List<LegendData> m_arrLegendData = null;  // by making this property backed by a List<> we avoid having to constantly copy the array back-n-forth

    // brushes used when drawing the images into the panel
    private Brush m_brBlack = new SolidBrush(Color.Black);    // text
    private Brush m_brRed = new SolidBrush(Color.Red);        // text
    private Brush m_brGreen = new SolidBrush(Color.Green);    // text
    private Brush m_brWhite = new SolidBrush(Color.White);    // Unused

    // holds the rects & tooltips dynamically added as we draw the legend in order to show/hide toolips when hovering over the legend
    private List<KeyValuePair<RectangleF, string>> m_hotspots = new List<KeyValuePair<RectangleF, string>>();

    /// <summary>
    /// The Hidden setter only changes this flag. HideLegend and ShowLegend also resize and redraw
    /// the control.
    /// </summary>
    private bool m_bHidden = false;           // is the legend currently hidden?

    /// <summary>
    /// This owns the ToolTip, so Dispose releases it.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private ToolTip toolTips;

    #region Double-Buffering

    /// <summary>
    /// This is reallocated whenever the control size changes. It is null while either dimension is
    /// zero.
    /// </summary>
    Bitmap m_bmpDblBuffer = null; // drawing into will be done in this bitmap - we copy it blockwise to the display during the OnPaint()
    object m_objLockBitmap = new object();  // locking object used to protect the bitmap

    #endregion

    #endregion


    #region Events

    public class HideOrShowPeakEventArgs : EventArgs
    {
      public bool HidePeak;   // if true we want to show the peak, if false we want to hide the peak
      public string PeakName; // the peak this action relates to

      public HideOrShowPeakEventArgs(bool hide, string name)
      {
        HidePeak = hide;
        PeakName = name;
      }
    }

    public delegate void HideOrShowPeakEventHandler(object sender, HideOrShowPeakEventArgs e);
    public event HideOrShowPeakEventHandler HideOrShowPeak;

    #endregion


    #region Properties

    /// <summary>
    /// Assigning this resizes and redraws the control immediately.
    /// </summary>
    public List<LegendData> LegendData
    {
      get { return m_arrLegendData; }
      set { m_arrLegendData = value; ChangeSize(); }
    }

    public bool Hidden
    {
      get { return m_bHidden; }
      set { m_bHidden = value; }
    }

    #endregion


    #region Constructors

    public Legend()
    {
      InitializeComponent();

      this.MouseMove += new MouseEventHandler(OnMouseMove);
      this.MouseLeave += new EventHandler(OnMouseLeave);
    }

    ~Legend()
    {
      m_arrLegendData = null;
    }

    #endregion


    #region ChangeSize()

    //--------------------------------------------------------------------------
    // based on the hidden state and the legend content resize this control
    // - we always want to be wide enough to show the hide/show legend bitmap (all states)
    // - if legend is hidden we at least show the hide/show legend bitmap
    // - if legend is visible we make it long enough to show all the peak markers
    private void ChangeSize()
    ////////////////////////
    {
      // A hidden or empty legend shrinks to the 20x20 show/hide button, which is drawn at Width -
      // 20.
      int nHeight = 20;
      int nWidth = 20;

      if (!m_bHidden)
      {
        if (m_arrLegendData != null && m_arrLegendData.Count > 0)
        {
          // Each row is 15 px, plus a 3 px margin above and below. For example, 4 entries give
          // 4*15+6 = 66 px.
          nHeight = m_arrLegendData.Count * 15 + 6;

          // we want to grow the width to accomodate the longest label - use a
          // system Graphics object in order to measure the text
          float fWidth;

          using (Graphics grfx = this.CreateGraphics())
          {
            for (int i = 0; i != m_arrLegendData.Count; ++i)
            {
              // The label starts at x = 38, the same offset DrawLegend uses, plus a 3 px right
              // margin. For example, a 60 px label needs 101 px.
              fWidth = (grfx.MeasureString(m_arrLegendData[i].PeakName, this.Font).Width + 38 + 3);  // text width + peak marker etc

              if (i == 0)
              {
                // The first row shares its line with the top-right button, so it gets 15 px more.
                // A 60 px first label therefore needs 116 px.
                fWidth += 15;   // first legend entry might be wider to accomodate show/hide tick/cross (unnecessary for other markers)
              }

              if (fWidth > nWidth)
              {
                // The width rounds up, so 116.2 becomes 117 and the text is never clipped by
                // truncation.
                nWidth = (int)Math.Ceiling(fWidth);
              }
            }
          }
        }
      }

      // This keeps the right edge where it was, so the legend grows and shrinks leftwards. For
      // example, Left 300 and Width 109 give a right edge of 409; a new width of 120 moves Left to
      // 289. It must run before Size changes, because it reads the old Width.
      this.Location = new Point(this.Left + this.Width - nWidth, this.Top);
      this.Size = new Size(nWidth, nHeight);

      // The bitmap is rebuilt at the new size before Refresh, so the repaint shows the new layout.
      DrawLegend();
      Refresh();
    }

    #endregion

    #region OnPaintBackground()

    //--------------------------------------------------------------------------
    protected override void OnPaintBackground(PaintEventArgs e)
    ///////////////////////////////////////////////////////////
    {
      // restrict background painting to prevent flickering
    }

    #endregion

    #region OnPaint()

    //--------------------------------------------------------------------------
    protected override void OnPaint(PaintEventArgs e)
    /////////////////////////////////////////////////
    {
      // just blit to the screen - the bitmap is maintained by DrawLegend()
      lock (m_objLockBitmap)
      {
        // Nothing is drawn until DrawLegend has created a bitmap. Because OnPaintBackground is
        // empty, the area is left unpainted until then.
        if (m_bmpDblBuffer != null)
        {
          e.Graphics.DrawImage(m_bmpDblBuffer, 0, 0);
        }
      }

    }

    #endregion

    #region DrawLegend()

    private void DrawLegend()
    ///////////////////////
    {
      // A Bitmap cannot be created with a zero width or height, so drawing is skipped until the
      // control has a size.
      if (this.Width > 0 && this.Height > 0)
      {
        // obtain a lock on the bitmap before we use it
        lock (m_objLockBitmap)
        {
          // The existing bitmap is reused as long as the size is unchanged.
          if (m_bmpDblBuffer != null && (m_bmpDblBuffer.Width != this.Width || m_bmpDblBuffer.Height != this.Height))
          {
            m_bmpDblBuffer.Dispose();
            m_bmpDblBuffer = null;
          }

          if (m_bmpDblBuffer == null)
          {
            m_bmpDblBuffer = new Bitmap(this.Width, this.Height);
          }

          // create a graphics context connected to our bitmap image - this
          // is what we actually draw to
          using (Graphics grfx = Graphics.FromImage(m_bmpDblBuffer))
          {
            // The bitmap is reused between draws, so the previous frame must be cleared first.
            grfx.FillRectangle(Brushes.White, this.ClientRectangle);

            // The first row starts 3 px down and each row is 15 px below the last. This must stay
            // in step with the height formula in ChangeSize.
            float fY = 3;

            // brush for the peak marker colour
            Brush br = null;

            SizeF stringsize = Size.Empty;

            try
            {
              // The map is cleared even when the legend is hidden, so only the button hotspot
              // remains while it is hidden.
              m_hotspots.Clear(); // forget any previously mapped out areas of the legend

              if (!m_bHidden)
              {
                // the peak marker ("Tick" or "Cross")
                if (m_arrLegendData != null)
                {
                  for (int i = 0; i != m_arrLegendData.Count; ++i)
                  {
                    // The brush is disposed at the end of each pass. If drawing throws partway
                    // through, the outer finally disposes it instead.
                    br = new SolidBrush(m_arrLegendData[i].PeakColour);

                    if (m_arrLegendData[i].PeakVisible)
                    {
                      grfx.DrawString(Localization.LocalizeString(MsgIds.Tick), this.Font, m_brGreen, 3, fY);
                      stringsize = grfx.MeasureString(Localization.LocalizeString(MsgIds.Tick), this.Font);
                    }
                    else
                    {
                      grfx.DrawString(Localization.LocalizeString(MsgIds.Cross), this.Font, m_brRed, 3, fY);
                      stringsize = grfx.MeasureString(Localization.LocalizeString(MsgIds.Cross), this.Font);
                    }

                    // map out the area this string occupies and the corresponding tooltip to display
                    m_hotspots.Add(new KeyValuePair<RectangleF, string>(new RectangleF(3, fY, stringsize.Width, stringsize.Height),
                      Localization.LocalizeString(m_arrLegendData[i].PeakVisible ? MsgIds.HideTrace : MsgIds.ShowTrace,
                      m_arrLegendData[i].PeakName)));

                    // and the clickable area of the control (this is a seperate set of rectangles over the control)
                    m_arrLegendData[i].ClickDetectArea = new Rectangle(3, (int)(fY), (int)(stringsize.Width), (int)(stringsize.Height));

                    // The marker sits at x = 23, 10x5 px, 5 px down to line up with the text row.
                    // The name follows at x = 38, which must match ChangeSize.
                    grfx.FillRectangle(br, 23, fY + 5, 10, 5);  // the peak marker itself
                    grfx.DrawString(m_arrLegendData[i].PeakName, this.Font, m_brBlack, 38, fY);        // the test describing it
                    fY += 15;

                    br.Dispose();
                    // This is reset to null so the outer finally does not dispose the brush a
                    // second time.
                    br = null;
                  }
                }
              }

              // hide/show legend button (tiny button in upto right corner)
              Bitmap img = null;
              try
              {
                img = m_bHidden ? UserInterface.Properties.Resources.ShowLegend : UserInterface.Properties.Resources.HideLegend;
                // Magenta is the colour key that is made transparent in the button image.
                img.MakeTransparent(Color.Magenta);

                // This must stay the same rectangle that EICChartLegend_MouseClick tests for the
                // show/hide click.
                grfx.DrawImage(img, new Rectangle(this.Width - 20, 0, 20, 20));

                // map out the area this arrow occupies and the corresponding tooltip to display
                m_hotspots.Add(new KeyValuePair<RectangleF, string>(new RectangleF(this.Width - 20, 0, 20, 20), Localization.LocalizeString(m_bHidden ? MsgIds.ShowTooltip : MsgIds.HideTooltip)));
              }
              finally
              {
                if (img != null)
                {
                  img.Dispose();
                }
              }
            }
            catch (Exception ex)
            {
              // Drawing errors are logged and swallowed. Whatever was drawn before the error is
              // still what gets painted.
              Tracer.Exception(ex);
            }
            finally
            {
              fY = 0;

              if (br != null)
              {
                br.Dispose();
              }

              stringsize = (SizeF)Size.Empty;
            }
          }
        }
      }
    }

    #endregion

    #region HideLegend()

    //============================================================================
    public void HideLegend()
    //============================================================================
    {
      m_bHidden = true;
      ChangeSize();
    }

    #endregion

    #region ShowLegend()

    //============================================================================
    public void ShowLegend()
    //============================================================================
    {
      m_bHidden = false;
      ChangeSize();
    }

    #endregion

    #region RefreshLegend()

    //============================================================================
    public void RefreshLegend()
    //============================================================================
    {
      // This repaints the existing bitmap without rebuilding it. PeakVisible changes made from
      // outside therefore show only after the next resize or click.
      this.Invalidate();  // not done by default for streaming charts that are updated continuously
    }

    #endregion


    #region OnMouseLeave()

    //--------------------------------------------------------------------------
    /// <summary>
    /// clears the display of the tooltips
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnMouseLeave(object sender, EventArgs e)
    /////////////////////////////////////////////////////
    {
      // clear the text - no tooltips since we left the control
      toolTips.SetToolTip(this, String.Empty);
    }

    #endregion

    #region OnMouseMove()

    //--------------------------------------------------------------------------
    // based o the coords of the mouse show (or hide) an appropriate tooltip
    private void OnMouseMove(object sender, MouseEventArgs e)
    /////////////////////////////////////////////////////////
    {
      bool bFoundit = false;

      for (int i = 0; i < m_hotspots.Count; ++i)
      {
        if (m_hotspots[i].Key.Contains(e.Location))
        {
          // The tooltip is set only when the text differs, so repeated moves within one hotspot
          // leave the current tooltip alone.
          if (toolTips.GetToolTip(this) != m_hotspots[i].Value)
          {
            toolTips.SetToolTip(this, m_hotspots[i].Value);
          }

          bFoundit = true;
          break;
        }
      }

      // Outside every hotspot the tooltip is blanked, so it does not linger over empty parts of
      // the legend.
      if (bFoundit == false)
      {
        // reset the display to remove the previous tool tip
        toolTips.SetToolTip(this, String.Empty);
      }
    }

    #endregion

    #region EICChartLegend_MouseClick()

    //--------------------------------------------------------------------------
    private void EICChartLegend_MouseClick(object sender, MouseEventArgs e)
    ///////////////////////////////////////////////////////////////////////
    {
      try
      {
        // While hidden, the control is just the 20x20 button, so a click anywhere on it shows the
        // legend.
        if (m_bHidden)
        {
          ShowLegend();
        }
        else
        {
          // now detect clicks on the hide/show legend
          Rectangle rect = new Rectangle(this.Width - 20, 0, 20, 20);

          if (rect.Contains(e.Location))
          {
            HideLegend();   // because it must be visible ATM
          }
          else
          {
            if (m_arrLegendData != null)
            {
              for (int i = 0; i != m_arrLegendData.Count; ++i)
              {
                // These rectangles come from the last DrawLegend and are in the same client
                // coordinates as e.Location.
                rect = m_arrLegendData[i].ClickDetectArea;

                if (rect.Contains(e.Location))
                {
                  // found the peak under the mouse cursor - toggle the
                  // visibility of this peak
                  if (m_arrLegendData[i].PeakVisible) // visible ATM, click to hide
                  {
                    m_arrLegendData[i].PeakVisible = false;
                    if (HideOrShowPeak != null)       // doesn't always have to be handled outside here
                    {
                      HideOrShowPeak(this, new HideOrShowPeakEventArgs(false/*hide it*/, m_arrLegendData[i].PeakName));
                    }
                  }
                  else
                  {
                    m_arrLegendData[i].PeakVisible = true;
                    if (HideOrShowPeak != null)       // doesn't always have to be handled outside here
                    {
                      HideOrShowPeak(this, new HideOrShowPeakEventArgs(true/*show it*/, m_arrLegendData[i].PeakName));
                    }
                  }

                  // Only the first matching entry is toggled.
                  break;
                }
              }

              // The legend is redrawn even when nothing was hit, so the tick or cross and the
              // tooltip text always follow the flags.
              DrawLegend();
              Invalidate();
            }
          }
        }
      }
      catch (Exception ex)
      {
        Tracer.Exception(ex);
      }
      finally
      {
      }
    }

    #endregion


    #region Dispose()

    //--------------------------------------------------------------------------
    protected override void Dispose(bool disposing)
    ///////////////////////////////////////////////
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }

      // The bitmap is released under the same lock that OnPaint takes.
      lock (m_objLockBitmap)
      {
        if (m_bmpDblBuffer != null)
        {
          m_bmpDblBuffer.Dispose();
          m_bmpDblBuffer = null;
        }
      }

      base.Dispose(disposing);
    }

    #endregion

    #region InitializeComponent() (GEN)

    //--------------------------------------------------------------------------
    private void InitializeComponent()
    //////////////////////////////////
    {
      this.SuspendLayout();
      this.components = new System.ComponentModel.Container();
      this.toolTips = new System.Windows.Forms.ToolTip(this.components);
      // 
      // Legend
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoScroll = true;
      this.BackColor = System.Drawing.SystemColors.Window;
      this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.ForeColor = System.Drawing.SystemColors.Control;
      this.Name = "EICChartLegend";
      this.Size = new System.Drawing.Size(109, 94);
      this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.EICChartLegend_MouseClick);
      this.ResumeLayout(false);
    }

    #endregion
  }
}
