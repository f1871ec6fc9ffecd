// Stand-in for the Torrerix instrument-method editor ("TorrerixHost edit"): opens a method for the
// driver of an editor plug-in the way the editor does (017's EditorRuntime, Initialize, LoadPlugIn,
// the plug-in's Initialize), shows its device views and pages or its wizard, and prints the method
// when it is saved.
//
//   edit <plug-in assembly> <symbols.xml> [<plug-in assembly> <symbols.xml>]... [--driver ID] [--wizard] [--create|--experiment|--mode M] [--batch]
//        [--set Path=Value]... [--select-injector N|none] [--inactive] [--start-run] [--run-time minutes] [--screenshot file.png]
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;

namespace TorrerixHost
{
    public static class EditVerb
    {
        private const string Usage = "usage: TorrerixHost edit <plug-in assembly> <symbols.xml> [<plug-in assembly> <symbols.xml>]... [--driver ID] [--wizard] [--create|--experiment|--mode M] [--batch] [--set Path=Value]... [--select-injector N|none] [--inactive] [--start-run] [--run-time minutes] [--screenshot file.png] [--peak-width minutes]";

        public static int Run(string[] args)
        {
            // One or more "<plug-in assembly> <symbols.xml>" pairs (the editor loads a plug-in per device), then the options.
            int positional = args.TakeWhile(a => !a.StartsWith("--")).Count();
            if (positional < 2 || positional % 2 != 0)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            var options = new Options(args.Skip(positional).ToArray());
            if (options.Error != null)
            {
                Console.Error.WriteLine(options.Error);
                Console.Error.WriteLine(Usage);
                return 2;
            }
            if (options.Refusal != null)
            {
                Console.Error.WriteLine(options.Refusal);
                return 1;
            }
            try
            {
                HostSymbolTable symbols = LoadSymbols(Enumerable.Range(0, positional / 2).Select(i => args[2 * i + 1]).ToList());
                var session = new EditorSession(new EditorRuntime(), symbols, options.Mode);
                // The method's run time, as the user sets it in the editor (else the run ends at its last time step).
                if (options.RunTime.HasValue)
                    session.EditMethod.RuntimeEditor.CurrentRunTime = Mivotor.Torrerix.Common.DataTypes.MethodTime.FromMinutes(options.RunTime.Value);
                for (int i = 0; i < positional; i += 2)
                {
                    Assembly assembly;
                    try
                    {
                        assembly = Assembly.LoadFrom(args[i]);
                    }
                    catch (Exception ex) when (ex is System.IO.IOException || ex is BadImageFormatException)
                    {
                        Console.Error.WriteLine("edit: the plug-in file {0} {1}.", args[i], System.IO.File.Exists(args[i]) ? "is not an assembly" : "does not exist");
                        return 1;
                    }
                    Type plugInType;
                    string driverId;
                    if (!FindPlugIn(assembly, positional == 2 ? symbols : HostSymbolTable.Load(args[i + 1]), options.DriverId, out plugInType, out driverId))
                    {
                        Console.Error.WriteLine("No editor plug-in of {0} serves a driver of {1}.", args[i], args[i + 1]);
                        return 1;
                    }
                    session.LoadPlugInPerDevice(plugInType.FullName + ", " + assembly.Location, driverId);
                    Console.WriteLine("Loaded {0} for driver {1} ({2} device model(s), {3} page(s), {4} wizard page(s)).",
                        plugInType.FullName, driverId, session.DeviceModels.Count(), session.EditorPages.Count(), session.WizardPages.Count());
                }
                // The wizard initialises every page before it starts (pages register injectors and steer later pages),
                // inside the open session (a page may write its defaults into the method).
                if (options.Wizard)
                {
                    session.OpenSession();
                    session.InitializeWizardPages();
                }
                // The injectors are registered by their pages: the editor initialises its pages before one is selected.
                else if (options.InjectorIndex.HasValue)
                {
                    session.OpenSession();
                    foreach (var page in session.EditorPages.ToList())
                        page.Initialize();
                }
                var injectors = session.System.Injectors.Injectors;
                if (options.InjectorIndex < -1 || options.InjectorIndex >= injectors.Count)
                {
                    Console.Error.WriteLine("--select-injector {0}: no such injector (the injectors: {1}).", options.InjectorText,
                        string.Join(", ", injectors.Select((injector, index) => index + " " + injector).DefaultIfEmpty("none")));
                    return 1;
                }
                if (options.InjectorIndex.HasValue)
                    session.System.Injectors.Injectors.Select(options.InjectorIndex.Value, Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.DeviceSelectionChangeContext.UserSelection);
                if (options.Inactive)
                    foreach (var model in session.DeviceModels)
                        ((HostComponent)model.Component).SetActive(false, true);
                // As when a run starts: the pages registered in the mode the method was opened in, the method is now AcquisitionActive.
                if (options.StartRun)
                    session.EditMethod.Mode = EditMode.AcquisitionActive;
                if (options.Batch)
                    return RunBatch(session, options);
                Application.EnableVisualStyles();
                using (var window = new EditorWindow(session, options.Screenshot, options.Wizard))
                    Application.Run(window);
                return 0;
            }
            catch (Exception ex)
            {
                // A missing file, or a Tandem device naming no pump device (the Tandem context's refusal), is refused with its message, as the other refusals are.
                Console.Error.WriteLine("edit: " + (ex is System.IO.IOException || (ex is InvalidOperationException && ex.TargetSite.DeclaringType == typeof(HostTandemContext)) ? ex.Message : ex.ToString()));
                return 1;
            }
        }

