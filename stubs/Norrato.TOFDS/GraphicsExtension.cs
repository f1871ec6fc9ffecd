// Stands in for the TOFDS data layer's drawing primitives: text drawn with an outline.
using System;
using System.Drawing;

namespace Norrato.TOFDS.Data.Primitives
{
    public static class GraphicsExtension
    {
        /// <summary>
        /// Draws text in the fill brush over a one-pixel outline in the outline brush, so it reads
        /// on any background; angle (degrees) rotates it about its origin.
        /// </summary>
        public static void DrawOutlinedString(Graphics g, string text, Font font, Brush fill, Brush outline, PointF pt, double angle = 0.0)
        {
            System.Drawing.Drawing2D.GraphicsState state = g.Save();
            try
            {
                if (angle != 0.0)
                {
                    g.TranslateTransform(pt.X, pt.Y);
                    g.RotateTransform((float)angle);
                    pt = PointF.Empty;
                }
                for (int dx = -1; dx <= 1; dx++)
                    for (int dy = -1; dy <= 1; dy++)
                        if (dx != 0 || dy != 0)
                            g.DrawString(text, font, outline, pt.X + dx, pt.Y + dy);
                g.DrawString(text, font, fill, pt);
            }
            finally
            {
                g.Restore(state);
            }
        }
    }
}
