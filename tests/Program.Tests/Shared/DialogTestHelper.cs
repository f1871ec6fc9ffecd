using System;
using System.Linq;
using System.Windows.Forms;

namespace Program.Tests.Shared
{
    /// <summary>
    /// Drives a configuration dialog that the host shows modally.
    /// </summary>
    internal static class DialogTestHelper
    {
        public static T C<T>(Form dlg, string name) where T : Control
        {
            return (T)dlg.Controls.Find(name, true).FirstOrDefault();
        }

        // Runs the host's call, which shows the dialog modally; once the dialog is up, act gets it
        // (and presses OK or Cancel).
        public static void WhileShown<TDialog>(Action hostCall, Action<Form> act) where TDialog : Form
        {
            Exception failure = null;
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form dlg = Application.OpenForms.OfType<TDialog>().FirstOrDefault(f => f.Visible);
                if (dlg == null) return;
                timer.Stop();
                try { act(dlg); }
                catch (Exception ex) { failure = ex; dlg.DialogResult = DialogResult.Cancel; }
            };
            timer.Start();
            try { hostCall(); } finally { timer.Dispose(); }
            if (failure != null) throw new Exception("Failed while the dialog was shown", failure);
        }
    }
}
