using System;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.UserInterface.UserControls
{
    public class AboutPanel : UserControl
    {
        private IContainer components;
        private RichTextLabel rtbTitle;
        private RichTextLabel rtbComponents;
        private RichTextLabel rtbCopyright;
        private Button button1;

        /// <summary>
        /// Colours at the two ends of the 45-degree gradient filled in OnPaint; both stay unset
        /// Color values until a caller assigns them.
        /// </summary>
        public Color GradientStart { get; set; }
        public Color GradientEnd { get; set; }

        public string Title {
            get { return rtbTitle.Rtf; }
            set { rtbTitle.Rtf = value; }
        }

        public string Copyright {
            get { return rtbCopyright.Rtf; }
            set { rtbCopyright.Rtf = value; }
        }

        public string Components {
            get { return rtbComponents.Rtf; }
            set { rtbComponents.Rtf = value; }
        }

        public AboutPanel()
        {
            InitializeComponent();
        }

  
        /// <summary>
        /// Adds extended style 0x20 (WS_EX_TRANSPARENT) so windows beneath are painted first;
        /// together with the empty OnPaintBackground this leaves the area outside the rounded
        /// corners see-through.
        /// </summary>
        protected override CreateParams CreateParams {
            get {
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= 0x20;
                return cp;
            }
        }

        /// <summary>
        /// Creates the clipping path for the rounded Rectangle
        /// </summary>
        /// <param name="rect">Rectangle</param>
        /// <param name="radius">Corner radius</param>
        /// <param name="lw">Border width</param>
        /// <returns>GraphicsPath with the rounded Rectangle path</returns>
        private GraphicsPath RoundRect(Rectangle rect, int radius, int lw)
        {
            // With a 354x275 rect and radius 32, d is 64: the arcs cover x+1..x+65 and
            // x+289..x+353 along the top edge, and the line runs the bottom edge from x+353 to
            // x+1. GraphicsPath joins the gaps with straight segments, so only the top corners
            // come out rounded; lw only shifts the arcs inward horizontally.
            GraphicsPath gp = new GraphicsPath();

            int x = rect.X;
            int y = rect.Y;
            int Width = rect.Width;
            int height = rect.Height;
            int d = radius * 2;

            // Add the two top arcs...
            gp.AddArc(x + lw, y,  d, d, 180, 90);
            gp.AddArc(x + (Width - d - lw), y, d, d, 270, 90);

            // ... and close the line from the last to the first point
            gp.AddLine(x + Width - 1, y + height, x + 1, y + height);
            gp.CloseFigure();

            return gp;
        }
        /// <summary>
        /// Left empty so nothing is erased; the gradient in OnPaint is the only fill.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pe)
        {
        }
        protected override void OnPaint(PaintEventArgs pe)
        {
            try
            {
                if (this.ClientRectangle.Width > 0 && this.ClientRectangle.Height > 0)
                {
                    // The path and brush are rebuilt on every paint and disposed right after the
                    // fill.
                    GraphicsPath shape = RoundRect(this.ClientRectangle, 32, 1);
                    LinearGradientBrush backBrush = new LinearGradientBrush(this.ClientRectangle, GradientStart, GradientEnd, 45.0f);
                    pe.Graphics.FillPath(backBrush, shape);
                    backBrush.Dispose();
                    shape.Dispose();
                }
                base.OnPaint(pe);
            }
            catch (Exception ex)
            {
                // Paint errors are traced rather than rethrown.
                Tracer.Exception(ex);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.rtbTitle = new RichTextLabel();
            this.rtbComponents = new RichTextLabel();
            this.rtbCopyright = new RichTextLabel();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // rtbTitle
            // 
            this.rtbTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.rtbTitle.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.rtbTitle.Cursor = System.Windows.Forms.Cursors.Default;
            this.rtbTitle.Location = new System.Drawing.Point(3, 3);
            this.rtbTitle.Name = "rtbTitle";
            this.rtbTitle.ReadOnly = true;
            this.rtbTitle.Size = new System.Drawing.Size(348, 76);
            this.rtbTitle.TabIndex = 0;
            this.rtbTitle.TabStop = false;
            this.rtbTitle.Text = "Title";
            // 
            // rtbComponents
            // 
            this.rtbComponents.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.rtbComponents.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.rtbComponents.Cursor = System.Windows.Forms.Cursors.Default;
            this.rtbComponents.Location = new System.Drawing.Point(3, 85);
            this.rtbComponents.Name = "rtbComponents";
            this.rtbComponents.ReadOnly = true;
            this.rtbComponents.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.ForcedVertical;
            this.rtbComponents.Size = new System.Drawing.Size(348, 115);
            this.rtbComponents.TabIndex = 1;
            this.rtbComponents.TabStop = false;
            this.rtbComponents.Text = "Body";
            // 
            // rtbCopyright
            // 
            this.rtbCopyright.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.rtbCopyright.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.rtbCopyright.Cursor = System.Windows.Forms.Cursors.Default;
            this.rtbCopyright.Location = new System.Drawing.Point(3, 206);
            this.rtbCopyright.Name = "rtbCopyright";
            this.rtbCopyright.ReadOnly = true;
            this.rtbCopyright.Size = new System.Drawing.Size(348, 66);
            this.rtbCopyright.TabIndex = 2;
            this.rtbCopyright.TabStop = false;
            this.rtbCopyright.Text = "Copyright";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(11, -24);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 3;
            this.button1.Text = "button1";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // AboutPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.button1);
            this.Controls.Add(this.rtbCopyright);
            this.Controls.Add(this.rtbComponents);
            this.Controls.Add(this.rtbTitle);
            this.Name = "AboutPanel";
            this.Size = new System.Drawing.Size(354, 275);
            this.ResumeLayout(false);
        }
    }
}
