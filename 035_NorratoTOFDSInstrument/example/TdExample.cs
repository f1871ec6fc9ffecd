// Plays the TOFDS application around the Bonanza TD plug-in (035): points the preferences at
// the folder holding the sample data files, creates the instrument on the simulated TD engine and
// initialises it (the engine is open while the window is), opens the connection setup, the
// status bar, the method page, the options pages and the Diagnostics menu in one window, then
// runs one sample and prints what the engine received.
// Usage: TdExample [seconds the window stays open, default 3]
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using BonanzaTDSimulator;
using Norrato.TOFDS;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.Instrument;
using Norrato.TOFDS.Instrument.BonanzaTD;

internal static class TdExample
{
    [STAThread]
    private static int Main(string[] args)
    {
        int seconds = args.Length > 0 ? int.Parse(args[0]) : 3;
        Preferences.ApplicationFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BonanzaTD");
        Preferences.AppDataFolder = Path.Combine(Path.GetTempPath(), "TdExample");
        Preferences.Language = "En";
        Preferences.AppFlavour = ApplicationFlavour.Standalone;
        Preferences.InstrumentTypes = new Type[] { typeof(BonanzaTDInstrument) };
        // The user's data files (trap types, method limits) start as copies of the samples.
        Directory.CreateDirectory(Preferences.AppDataFolder);
        foreach (string file in Directory.GetFiles(Path.Combine(Preferences.ApplicationFolder, "AppData")))
            File.Copy(file, Path.Combine(Preferences.AppDataFolder, Path.GetFileName(file)), true);
        List<SimulatedTD> engines = new List<SimulatedTD>();
        MethodEngine.EngineFactory = () => { SimulatedTD td = new SimulatedTD(); lock (engines) engines.Add(td); return td; };

        Application.EnableVisualStyles();
        BonanzaTDInstrument instrument = new BonanzaTDInstrument(Preferences.SharedObjectIP);
        // As in the application, the instrument connects before the user works in its windows:
        // the plug-in's windows and menu jobs (firmware, diagnostics, direct control) reach its
        // engine through the shared engine, which is open once the instrument's engine is.
        instrument.InstrumentInitialize();
        SimulatedTD engine = WaitFor(() => { lock (engines) return BonanzaTDInstrument.StaticDriver.IsOpen ? engines.Find(en => en.IsOpen) : null; });
        if (engine == null)
        {
            Console.WriteLine("The engine did not open");
            return 1;
        }
        Form form = new Form { Text = "TOFDS - Bonanza TD", Width = 1000, Height = 720 };
        TabControl tabs = new TabControl { Dock = DockStyle.Fill };
        form.Controls.Add(tabs);
        MenuStrip menu = BonanzaTDInstrument.DPAMenu;
        if (menu != null)
        {
            form.MainMenuStrip = menu;
            // The plug-in's items are top-level items here: they wrap rather than run off the window.
            menu.LayoutStyle = ToolStripLayoutStyle.Flow;
            form.Controls.Add(menu);
        }
        AddPage(tabs, "Connection", () => BonanzaTDInstrument.InstrumentConnectionSetup(form));
        // The status bar docks its own window at the screen's edge, as in the application.
        Form bar = new Form { Text = "TD status bar", FormBorderStyle = FormBorderStyle.SizableToolWindow };
        Control statusBar = BonanzaTDInstrument.InstrumentStatusBar(null);
        bar.ClientSize = statusBar.Size;
        bar.Controls.Add(statusBar);
        Console.WriteLine("Opened Status bar: " + statusBar.GetType().Name);
        VolatileData method = BonanzaTDInstrument.NewMethod(null);
        instrument.VData = method;
        AddPage(tabs, "Method", () =>
        {
            string caption = string.Empty;
            return BonanzaTDInstrument.ConfigPage(new List<Control>(), null, 0, method, 0, true, ref caption);
        });
        AddPage(tabs, "Maintenance", () => new MaintenanceCounterOptions());
        AddPage(tabs, "Reporting", () => new ReportingOptions());
        AddPage(tabs, "Sequence", () => new SequenceOptions());
        AddPage(tabs, "Sampling interval", () => new SequenceControlOptions());
        AddPage(tabs, "Standby", () => new StandbySettings());
        AddPage(tabs, "Temperature limits", () => new TemperatureMethodLimitsOptions());

        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = seconds * 1000 };
        timer.Tick += (s, e) => { timer.Stop(); form.Close(); };
        form.Shown += (s, e) =>
        {
            bar.Show(form);
            // The Diagnostics menu item opens the diagnostics window.
            foreach (ToolStripItem item in menu.Items)
            {
                if (item.Text == "Diagnostics...")
                {
                    item.PerformClick();
                    Console.WriteLine("Opened Diagnostics: " + (Application.OpenForms.Count > 1 ? Application.OpenForms[Application.OpenForms.Count - 1].Text : "nothing"));
                }
            }
            timer.Start();
        };
        Application.Run(form);

        Console.WriteLine("Running one sample on the simulated TD:");
        instrument.InstrumentUploadMethod(method);
        DateTime start = DateTime.Now;
        PrepRunStatus prep = PrepRunStatus.psNone;
        object prepMethod = null;
        instrument.InstrumentSamplePrep(method, ref start, Guid.NewGuid(), true, Guid.NewGuid(), 1, ref prep, ref prepMethod);
        instrument.Status = DPAStatus.DPA_READY;
        instrument.ChangeDPAState(DPAStatus.SAMPLE_ACQUIRING);
        instrument.InstrumentKeepAlive("sample 1");
        WaitFor(() => engine.QueueLength == 0 && engine.QueueStatus == "Idle" ? engine : null);
        foreach (string line in engine.CommandLog)
            Console.WriteLine("  " + line);
        Console.WriteLine("Status: " + instrument.StatusMessage);
        instrument.InstrumentClose();
        return 0;
    }

    private static void AddPage(TabControl tabs, string caption, Func<Control> create)
    {
        TabPage page = new TabPage(caption);
        try
        {
            Control control = create();
            if (control != null)
            {
                control.Dock = DockStyle.Fill;
                page.Controls.Add(control);
                Console.WriteLine("Opened " + caption + ": " + control.GetType().Name);
            }
            else
            {
                Console.WriteLine("Opened " + caption + ": nothing");
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine("Could not open " + caption + ": " + ex);
        }
        tabs.TabPages.Add(page);
    }

    private static T WaitFor<T>(Func<T> probe) where T : class
    {
        for (int i = 0; i < 200; i++)
        {
            T value = probe();
            if (value != null)
                return value;
            Thread.Sleep(50);
        }
        return null;
    }
}
