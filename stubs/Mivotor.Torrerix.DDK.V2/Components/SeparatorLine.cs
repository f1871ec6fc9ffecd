// Stand-in for the DDK V2 separator line: a horizontal line that groups the controls of a page.
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components
{
    public class SeparatorLine : Control
    {
        private Color m_LineColor = Color.Gray;

        public SeparatorLine()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.ResizeRedraw, true);
        }

        public Color LineColor
        {
            get { return m_LineColor; }
            set { m_LineColor = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // A heading, when the page gives one, stands before the line.
            int start = string.IsNullOrEmpty(Text) ? 0 : TextRenderer.MeasureText(Text, Font).Width + 4;
            if (start > 0)
                TextRenderer.DrawText(e.Graphics, Text, Font, new Point(0, (Height - Font.Height) / 2), ForeColor);
            using (var pen = new Pen(m_LineColor))
                e.Graphics.DrawLine(pen, start, Height / 2, Width, Height / 2);
        }
    }
}
