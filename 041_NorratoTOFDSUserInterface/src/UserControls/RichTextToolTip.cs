using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.Text;

namespace Norrato.TOFDS.UserInterface.UserControls
{
    /// <summary>
    /// This class derives from the normal tooltip but uses rich text (formatted, coloured) text.
    ///   Parent controls text must be VERY brief - use it as a hint system only.
    /// </summary>
    public class RichTextToolTip : ToolTip, IDisposable
    {
        private RichTextToolTipData m_ToolTipInformation;
        private readonly RichTextToolTipData m_DefaultInformation;

        public RichTextToolTipData ToolTipInformation
        {
            get
            {
                return m_ToolTipInformation;
            }
            set
            {
                m_ToolTipInformation = value;
            }
        }

        public RichTextToolTip()
            : base()
        {
            m_ToolTipInformation = m_DefaultInformation = new RichTextToolTipData();
            // OwnerDraw is needed for the Draw event to be raised; ShowAlways shows the tip even
            // when the owning form is inactive.
            OwnerDraw = true;
            ShowAlways = true;
            Draw += new DrawToolTipEventHandler(RichTextToolTip_Draw);
            Popup += new PopupEventHandler(RichTextToolTip_Popup);
        }
        /// <summary>
        /// Contructor that passes in the IContainer.
        /// </summary>
        /// <param name="_container">Container that the tool tip will be added to.</param>
        public RichTextToolTip(System.ComponentModel.IContainer _container)
            : base(_container)
        {
            m_ToolTipInformation = m_DefaultInformation = new RichTextToolTipData();
            OwnerDraw = true;
            ShowAlways = true;
            Draw += new DrawToolTipEventHandler(RichTextToolTip_Draw);
            Popup += new PopupEventHandler(RichTextToolTip_Popup);
        }
        /// <summary>
        /// Destructor.
        /// </summary>
        ~RichTextToolTip()
        {
            // Runs on the finalizer thread. It empties only the tooltip's own data object, never
            // one a caller passed to Show.
            Draw -= new DrawToolTipEventHandler(RichTextToolTip_Draw);
            Popup -= new PopupEventHandler(RichTextToolTip_Popup);
            m_DefaultInformation.Dispose();
        }
        /// <summary>
        /// Extended version of the show routine passes in on the data.
        /// </summary>
        /// <param name="_toolTipData">Data that will be displayed.</param>
        /// <param name="_window">Window associated with the tool tip.</param>
        public void Show(RichTextToolTipData _toolTipData, IWin32Window _window)
        {
            // The caller's object is kept, not copied. Later changes to it show on the next draw,
            // and a later plain-text Show switches back to the tooltip's own data object.
            m_ToolTipInformation = _toolTipData;
            // AllText gives the base tooltip plain text to size and show. Popup replaces that size
            // only when Width and Height are both set.
            base.Show(m_ToolTipInformation.AllText, _window);
        }