        /// <summary>One symbols file, or the devices of several files under the first file's root (one instrument).</summary>
        private static HostSymbolTable LoadSymbols(IList<string> paths)
        {
            if (paths.Count == 1)
                return HostSymbolTable.Load(paths[0]);
            var document = new System.Xml.XmlDocument();
            document.Load(paths[0]);
            foreach (string path in paths.Skip(1))
            {
                var other = new System.Xml.XmlDocument();
                other.Load(path);
                foreach (var device in other.DocumentElement.ChildNodes.OfType<System.Xml.XmlElement>())
                    document.DocumentElement.AppendChild(document.ImportNode(device, true));
            }
            return HostSymbolTable.Parse(document.OuterXml);
        }

        /// <summary>The plug-in class: marked with a DriverID the symbol table has a device for.</summary>
        private static bool FindPlugIn(Assembly assembly, HostSymbolTable symbols, string wantedDriverId, out Type plugInType, out string driverId)
        {
            foreach (Type type in assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract))
            {
                if (!typeof(Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.IInitEditorPlugIn).IsAssignableFrom(type))
                    continue;
                foreach (var attribute in type.GetCustomAttributes(typeof(Mivotor.Torrerix.DDK.V2.Driver.DriverIDAttribute), false).Cast<Mivotor.Torrerix.DDK.V2.Driver.DriverIDAttribute>())
                {
                    if ((wantedDriverId == null || wantedDriverId == attribute.DriverID) && symbols.FindDevice(attribute.DriverID) != null)
                    {
                        plugInType = type;
                        driverId = attribute.DriverID;
                        return true;
                    }
                }
            }
            plugInType = null;
            driverId = null;
            return false;
        }

