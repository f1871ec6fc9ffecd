/*
 * Paints the background image stretched over the panel, plus an optional icon centred on
 * OverlayPosition, into an offscreen bitmap that is then copied to the screen in one draw.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Norrato.TOFDS.UserInterface
{
    public class ImagePanel : Panel
    {
        public Icon Overlay = null;

        public Point OverlayPosition = new Point(0, 0);

        /// <summary>
        /// Left empty so the base class does not erase the panel before OnPaint covers it.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if(BackgroundImage != null && Width > 0 && Height > 0)
            {
                Bitmap bitmap = new Bitmap(Width, Height);
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    Brush brush = new SolidBrush(BackColor);
                    graphics.FillRectangle(brush, ClientRectangle);
                    graphics.DrawImage(BackgroundImage, ClientRectangle);
                    if (Overlay != null)
                    {
                        // Halving the icon size centres it: a 32x32 icon at (100,50) is drawn from
                        // (84,34).
                        graphics.DrawIcon(Overlay, OverlayPosition.X - Overlay.Width / 2, OverlayPosition.Y - Overlay.Height / 2);
                    }
                    brush.Dispose();
                }
                e.Graphics.DrawImage(bitmap, ClientRectangle);
                bitmap.Dispose();
            }
            base.OnPaint(e);
        }
    }
}