        /// <summary>
        /// Extended version of the show routine passes in on the data.
        /// </summary>
        /// <param name="_toolTipData">Data that will be displayed.</param>
        /// <param name="_window">Window associated with the tool tip.</param>
        /// <param name="_duration">Duration the ToolTip will be displayed.</param>
        public void Show(RichTextToolTipData _toolTipData, IWin32Window _window, int _duration)
        {
            m_ToolTipInformation = _toolTipData;
            base.Show(m_ToolTipInformation.AllText, _window, _duration);
        }
        /// <summary>
        /// Extended version of the show routine passes in on the data.
        /// </summary>
        /// <param name="_toolTipdata">Data that will be displayed.</param>
        /// <param name="_window">Window associated with the tool tip.</param>
        /// <param name="_x">X coordinate of the display position.</param>
        /// <param name="_y">Y coordinate of the display position.</param>
        public void Show(RichTextToolTipData _toolTipdata, IWin32Window _window, int _x, int _y)
        {
            m_ToolTipInformation = _toolTipdata;
            base.Show(m_ToolTipInformation.AllText, _window, _x, _y);
        }
        /// <summary>
        /// Extended version of the show routine passes in on the data.
        /// </summary>
        /// <param name="_toolTipData">Data that will be displayed.</param>
        /// <param name="_window">Window associated with the tool tip.</param>
        /// <param name="_x">X coordinate of the display position.</param>
        /// <param name="_y">Y coordinate of the display position.</param>
        /// <param name="_duration">Duration the ToolTip will be displayed.</param>
        public void Show(RichTextToolTipData _toolTipData, IWin32Window _window, int _x, int _y, int _duration)
        {
            m_ToolTipInformation = _toolTipData;
            base.Show(m_ToolTipInformation.AllText, _window, _x, _y, _duration);
        }
        /// <summary>
        /// Show the normal text version of the ToolTip.
        /// </summary>
        /// <param name="_toolTip">The text that will be displayed.</param>
        /// <param name="_window">Window associated with the tool tip.</param>
        public new void Show(string _toolTip, IWin32Window _window)
        {
            // Reset empties the draw strings so Draw falls back to plain text, and the zero size
            // keeps the size measured from the text.
            m_ToolTipInformation = m_DefaultInformation;
            m_ToolTipInformation.Reset();
            base.Show(_toolTip, _window);
        }
        /// <summary>
        /// Show the normal text version of the ToolTip.
        /// </summary>
        /// <param name="_toolTip">The text that will be displayed.</param>
        /// <param name="_window">Window associated with the tool tip.</param>
        /// <param name="_duration">Duration the ToolTip will be displayed.</param>
        public new void Show(string _toolTip, IWin32Window _window, int _duration)
        {
            m_ToolTipInformation = m_DefaultInformation;
            m_ToolTipInformation.Reset();
            base.Show(_toolTip, _window, _duration);
        }
        /// <summary>
        /// Show the normal text version of the ToolTip.
        /// </summary>
        /// <param name="_toolTip">The text that will be displayed.</param>
        /// <param name="_windows">Window associated with the tool tip.</param>
        /// <param name="_x">X coordinate of the display position.</param>
        /// <param name="_y">Y coordinate of the display position.</param>
        public new void Show(string _toolTip, IWin32Window _windows, int _x, int _y)
        {
            m_ToolTipInformation = m_DefaultInformation;
            m_ToolTipInformation.Reset();
            base.Show(_toolTip, _windows, _x, _y);
        }
        /// <summary>
        /// Show the normal text version of the ToolTip.
        /// </summary>
        /// <param name="_toolTip">The text that will be displayed.</param>
        /// <param name="_window">Window associated with the tool tip.</param>
        /// <param name="_x">X coordinate of the display position.</param>
        /// <param name="_y">Y coordinate of the display position.</param>
        /// <param name="_duration">Duration the ToolTip will be displayed.</param>
        public new void Show(string _toolTip, IWin32Window _window, int _x, int _y, int _duration)
        {
            m_ToolTipInformation = m_DefaultInformation;
            m_ToolTipInformation.Reset();
            base.Show(_toolTip, _window, _x, _y, _duration);
        }

        private void RichTextToolTip_Popup(object sender, PopupEventArgs e)
        {
            // Check to see if the provided size information is set to anything but the default (0, 0).
            if (m_ToolTipInformation.Width != 0 && m_ToolTipInformation.Height != 0)
            {
                e.ToolTipSize = new Size(m_ToolTipInformation.Width, m_ToolTipInformation.Height);
            }
        }

        private void RichTextToolTip_Draw(object sender, DrawToolTipEventArgs e)
        {
            e.DrawBackground();
            e.DrawBorder();
            // Check to see if the rich text display system is to be used.
            if (m_ToolTipInformation.DrawStrings.Count == 0)
            {
                e.DrawText();
            }
            else
            {
                Graphics g = e.Graphics;
                foreach (RichTextDrawString drawString in m_ToolTipInformation.DrawStrings)
                {
                    Brush fontColour = new SolidBrush(drawString.FontColour);
                    Point displayPoint = new Point(drawString.Left, drawString.Top);
                    // Positions are relative to the popup's top-left corner. Nothing wraps and
                    // text beyond ToolTipSize is cut off, so Width and Height must cover every
                    // string.
                    g.DrawString(drawString.Text, drawString.DisplayFont, fontColour, displayPoint);
                }
            }
        }
    }
    #region RichTextToolTipData Class
    /// <summary>
    /// This class is used in conjunction with the RichTextToolTip class to provide formatted tool tips.
    /// </summary>
    public class RichTextToolTipData : IDisposable
    {
        private int m_Width;
        /// <summary>
        /// Width of the draw window in pixels.
        /// </summary>
        public int Width
        {
            get
            {
                return m_Width;
            }
            set
            {
                m_Width = value;
            }
        }

        private int m_Height;
        /// <summary>
        /// Height of the draw window in pixels.
        /// </summary>
        public int Height
        {
            get
            {
                return m_Height;
            }
            set
            {
                m_Height = value;
            }
        }

