using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Norrato.TOFDS.UserInterface.UserControls
{
    /// <summary>
    /// A transparent button drawn from an up and a down icon, optionally acting as a check button.
    /// </summary>
    public class IconButton : UserControl
    {
        private bool m_bDown;
        private IContainer components;

        public event EventHandler CheckedChanged;
        /// <summary>
        /// Hides the base Click event. It is raised only from OnMouseUp, for any mouse button, with
        /// no check that the pointer is still over the button.
        /// </summary>
        public new event EventHandler Click;

        /// <summary>
        /// Icon drawn when the button is up.
        /// </summary>
        public Icon ButtonUpIcon { get; set; }

        /// <summary>
        /// Icon drawn when the button is down (or checked).
        /// </summary>
        public Icon ButtonDownIcon { get; set; }

        /// <summary>
        /// When true the button toggles its checked state on each click.
        /// </summary>
        public bool CheckStyle { get; set; }

        /// <summary>
        /// Checked state of the button (used with CheckStyle).
        /// </summary>
        public bool Checked { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public IconButton()
        {
            InitializeComponent();
            Move += new EventHandler(OnBtnMove);
        }

        private void OnBtnMove(object sender, EventArgs e)
        {
            // A transparent control shows what lies beneath it, so it repaints at once after a
            // move to pick up the new backdrop.
            Refresh();
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams baseParams = base.CreateParams;
                // WS_EX_TRANSPARENT makes the window paint after the siblings beneath it, so the
                // icon's transparent parts show them.
                baseParams.ExStyle |= 0x00000020; //WS_EX_TRANSPARENT
                return baseParams;
            }
        }

        /// <summary>
        /// Don't do any painting, we are transparent.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            if (m_bDown || (CheckStyle && Checked))
            {
                if (ButtonDownIcon != null)
                {
                    pe.Graphics.DrawIcon(ButtonDownIcon, ClientRectangle.Left, ClientRectangle.Top);
                    return;
                }
            }
            else if (ButtonUpIcon != null)
            {
                pe.Graphics.DrawIcon(ButtonUpIcon, ClientRectangle.Left, ClientRectangle.Top);
                return;
            }
            // Reached when the icon for the current state is null; a missing down icon does not
            // fall back to the up icon.
            pe.Graphics.FillRectangle(Brushes.Black, ClientRectangle);
        }

        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            m_bDown = true;
            Invalidate();
        }

        private void OnMouseLeave(object sender, EventArgs e)
        {
            m_bDown = false;
            Invalidate();
        }

        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            if (CheckStyle)
            {
                // Checked flips before CheckedChanged and Click are raised, so both handlers see
                // the new state.
                Checked = !Checked;
                if (CheckedChanged != null)
                    CheckedChanged(this, new EventArgs());
            }
            if (Click != null)
                Click(this, new EventArgs());
            m_bDown = false;
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "IconButton";
            this.MouseLeave += new System.EventHandler(this.OnMouseLeave);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnMouseUp);
            this.ResumeLayout(false);
        }
    }
}
