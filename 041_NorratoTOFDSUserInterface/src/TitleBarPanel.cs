/*
 * Header bar for a drop-down panel that paints its own gradient background, an arrow icon and its
 * caption, with Checked as the open/closed state. Style picks the arrow pair and whether the
 * caption is drawn rotated (Top, Right) or horizontally (Left, Bottom). AdditionalFields places
 * caller-supplied controls across the right half of the bar and wires their clicks. Clicks on a
 * field that has children, or on a label inside it, arrive as a click on the bar itself. Children
 * whose Tag is a string raise ToolFieldSelect with that string. NoRefresh holds back the immediate
 * repaint that a resize normally triggers.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Norrato.TOFDS.UserInterface.Properties;
using System.Drawing.Drawing2D;

namespace Norrato.TOFDS.UserInterface
{
    class TitleBarPanel : Panel
    {
        /// <summary>
        /// Caption text, kept here because the Text override returns and paints this value rather
        /// than the base one.
        /// </summary>
        String m_sText = "";

        /// <summary>
        /// Fields currently on the bar; each element must be a Control, since the setter casts
        /// every one.
        /// </summary>
        Object[] m_objFields = new Object[0];

        DropDownPanelStyle m_style = DropDownPanelStyle.Top;

        /// <summary>
        /// Arrow icons shared by all instances and loaded once from resources.
        /// </summary>
        static Icon g_iconUp = Resources.UpArrowIcon;
        static Icon g_iconDown = Resources.DownArrowIcon;
        static Icon g_iconLeft = Resources.LeftArrowIcon;
        static Icon g_iconRight = Resources.RightArrowIcon;

        /// <summary>
        /// Defaults match the Top style: a down arrow while closed and an up arrow while open.
        /// </summary>
        Icon m_iconOpen = g_iconDown;
        Icon m_iconClose = g_iconUp;

        bool m_bOpen = false;

        public override string Text
        {
            get
            {
                return m_sText;
            }
            set
            {
                m_sText = value;
                // Invalidating with children included makes the new caption repaint.
                Invalidate(true);
            }
        }

        public DropDownPanelStyle Style
        {
            get
            {
                return m_style;
            }
            set {
                // Assigning the current style again does nothing, so no icon swap and no repaint
                // happen.
                if (m_style != value)
                {
                    m_style = value;

                    switch (m_style)
                    {
                        case DropDownPanelStyle.Top:
                            m_iconOpen = g_iconDown;
                            m_iconClose = g_iconUp;
                            break;
                        case DropDownPanelStyle.Bottom:
                            m_iconOpen = g_iconUp;
                            m_iconClose = g_iconDown;
                            break;
                        case DropDownPanelStyle.Left:
                            m_iconOpen = g_iconRight;
                            m_iconClose = g_iconLeft;
                            break;
                        case DropDownPanelStyle.Right:
                            m_iconOpen = g_iconLeft;
                            m_iconClose = g_iconRight;
                            break;
                    }

                    Invalidate(true);
                }
            }
        }

        /// <summary>
        /// Open state; the painter draws m_iconClose when true and m_iconOpen when false.
        /// </summary>
        public bool Checked
        {
            get
            {
                return m_bOpen;
            }
            set {
                if (m_bOpen != value)
                {
                    m_bOpen = value;
                    Invalidate();
                }
            }
        }

        public event ToolFieldSelectHandler ToolFieldSelect;

        public Object[] AdditionalFields {
            get
            {
                return m_objFields;
            }
            set {
                // Handlers are detached from each old field and the controls inside it, matching the
                // wiring at the end of this setter.
                foreach (Control p in Controls)
                {
                    p.Click -= OnPanelClick;
                    foreach (Control ctrl in p.Controls)
                    {
                        ctrl.Click -= OnPanelClick;
                        ctrl.Click -= OnChildClick;
                    }
                }
                this.Controls.Clear();

                m_objFields = value;

                // Calc Width

                int iTotalWidth = 0;

                // A null or empty array leaves the bar with no fields.
                if (m_objFields != null && m_objFields.Length > 0)
                {
                    // Get total Width needed by fields.
                    foreach(Control ctrl in m_objFields) {
                        iTotalWidth += ctrl.Width;
                    }

                    // DropDown Panel Width - Width reserved for Icon, Labels etc.
                    float fWidth = (this.Width / 2f - 64f) / m_objFields.Length;
                    // Each field gets an equal slot in the right half minus 64 px; with Width 400
                    // and two fields, (200 - 64) / 2 = 68, giving slots at x = 200 and 268.
                    int iWidth = (int)fWidth;
                    int iX = this.Width / 2;
                    
                    for(int i=0; i<m_objFields.Length; i++)
                    {
                        Control ctrl = (Control)m_objFields[i];
                        // Anchoring to the right, top and bottom keeps the fields tied to the
                        // right edge when the bar is resized.
                        ctrl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
                        // Centres the field in its slot; a 40 px wide field in a 68 px slot at x =
                        // 200 lands at 214, and on a 40 px high bar a 20 px high field lands at y
                        // = 10.
                        ctrl.Location = new Point(iX + (iWidth - ctrl.Width) / 2, (this.Height-ctrl.Height)/2);
                        this.Controls.Add(ctrl);
                        iX += iWidth;
                    }
                }

                // A field with children forwards its own click as a bar click, as does any Label
                // inside it; every child also gets OnChildClick, which only acts on a string Tag.
                foreach (Control p in Controls)
                {
                    if (p.Controls.Count > 0)
                    {
                        p.Click += OnPanelClick;
                    }
                    foreach(Control ctrl in p.Controls) {
                        if (ctrl is Label)
                        {
                            ctrl.Click += OnPanelClick;
                        }
                        ctrl.Click += OnChildClick;
                    }
                }

                Refresh();
            }
        }

        private void OnPanelClick(object sender, EventArgs e)
        {
            // Raises the bar's own Click, so clicking a field or its label behaves like clicking
            // the header.
            InvokeOnClick(this, null);
        }

        private void OnChildClick(object sender, EventArgs e)
        {
            // Only children tagged with a string report a selection; the tag text is passed on as
            // the field's identifier.
            if (ToolFieldSelect != null &&
                ((Control)sender).Tag is String)
            {
                ToolFieldSelect(this, ((Control)sender).Tag.ToString());
            }
        }

        public TitleBarPanel()
        {
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Any exception while painting goes to the tracer and is swallowed, so it does not
            // propagate out of the paint handler.
            try
            {
                // A zero-sized bar is skipped, which keeps the gradient brush from being built
                // over an empty rectangle.
                if (Bounds.Width <= 0 ||
                    Bounds.Height <= 0)
                {
                    return;
                }

                // Left and Bottom styles use a vertical gradient with the icon 48 px from the
                // right edge, centred vertically; Top and Right switch to a horizontal gradient
                // with the icon centred 3 px from the top.
                float fAngle = 90.0f;
                Point pIcon = new System.Drawing.Point(Width - 48, (Height - 32) / 2);
                if (m_style == DropDownPanelStyle.Top ||
                    m_style == DropDownPanelStyle.Right)
                {
                    fAngle = 0.0f;
                    pIcon = new System.Drawing.Point((Width - 32) / 2, 3);
                }

                // Left, bottom and right edges, closed back along the top, stay one pixel inside
                // the right and bottom edges so the outline remains visible.
                System.Drawing.Drawing2D.GraphicsPath p = new System.Drawing.Drawing2D.GraphicsPath();
                p.AddLine(new Point(0, 0), new Point(0, Height - 1));
                p.AddLine(new Point(0, Height - 1), new Point(Width - 1, Height - 1));
                p.AddLine(new Point(Width - 1, Height - 1), new Point(Width - 1, 0));
                p.CloseFigure();

                System.Drawing.Drawing2D.LinearGradientBrush b = new System.Drawing.Drawing2D.LinearGradientBrush(
                    new Rectangle(0, 0, Width, Height),
                    Color.FromArgb(255, 255, 255),
                    Color.FromArgb(160, 160, 160),
                    fAngle);
                e.Graphics.FillPath(b, p);
                e.Graphics.DrawPath(Pens.Black, p);

                if (!m_bOpen && m_iconOpen != null)
                {
                    e.Graphics.DrawIcon(m_iconOpen, pIcon.X, pIcon.Y);
                }
                else if (m_bOpen && m_iconClose != null)
                {
                    e.Graphics.DrawIcon(m_iconClose, pIcon.X, pIcon.Y);
                }

                // Vertical bars draw their caption only while closed.
                if (m_style == DropDownPanelStyle.Top ||
                    m_style == DropDownPanelStyle.Right)
                {
                    if (!m_bOpen)
                    {
                        // The caption font is 10% larger than the control's font and is created on
                        // every paint, then disposed after drawing.
                        Font f = new Font(this.Font.FontFamily, (float)(this.Font.Size * 1.1), Font.Style, GraphicsUnit.Point, (byte)0);
                        if (m_style == DropDownPanelStyle.Top)
                        {
                            // After a 90 degree rotation, rotated y maps to negative device x, so
                            // a y of -(Width + height) / 2 centres the text across the bar, and x
                            // = 41 starts it just below the icon at y 3 to 35.
                            e.Graphics.RotateTransform(90.0f);
                            SizeF sz = e.Graphics.MeasureString(m_sText, f);
                            e.Graphics.DrawString(
                                m_sText,
                                f,
                                Brushes.Black,
                               new PointF(41.0f, (Width + sz.Height) / -2.0f));
                        }
                        else
                        {
                            // At 270 degrees the text reads bottom to top; an x of -(width + 41)
                            // makes it end at device y = 41, and (Width - height) / 2 centres it
                            // across the bar.
                            e.Graphics.RotateTransform(270.0f);
                            SizeF sz = e.Graphics.MeasureString(m_sText, f);
                            e.Graphics.DrawString(
                                m_sText,
                                f,
                                Brushes.Black,
                                new PointF((sz.Width + 41.0f) * -1.0f, (Width - sz.Height) / 2.0f));
                        }

                        // Clears the rotation so later drawing on this Graphics is unrotated.
                        e.Graphics.ResetTransform();
                        f.Dispose();
                    }
                }
                else
                {
                    // Horizontal DropDown
                    SizeF sz = e.Graphics.MeasureString(m_sText, Font);
                    // Horizontal bars draw the caption left-aligned, 3 px in and centred
                    // vertically.
                    e.Graphics.DrawString(
                        m_sText,
                        Font,
                        Brushes.Black,
                       new PointF(3.0f, (Height - sz.Height) / 2.0f));
                }

                p.Dispose();
                b.Dispose();
            }
            catch (Exception ex)
            {
                TracerUtils.Tracer.Exception(ex);
            }
        }

        bool m_bNoRefresh = false;

        public bool NoRefresh
        {
            get
            {
                return m_bNoRefresh;
            }
            set
            {
                // Stores the new value and, when refreshing is re-enabled, repaints at once to
                // catch up on skipped resizes.
                if (!(m_bNoRefresh = value))
                {
                    Refresh();
                }
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Resizing repaints immediately unless NoRefresh is set.
            if (!m_bNoRefresh)
                Refresh();
        }
    }
}
