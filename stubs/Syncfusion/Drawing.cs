// Stand-in for Syncfusion.Drawing: the brush description a grid style fills its cells with.
using System.Drawing;

namespace Syncfusion.Drawing
{
    public enum GradientStyle
    {
        None,
        Vertical,
        Horizontal,
    }

    public class BrushInfo
    {
        public BrushInfo(Color color) : this(GradientStyle.None, color, color) { }

        public BrushInfo(GradientStyle style, Color foreColor, Color backColor)
        {
            Style = style;
            ForeColor = foreColor;
            BackColor = backColor;
        }

        public GradientStyle Style { get; private set; }
        public Color ForeColor { get; private set; }
        public Color BackColor { get; private set; }
    }
}