        /// <summary>Without a window: visits every page (entering the values given by --set), finishes, saves and prints.</summary>
        private static int RunBatch(EditorSession session, Options options)
        {
            bool wizard = options.Wizard;
            BatchMessageBoxes.Answer();
            session.OpenSession();
            var pending = options.Values.ToDictionary(v => v.Key, v => v.Value);
            // The next page is looked up after each page: a page may show or hide the pages after it (hidden ones are skipped).
            var visited = new HashSet<HostPage>();
            HostPage page;
            while ((page = (wizard ? session.WizardPages : session.EditorPages).FirstOrDefault(p => !visited.Contains(p))) != null)
            {
                visited.Add(page);
                page.Initialize();
                if (!page.Visible)
                    continue;
                session.ShowPage(page);
                // As in the window: a page its plug-in disabled takes no input.
                page.Control.Enabled = page.Enabled;
                Console.WriteLine("Page {0}", page);
                // As a user: a value that enables a control lets the next value go into it.
                bool entered = true;
                while (entered)
                {
                    entered = false;
                    foreach (var entry in pending.ToList())
                    {
                        string refusal;
                        bool? taken = EnterValue(page.Control, entry.Key, entry.Value, out refusal);
                        if (taken == false)
                        {
                            Console.WriteLine("Page {0} refused: {1}", page, refusal ?? string.Format("{0} cannot be '{1}'.", entry.Key, entry.Value));
                            session.CloseSession();
                            return 1;
                        }
                        if (taken == true)
                        {
                            pending.Remove(entry.Key);
                            entered = true;
                        }
                    }
                }
                // Outside the wizard the page is validated for the user (as on Save), then left.
                string error = (wizard ? null : session.ValidatePage(page, Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.PageEventContext.UserValidation)) ?? session.LeavePage(page);
                if (error != null)
                {
                    Console.WriteLine("Page {0} refused: {1}", page, error);
                    session.CloseSession();
                    return 1;
                }
            }
            foreach (var entry in pending)
                Console.WriteLine("No control on the pages edits {0}.", entry.Key);
            // --peak-width: what the detectors' DCR calculators (set by their pages) give for it.
            if (options.PeakWidth.HasValue)
                foreach (var detector in session.System.DataAcquisition.Detectors.OfType<HostDetector>().Where(d => d.DcrCalculator != null))
                    foreach (var property in detector.DcrCalculator.GetProperties())
                        Console.WriteLine("Peak width {0} min: {1} = {2}", options.PeakWidth.Value.ToString(System.Globalization.CultureInfo.InvariantCulture),
                            detector.DcrCalculator.GetDisplayName(property), detector.DcrCalculator.CalcValue(options.PeakWidth.Value, property));
            session.CloseSession();
            if (wizard)
                Console.WriteLine("Wizard finished.");
            var result = session.Save();
            foreach (var message in result.Messages)
                Console.WriteLine("{0}: {1} {2}", message.Severity, message.DeviceName, message.Message);
            Console.Write(session.PrintMethod());
            return pending.Count == 0 ? 0 : 1;
        }

        /// <summary>Types the value into the control of the page bound to the symbol path: true if it took it,
        /// false if it cannot (not one of a list's values; refusal: the control's message, if it gives one), null if no
        /// enabled, shown control edits the path.</summary>
        internal static bool? EnterValue(Control parent, string symbolPath, string value, out string refusal)
        {
            refusal = null;
            foreach (Control control in parent.Controls)
            {
                // A user types only into what shows and is enabled.
                if (!control.Visible || !control.Enabled)
                    continue;
                var textBox = control as PropertyStepTextBox;
                var checkBox = control as PropertyStepCheckBox;
                if (textBox != null && textBox.SymbolPath == symbolPath)
                {
                    textBox.Text = value;
                    return true;
                }
                if (checkBox != null && checkBox.SymbolPath == symbolPath)
                {
                    checkBox.CheckState = value == "1" || string.Equals(value, "on", StringComparison.OrdinalIgnoreCase) ? CheckState.Checked : CheckState.Unchecked;
                    return true;
                }
                var gradientGrid = control as Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.PumpGradientGridControl;
                if (gradientGrid != null && gradientGrid.EnterValue(symbolPath, value))
                    return true;
                var channelGrid = control as ChannelGridControl;
                if (channelGrid != null && channelGrid.EnterValue(symbolPath, value))
                {
                    refusal = channelGrid.Error;
                    return refusal == null;
                }
                var comboBox = control as PropertyStepComboBox;
                if (comboBox != null && comboBox.SymbolPath == symbolPath)
                {
                    comboBox.Text = value;
                    return string.Equals(comboBox.Text, value, StringComparison.OrdinalIgnoreCase);
                }
                // The DDK's advanced controls name their boxes by property (tb_, co_, cb_ + the path below the device).
                if ((control is TextBox || control is ComboBox) && (control.Name == "tb_" + symbolPath || control.Name == "co_" + symbolPath))
                {
                    control.Text = value;
                    return string.Equals(control.Text, value, StringComparison.OrdinalIgnoreCase);
                }
                // A channel's activation box goes by the channel's name (as the channel grid's rows do).
                if (control is CheckBox && (control.Name == "cb_" + symbolPath || DataAcquisitionComponent.ChannelOf((CheckBox)control) == symbolPath))
                {
                    ((CheckBox)control).Checked = value == "1" || string.Equals(value, "on", StringComparison.OrdinalIgnoreCase);
                    return true;
                }
                bool? taken = EnterValue(control, symbolPath, value, out refusal);
                if (taken != null)
                    return taken;
            }
            return null;
        }

