/*
 * Hosts a StatusBarControl filling a fixed-size window that has no control box, and ties the
 * window to a menu item: when the window closes, the item's check mark is cleared so the menu no
 * longer shows it as open.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.Remoting;

using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.Instrument.BonanzaTD;
using Norrato.TOFDS.SpectralData;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.Instrument
{
    using Norrato.TOFDS.Instrument.BonanzaTD;   // class IMethodEngineWrapper

    public partial class BonanzaTDInstrument
    {
        private class StatusBarForm : System.Windows.Forms.Form
        {
            ToolStripMenuItem m_sender;

            public StatusBarForm(string sBase, IMethodEngineWrapper wrapper, ToolStripMenuItem sender):base()
            {
                m_sender = sender;
                StatusBarControl sbControl = new StatusBarControl(sBase, wrapper, sender);  // here's the helper's constructor
                sbControl.Dock = DockStyle.Fill;

                this.AutoScaleMode = AutoScaleMode.None;
                // The size is fixed because the border style below does not let the user resize
                // the window.
                this.ClientSize = new System.Drawing.Size(1283, 106);
                this.ControlBox = false;
                this.Controls.Add(sbControl);
                this.FormBorderStyle = FormBorderStyle.FixedSingle;
                this.Name = "StatusBarControl";
                this.ResumeLayout(false);

                this.Closed += new System.EventHandler(OnClosedEvent);
            }

            /// <summary>
            /// Runs after the window has closed. Any exception while unchecking the item is logged
            /// and swallowed, so closing never fails because of it.
            /// </summary>
            private void OnClosedEvent(object sender, System.EventArgs e)
            {
                Tracer.FunctionPrologue();
                try
                {
                    // The sender may be null, in which case there is no menu state to reset.
                    if (m_sender != null)
                        m_sender.Checked = false;
                }
                catch (Exception g)
                {
                    Tracer.Exception(g);
                }
                Tracer.FunctionEpilogue();
            }
        }
    }
}
