// Stand-in for the user at the Torrerix instrument-method editor in a batch run ("edit ... --batch"):
// a message box a page shows is printed and answered with its default button, as Enter would do.
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace TorrerixHost
{
    internal static class BatchMessageBoxes
    {
        /// <summary>From now on, while this thread runs, answers each message box shown (the timer ticks in the message box's own loop).</summary>
        public static void Answer()
        {
            var timer = new Timer { Interval = 100 };
            var batch = System.Threading.Thread.CurrentThread;
            timer.Tick += (sender, e) =>
            {
                // Only while the batch's thread runs: Mono ticks the timer in any thread's message loop.
                if (!batch.IsAlive)
                {
                    timer.Dispose();
                    return;
                }
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.GetType().Name.Contains("MessageBox")).ToList())
                {
                    // Mono draws the text itself and keeps it in a field; the default button is the active control.
                    FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    var button = box.ActiveControl as Button;
                    Console.WriteLine("Message: {0} -> {1}", text == null ? box.Text : text.GetValue(box), button == null ? "closed" : button.Text.Replace("&", string.Empty));
                    if (button != null)
                        button.PerformClick();
                    else
                        box.Close();
                }
            };
            timer.Start();
        }
    }
}