        private class Options
        {
            public Options(string[] args)
            {
                Values = new List<KeyValuePair<string, string>>();
                Mode = EditMode.StandardMode;
                for (int i = 0; i < args.Length; i++)
                {
                    string arg = args[i];
                    string next = i + 1 < args.Length ? args[i + 1] : null;
                    switch (arg)
                    {
                        // --wizard shows the wizard; with --create the wizard creates a new method (Create mode).
                        case "--wizard": Wizard = true; if (Mode == EditMode.StandardMode) Mode = EditMode.Wizard; break;
                        case "--create": Mode = EditMode.Create; break;
                        case "--experiment": Mode = EditMode.Experiment; break;
                        // --mode Setup|Method|Edit|Current|...: the mode the editor opens the method in.
                        case "--mode":
                            EditMode mode;
                            if (!Enum.TryParse(next, true, out mode))
                                Refusal = "--mode " + next + ": no such mode (the modes: " + string.Join(", ", Enum.GetNames(typeof(EditMode))) + ").";
                            Mode = mode;
                            i++;
                            break;
                        case "--batch": Batch = true; break;
                        case "--run-time": RunTime = Minutes(arg, next); i++; break;
                        case "--peak-width": PeakWidth = Minutes(arg, next); i++; break;
                        case "--inactive": Inactive = true; break;
                        case "--start-run": StartRun = true; break;
                        case "--driver": DriverId = next; i++; break;
                        case "--screenshot": Screenshot = next; i++; break;
                        case "--select-injector":
                            // Not a number: an index no injector has (refused with the injectors there are).
                            int index;
                            InjectorText = next;
                            InjectorIndex = next == "none" ? -1 : int.TryParse(next, out index) ? index : int.MinValue;
                            i++;
                            break;
                        case "--set":
                            int equals = next == null ? -1 : next.IndexOf('=');
                            if (equals < 1)
                                Error = "--set needs Path=Value";
                            else
                                Values.Add(new KeyValuePair<string, string>(next.Substring(0, equals), next.Substring(equals + 1)));
                            i++;
                            break;
                        default: Error = "unknown option " + arg; break;
                    }
                }
            }

            /// <summary>The minutes the option gives; not a number: none, and the option is refused.</summary>
            private double? Minutes(string option, string text)
            {
                double value;
                if (double.TryParse(text, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands,
                    System.Globalization.CultureInfo.InvariantCulture, out value))
                    return value;
                Refusal = option + " " + text + ": not a number of minutes.";
                return null;
            }

            public EditMode Mode { get; private set; }
            public bool Wizard { get; private set; }
            public bool Batch { get; private set; }
            public double? PeakWidth { get; private set; }
            public double? RunTime { get; private set; }
            public bool Inactive { get; private set; }
            public bool StartRun { get; private set; }
            public string DriverId { get; private set; }
            public string Screenshot { get; private set; }
            public int? InjectorIndex { get; private set; }
            public string InjectorText { get; private set; }
            public List<KeyValuePair<string, string>> Values { get; private set; }
            public string Error { get; private set; }
            /// <summary>An option given a value it does not take (refused, exit 1).</summary>
            public string Refusal { get; private set; }
        }
    }
}
