using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Norrato.TOFDS;

namespace Program.Tests.F041
{
    /// <summary>Helpers for driving the controls: a host form, message capture, private handlers.</summary>
    internal static class Ui
    {
        /// <summary>A fresh application data folder for the preference store.</summary>
        public static string NewAppData()
        {
            string dir = Path.Combine(Path.GetTempPath(), "tofds-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Preferences.AppDataFolder = dir;
            return dir;
        }

        public static Form Host(Control c, int w = 800, int h = 500)
        {
            Form form = new Form() { Size = new System.Drawing.Size(w, h) };
            c.Dock = DockStyle.Fill;
            form.Controls.Add(c);
            form.Show();
            Application.DoEvents();
            return form;
        }

        public static T Find<T>(Control root, string name) where T : Control
        {
            return (T)root.Controls.Find(name, true)[0];
        }

        /// <summary>Calls a private handler of the control, as its menu item or button would.</summary>
        public static object Call(object target, string method, params object[] args)
        {
            Type t = target.GetType();
            MethodInfo m = null;
            while (t != null && (m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly)) == null)
                t = t.BaseType;
            return m.Invoke(target, args);
        }

        public static object Field(object target, string field)
        {
            Type t = target.GetType();
            FieldInfo f = null;
            while (t != null && (f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)) == null)
                t = t.BaseType;
            return f.GetValue(target);
        }

        /// <summary>
        /// Runs an action that may show message boxes: each box is closed as soon as it shows and
        /// the messages the controls report to the trace are returned.
        /// </summary>
        public static List<string> Messages(Action action)
        {
            List<string> lines = new List<string>();
            Capture listener = new Capture(lines);
            Trace.Listeners.Add(listener);
            Timer timer = new Timer() { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in new List<Form>(EnumerateForms()))
                    if (f.Modal)
                        f.Close();
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Stop();
                Trace.Listeners.Remove(listener);
            }
            return lines;
        }

        /// <summary>
        /// Runs an action that opens a context menu (as a right click does) and returns the menu
        /// once it has painted: the tool strip renderer sees every strip it paints.
        /// </summary>
        public static ContextMenuStrip ShownMenu(Action open)
        {
            ToolStripRenderer renderer = ToolStripManager.Renderer;
            MenuCatcher catcher = new MenuCatcher();
            ToolStripManager.Renderer = catcher;
            try
            {
                open();
                for (int i = 0; i < 100 && catcher.Menu == null; i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }
            }
            finally
            {
                ToolStripManager.Renderer = renderer;
            }
            return catcher.Menu;
        }

        private class MenuCatcher : ToolStripProfessionalRenderer
        {
            public ContextMenuStrip Menu;
            protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
            {
                if (e.ToolStrip is ContextMenuStrip)
                    Menu = (ContextMenuStrip)e.ToolStrip;
                base.OnRenderToolStripBackground(e);
            }
        }

        private static IEnumerable<Form> EnumerateForms()
        {
            foreach (Form f in Application.OpenForms)
                yield return f;
        }

        private class Capture : TraceListener
        {
            private readonly List<string> m_lines;
            public Capture(List<string> lines) { m_lines = lines; }
            public override void Write(string message) { lock (m_lines) m_lines.Add(message); }
            public override void WriteLine(string message) { lock (m_lines) m_lines.Add(message); }
        }
    }
}
