// Stand-in for the Torrerix data import host, part 2: the import of a plug-in that reads several data
// items from a task (SupportsMultiDataItemImport). The host creates the task, shows the plug-in's page
// in a window, stores the choice with UpdateTask on OK (after the page has validated), runs the
// import into a folder and prints the sequences made.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Brimerel.DataImport.Utilities;
using Brimerel.DataImporter;
using Mivotor.Torrerix.Data;

namespace TorrerixHost
{
    internal static class TaskImport
    {
        private class PluginInfo : IImportPluginInfo
        {
            public PluginInfo(string name)
            {
                Name = name;
            }

            public string Name { get; }
        }

        public static int Run(ImportPluginBase plugin, List<string> actions)
        {
            DataFolder parent = new DataFolder("Imported data");
            ImportTask task = plugin.CreateImportTask(new PluginInfo(plugin.GetType().Name), parent.Url);
            IImportControl page = plugin.GetCustomControl(task);
            if (page != null && !ShowPage(page, actions))
            {
                Console.WriteLine("Import cancelled.");
                return 1;
            }
            Console.WriteLine("Task '" + task.Name + "': " + task.Source);
            ImportHelper.ImportEvent += (sender, e) => Console.WriteLine("  [" + e.Kind + "] " + e.Message);
            int lastProgress = -1;
            ImportHelper.ProgressUpdate += (sender, e) =>
            {
                if (e.ProgressPercentage != lastProgress)
                {
                    lastProgress = e.ProgressPercentage;
                    Console.WriteLine("  progress " + e.ProgressPercentage + "%");
                }
            };
            List<ImportPluginResult> results = plugin.ImportDataItems(task, parent);
            if (results == null || results.Count == 0)
            {
                Console.WriteLine("Nothing imported.");
                return 1;
            }
            foreach (ImportPluginResult result in results)
            {
                ISequence sequence = parent.Items.OfType<ISequence>().FirstOrDefault(s => s.Url == result.Url);
                if (sequence == null)
                {
                    Console.WriteLine("Result " + result.Url + " is not in the folder.");
                    continue;
                }
                ImportVerb.PrintSequence(sequence, result.RequiresLock);
            }
            return 0;
        }

        /// <summary>Shows the page; true when the user (or the given actions) ended it with OK.</summary>
        private static bool ShowPage(IImportControl page, List<string> actions)
        {
            Control control = page.ImportControl;
            using (Form form = new Form { Text = "Import options", StartPosition = FormStartPosition.CenterScreen })
            {
                FlowLayoutPanel buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Bottom, AutoSize = true };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, CausesValidation = false };
                Button ok = new Button { Text = "OK" };
                buttons.Controls.Add(cancel);
                buttons.Controls.Add(ok);
                control.Dock = DockStyle.Fill;
                // The page keeps its own size; the button bar goes below it.
                form.ClientSize = new Size(control.Width, control.Height + buttons.PreferredSize.Height);
                form.Controls.Add(control);
                form.Controls.Add(buttons);
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                bool scripted = actions.Count > 0;
                Action accept = () =>
                {
                    if (!Validate(control))
                    {
                        PrintErrors(control);
                        if (scripted)
                        {
                            form.DialogResult = DialogResult.Cancel;
                        }
                        return;
                    }
                    page.UpdateTask();
                    form.DialogResult = DialogResult.OK;
                };
                ok.Click += (sender, e) => accept();
                form.Shown += (sender, e) =>
                {
                    if (!scripted)
                    {
                        return;
                    }
                    foreach (string action in actions)
                    {
                        Do(control, action);
                    }
                    PrintPage(control);
                    PrintErrors(control);
                    accept();
                };
                return form.ShowDialog() == DialogResult.OK;
            }
        }

        /// <summary>Raises the page's Validating, as the wizard does before it leaves the page.</summary>
        internal static bool Validate(Control control)
        {
            CancelEventArgs e = new CancelEventArgs();
            typeof(Control).GetMethod("OnValidating", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
            return !e.Cancel;
        }

        private static void Do(Control page, string action)
        {
            int eq = action.IndexOf('=');
            string name = eq < 0 ? action : action.Substring(0, eq);
            string value = eq < 0 ? null : action.Substring(eq + 1);
            Control target = page.Controls.Find(name, true).FirstOrDefault();
            if (target == null)
            {
                throw new ArgumentException("The page has no control '" + name + "'.");
            }
            Console.WriteLine("> " + action);
            if (target is CheckedListBox list)
            {
                string[] wanted = value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(v => v.Trim()).ToArray();
                for (int i = 0; i < list.Items.Count; i++)
                {
                    list.SetItemChecked(i, wanted.Contains(list.Items[i].ToString()));
                }
            }
            else if (target is ComboBox combo)
            {
                object item = combo.Items.Cast<object>().FirstOrDefault(o => o.ToString() == value);
                if (item == null)
                {
                    throw new ArgumentException("'" + name + "' has no item '" + value + "'.");
                }
                combo.SelectedItem = item;
            }
            else if (target is CheckBox box)
            {
                box.Checked = bool.Parse(value);
            }
            else if (target is Button button)
            {
                button.PerformClick();
            }
            else
            {
                target.Text = value;
            }
        }

        /// <summary>Prints the page as the user sees it: texts, lists and enabled states.</summary>
        private static void PrintPage(Control control)
        {
            foreach (Control c in control.Controls)
            {
                string state = c.Enabled ? "" : " (disabled)";
                if (c is CheckedListBox list)
                {
                    Console.WriteLine("  " + c.Name + state + ": " + string.Join(", ", list.Items.Cast<object>().Select((o, i) => (list.GetItemChecked(i) ? "[x] " : "[ ] ") + o)));
                }
                else if (c is ComboBox combo)
                {
                    Console.WriteLine("  " + c.Name + state + ": '" + combo.Text + "' of " + string.Join(", ", combo.Items.Cast<object>()));
                }
                else if (c is CheckBox box)
                {
                    Console.WriteLine("  " + c.Name + state + ": " + (box.Checked ? "[x] " : "[ ] ") + c.Text);
                }
                else if (c is TextBox text)
                {
                    Console.WriteLine("  " + c.Name + state + ": " + (text.UseSystemPasswordChar ? new string('*', text.Text.Length) : text.Text));
                }
                else if (c is GroupBox || c is Label || c is Button)
                {
                    Console.WriteLine("  " + c.Name + state + ": " + c.Text);
                }
                PrintPage(c);
            }
        }

        /// <summary>Prints the error marks the page shows (its error providers).</summary>
        private static void PrintErrors(Control page)
        {
            IEnumerable<ErrorProvider> providers = page.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .Where(f => typeof(ErrorProvider).IsAssignableFrom(f.FieldType)).Select(f => (ErrorProvider)f.GetValue(page)).Where(p => p != null);
            // The controls are listed first: asking for an error adds the provider's icon to the page.
            List<Control> controls = All(page).Where(c => c.Name.Length > 0).ToList();
            foreach (ErrorProvider provider in providers.ToList())
            {
                foreach (Control c in controls.Where(c => provider.GetError(c).Length > 0))
                {
                    Console.WriteLine("  error at " + c.Name + ": " + provider.GetError(c));
                }
            }
        }

        private static IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control d in All(c))
                {
                    yield return d;
                }
            }
        }
    }
}