        private List<RichTextDrawString> m_DrawStrings;
        /// <summary>
        /// List of text strings that will be displayed.
        /// </summary>
        public List<RichTextDrawString> DrawStrings
        {
            get
            {
                return m_DrawStrings;
            }
            set
            {
                m_DrawStrings = value;
            }
        }
        /// <summary>
        /// Return all the text (used when the default draw on is required).
        /// </summary>
        public string AllText
        {
            get
            {
                StringBuilder ret = new StringBuilder(2000);
                // Throws once Dispose has set the list to null; the same holds for Reset and
                // AddDrawString.
                foreach (RichTextDrawString str in m_DrawStrings)
                {
                    // One line per string, each ending in a newline: "A" and "B" give
                    // "A\r\nB\r\n". The 2000-character capacity is only a starting size.
                    ret.AppendLine(str.Text);
                }
                return ret.ToString();
            }
        }
        /// <summary>
        /// Default contructor.
        /// </summary>
        public RichTextToolTipData()
            : this(0, 0)
        {
        }
        /// <summary>
        /// Constructor with args.
        /// </summary>
        /// <param name="_width">Width of the draw window in pixels.</param>
        /// <param name="_height">Height of the draw window in pixels.</param>
        public RichTextToolTipData(int _width, int _height)
        {
            m_Width = _width;
            m_Height = _height;
            // The list always starts non-null; only Dispose sets it to null.
            m_DrawStrings = new List<RichTextDrawString>();
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~RichTextToolTipData()
        {
            Dispose();
        }

        /// <summary>
        /// Dispose of this class.
        /// </summary>
        public void Dispose()
        {
            // The null check lets Dispose run more than once, which happens when it is called
            // directly and the finalizer runs later.
            if (m_DrawStrings != null)
            {
                m_DrawStrings.Clear();
            }
            m_DrawStrings = null;
        }

        public void Reset()
        {
            // Zero width and height tell Popup to keep the default size.
            m_Width = 0;
            m_Height = 0;
            m_DrawStrings.Clear();
        }
        /// <summary>
        /// Add a rich text string to the tool tip.
        /// </summary>
        /// <param name="_left">The x coordinate.</param>
        /// <param name="_top">The y coordinate.</param>
        /// <param name="_displayFont">The display font.</param>
        /// <param name="_fontColour">The font colour.</param>
        /// <param name="_text">The actual text.</param>
        public void AddDrawString(int _left, int _top, Font _displayFont, Color _fontColour, string _text)
        {
            // The font is kept as passed, so it must stay undisposed while the tip can draw.
            m_DrawStrings.Add(new RichTextDrawString(_left, _top, _displayFont, _fontColour, _text));
        }
    }
    #endregion

    #region RichTextDrawString Class
    /// <summary>
    /// This class is used in conjunction with the RichTextToolTipData to contruct a tool tip display.
    /// </summary>
    public class RichTextDrawString
    {
        private int m_Left;
        /// <summary>
        /// Distance from the left of the tool tip to start drawing.
        /// </summary>
        public int Left
        {
            get
            {
                return m_Left;
            }
            set
            {
                m_Left = value;
            }
        }

        private int m_Top;
        /// <summary>
        /// Distance from the top of the tool tip to start drawing.
        /// </summary>
        public int Top
        {
            get
            {
                return m_Top;
            }
            set
            {
                m_Top = value;
            }
        }

        /// <summary>
        /// Each instance gets its own default font; the constructor with arguments replaces it with
        /// the one passed in.
        /// </summary>
        private Font m_DisplayFont = new Font(FontFamily.GenericSansSerif, 8.5f, FontStyle.Regular);
        /// <summary>
        /// Font of the string diaply.
        /// </summary>
        public Font DisplayFont
        {
            get
            {
                return m_DisplayFont;
            }
            set
            {
                m_DisplayFont = value;
            }
        }

        private string m_Text = string.Empty;
        /// <summary>
        /// Text that will be displayed.
        /// </summary>
        public string Text
        {
            get
            {
                return m_Text;
            }
            set
            {
                m_Text = value;
            }
        }

        private Color m_FontColour = Color.Black;
        /// <summary>
        /// Colour of the text to be displayed.
        /// </summary>
        public Color FontColour
        {
            get
            {
                return m_FontColour;
            }
            set
            {
                m_FontColour = value;
            }
        }
        /// <summary>
        /// Default contructor.
        /// </summary>
        public RichTextDrawString()
        {
        }
        /// <summary>
        /// Constructor with args.
        /// </summary>
        /// <param name="_left">The x coordinate.</param>
        /// <param name="_top">The y coordinate.</param>
        /// <param name="_displayFont">The display font.</param>
        /// <param name="_fontColour">The font colour.</param>
        /// <param name="_text">The actual text.</param>
        public RichTextDrawString(int _left, int _top, Font _displayFont, Color _fontColour, string _text)
        {
            m_Left = _left;
            m_Top = _top;
            m_DisplayFont = _displayFont;
            m_Text = _text;
            m_FontColour = _fontColour;
        }
    }
    #endregion
}
