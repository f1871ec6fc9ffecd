using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BonanzaTDSimulator;
using Norrato.TOFDS;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.Instrument;
using Norrato.TOFDS.Instrument.BonanzaTD;
using Norrato.TOFDS.SpectralData;
using Xunit;

namespace Program.Tests.F035
{
    public class RunTests
    {
        public RunTests() { Td.Init(); }

        [Fact]
        public void SampleRunsItsModeStepsOnTheEngine()
        {
            BonanzaTDInstrument instrument = new BonanzaTDInstrument(Preferences.SharedObjectIP);
            List<string> reported = new List<string>();
            instrument.ReportEvent += (s, e) => { lock (reported) reported.Add(e.Name); };
            int before = Td.Engines.Count;
            instrument.InstrumentInitialize();
            Assert.True(Td.WaitUntil(() => Td.Engines.Count > before && Td.Engines[Td.Engines.Count - 1].IsOpen));
            SimulatedTD engine = Td.Engines[Td.Engines.Count - 1];
            BonanzaTDInstrument.BonanzaVolatileData method = Td.NewMethod();
            instrument.VData = method;
            instrument.InstrumentUploadMethod(method);
            instrument.Status = DPAStatus.DPA_READY;
            instrument.ChangeDPAState(DPAStatus.SAMPLE_ACQUIRING);
            Assert.True(instrument.InstrumentKeepAlive("s1"));
            Assert.True(Td.WaitUntil(() => { lock (reported) return reported.Contains("Sample"); }));
            Assert.Equal(new[] { "Prepurge", "Desorb", "Sample" }, reported.ToArray());
            Assert.Contains(engine.CommandLog, c => c.StartsWith("*: AddSample"));
            Assert.NotNull(engine.DiagnosticStateOf((int)DiagnosticCommand.SetState));
            instrument.InstrumentClose();
            Assert.False(instrument.InstrumentKeepAlive("s1"));
        }

        [Fact]
        public void DiagnosticsMoveTheRobotThroughTheEngine()
        {
            Preferences.GlobalEngineeringLock = true;
            KeyValuePair<MethodEngineWrapper, SimulatedTD> e = Td.OpenEngine();
            e.Key.DirectExecute("Unity", "CB TRAY=1,ELEV=1,SEAL=1", true);
            using (DiagnosticsForm form = new DiagnosticsForm(BonanzaTDInstrument.OPT_BASE, e.Key, null, "", null))
            {
                form.Show();
                TabPage tab = (TabPage)form.Controls.Find("tabMechUnity", true).Single();
                ((TabControl)tab.Parent).SelectedTab = tab;
                Application.DoEvents();
                ((Button)tab.Controls.Find("btnLoadTray", true).Single()).PerformClick();
                TextBox move = (TextBox)tab.Controls.Find("textElevMove", true).Single();
                move.Text = "12";
                ((RadioButton)tab.Controls.Find("radioElevSteps", true).Single()).Checked = true;
                TabControl motors = (TabControl)tab.Controls.Find("motorTabs", true).Single();
                motors.SelectedTab = (TabPage)motors.Controls.Find("tabElev", false).Single();
                Application.DoEvents();
                ((Button)tab.Controls.Find("btnElevLower", true).Single()).PerformClick();
                // System overview: the serial number and firmware revision the TD answered.
                Options options = Options.GetOptions(BonanzaTDInstrument.OPT_BASE);
                Assert.Equal(options.GetSerialNo("Unity") + " " + options.GetFirmwareRev("Unity"), form.Controls.Find("labelInstrumentSerial1", true).Single().Text + " " + form.Controls.Find("labelInstrumentFirmwareRev", true).Single().Text);
            }
            Assert.Contains("Unity: TL", e.Value.CommandLog);
            Assert.Contains("Unity: MM 2,-12,S", e.Value.CommandLog);
            Assert.Equal("MP=0,-12,0,0", e.Key.DirectExecute("Unity", "MP", false));
            e.Key.Close();
        }

        [Fact]
        public void FirmwareDialogFromTheMenuShowsTheRevisionAndFlashesTheEngine()
        {
            BonanzaTDInstrument instrument = new BonanzaTDInstrument(Preferences.SharedObjectIP);
            instrument.InstrumentInitialize();
            // The menu's jobs use the shared engine, open once the instrument's engine is.
            IMethodEngineWrapper engine = BonanzaTDInstrument.StaticDriver;
            Assert.True(Td.WaitUntil(() => engine.IsOpen));
            string shown = null;
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += (s, a) =>
            {
                foreach (FirmwareUpdate f in Application.OpenForms.OfType<FirmwareUpdate>().ToArray())
                {
                    timer.Stop();
                    shown = f.Controls["lblFWRev0"].Text + " " + f.Instruments[0].dDate.ToString("yyyy-MM-dd HH:mm");
                    f.Close();
                }
            };
            timer.Start();
            BonanzaTDInstrument.DPAMenu.Items.Cast<ToolStripItem>().Single(i => i.Text == "Update firmware...").PerformClick();
            Assert.Equal("1.0.0 2025-01-15 09:00", shown);
            // The dialog's Update flashes through the same engine and waits for its result.
            List<string> results = new List<string>();
            engine.FirmwareUpdateEvent += (s, a) => results.Add(a.Command + "=" + a.Data);
            engine.FlashFirmware("Unity", Path.Combine(Preferences.ApplicationFolder, "Firmware", "BonanzaTD-2.1.0.h86"));
            engine.FlashFirmware("Unity", Path.Combine(Preferences.ApplicationFolder, "Modes", "Standard.xml"));
            Assert.Equal(new[] { "Unity=1", "Unity=0" }, results.ToArray());
            Assert.Equal("2.1.0,build date Mar 02 2026,time 14:05:00", engine.DirectExecute("Unity", "FV", false));
            instrument.InstrumentClose();
        }

        [Fact]
        public void ConfigurationErrorsComeFromTheEquipmentStatus()
        {
            KeyValuePair<MethodEngineWrapper, SimulatedTD> e = Td.OpenEngine();
            e.Value.SetStatus("Unity..MissingComponent1", "Valve::Valve2");
            ConfigurationErrorData errors = e.Key.ConfigurationErrors;
            Assert.True(errors.HasErrors);
            Assert.Equal("Missing: Unity.Valve:Valve2\r\n", errors.ToString());
            e.Key.Close();
        }

        [Fact]
        public void TrapConditioningRunsItsMethodOnTheEngine()
        {
            Directory.CreateDirectory(Preferences.AppDataFolder);
            File.Copy(Path.Combine(Preferences.ApplicationFolder, "AppData", "TrapTypes.xml"), Preferences.AppDataPath("TrapTypes.xml"), true);
            KeyValuePair<MethodEngineWrapper, SimulatedTD> e = Td.OpenEngine();
            List<string> states = new List<string>();
            e.Value.QueueEvent += (c, d) => { lock (states) states.Add(d); };
            using (TrapConditioning form = new TrapConditioning(BonanzaTDInstrument.OPT_BASE, e.Key, ""))
            {
                form.Show();
                ((Button)form.Controls.Find("buttonStart", true).Single()).PerformClick();
            }
            Assert.Contains("*: AddSample 1", e.Value.CommandLog);
            Assert.True(Td.WaitUntil(() => { lock (states) return states.Contains("Run [Cool trap]"); }));
            Assert.Contains("Run [Heat trap]", states);
            e.Key.Close();
        }
    }
}
