using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Mivotor.CouloChemIII;
using Mivotor.Torrerix.DDK.Implementation;
using Mivotor.Torrerix.Symbols;
using Xunit;
using R = Mivotor.CouloChemIII.Properties.Resources;

namespace Program.Tests.F002
{
    /// <summary>
    /// The CouloChem III driver as the instrument server joins it: configuration, Init, Connect to
    /// the emulator (virtual mode, shipped demo files), then property writes, commands and
    /// preflight through the DDK stand-in. The demo files are the ones the driver ships, named
    /// with their full path (the test runner may run the driver from a shadow copy).
    /// </summary>
    public class CouloChemIIIDriverTests
    {
        private sealed class Server : IDisposable
        {
            public readonly Ddk Ddk = new Ddk(new Driver());
            public readonly List<string> Changes = new List<string>();

            public Server(string mode = "DC (µA)", bool guard = true, bool second = true, bool thermal = true,
                bool connect = true, string address = "", string demo = "CouloChemIII_DC.demo")
            {
                string signals = string.Concat(Enumerable.Range(1, 2).Select(i =>
                    $"<Signal id='Signal{i}'><Enabled>True</Enabled><Name>ECD_{i}</Name><Unit>Default</Unit><Factor>1.0</Factor></Signal>"));
                string relays = string.Concat(Enumerable.Range(1, 5).Select(i =>
                    $"<Relay id='Relay{i}'><Enabled>{(i <= 3 ? "True" : "False")}</Enabled><Name>Relay_{i}</Name></Relay>"));
                string inputs = string.Concat(Enumerable.Range(1, 3).Select(i =>
                    $"<Input id='Input{i}'><Enabled>True</Enabled><Name>Input_{i}</Name></Input>"));
                Ddk.InitDriver("<Configuration><Driver><General><Connection><Address>" + address + "</Address><SerialNumber>S1</SerialNumber></Connection>" +
                    "<VirtualMode><State>" + (address == "" ? "read" : "off") + "</State><FileName>" +
                    (demo == "" ? "" : System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, demo)) + "</FileName></VirtualMode></General>" +
                    $"<Detector id='Detector'><Name>ECD</Name><Mode>{mode}</Mode><GuardCell>{guard}</GuardCell><SecondCell>{second}</SecondCell>" +
                    $"<ThermalOrganizer>{thermal}</ThermalOrganizer></Detector><Signals>{signals}</Signals><Relays>{relays}</Relays>" +
                    $"<Inputs>{inputs}</Inputs></Driver></Configuration>");
                Ddk.PropertyChanged += (p, old) => { lock (Changes) { Changes.Add(p.Path + "=" + p.ValueText); } };
                if (connect)
                {
                    Ddk.ConnectDriver();
                    Assert.True(WaitUntil(() => Str("ECD.FirmwareVersion") == "11.22.33" && Int("Relay_3.State") == 0), "start-up sequence answered");
                }
            }

            public int? Int(string path) => ((IIntProperty)Ddk.FindProperty(path)).Value;
            public double? Dbl(string path) => ((IDoubleProperty)Ddk.FindProperty(path)).Value;
            public string Str(string path) => ((IStringProperty)Ddk.FindProperty(path)).Value;
            public bool Visible(string path) => Ddk.FindProperty(path) is PropertyBase p && !p.ExcludeFromSymbolTable;
            public bool Changed(string change) { lock (Changes) { return Changes.Contains(change); } }
            public bool Audited(string text) => Ddk.AuditTrail.Any(a => a.Text.Contains(text));
            public Channel Channel(string name) => (Channel)Ddk.FindDevice(name);

            public void Ok(string error) => Assert.Null(error);

            public bool WaitUntil(Func<bool> condition, double seconds = 5)
            {
                Stopwatch watch = Stopwatch.StartNew();
                while (!condition())
                {
                    if (watch.Elapsed.TotalSeconds > seconds) return false;
                    Thread.Sleep(20);
                }
                return true;
            }

            public void Dispose() => Ddk.ExitDriver();
        }

        [Fact]
        public void SymbolTableFollowsTheConfiguration()
        {
            using (Server full = new Server(connect: false))
            using (Server basic = new Server(mode: "DC (nA)", guard: false, second: false, thermal: false, connect: false))
            using (Server pulse = new Server(mode: "Pulse (µC)", connect: false))
            {
                Assert.True(full.Visible("ECD.GuardCellPotential") && full.Visible("ECD.TempCtrl") && full.Visible("ECD_2.Potential"));
                Assert.False(full.Visible("ECD_1.E1_PulseWidth"));
                Assert.Equal("µA", full.Channel("ECD_1").SignalType.Unit);
                Assert.False(basic.Visible("ECD.GuardCellPotential") || basic.Visible("ECD.TempCtrl") || basic.Visible("ECD.SecondCell"));
                Assert.Null(basic.Ddk.FindDevice("ECD_2"));
                Assert.Equal("nA", basic.Channel("ECD_1").SignalType.Unit);
                Assert.Null(basic.Ddk.FindDevice("Relay_4"));
                Assert.True(pulse.Visible("ECD_1.E1_PulseWidth") && pulse.Visible("ECD.TempCtrl"));
                Assert.False(pulse.Visible("ECD_1.Potential") || pulse.Visible("ECD.GuardCell") || pulse.Visible("ECD.PostCellCleanDuration"));
                Assert.Null(pulse.Ddk.FindDevice("ECD_2"));
                Assert.Equal("Charge", pulse.Channel("ECD_1").PhysicalQuantity);
            }
        }

        [Fact]
        public void ConnectRunsTheStartUpSequenceAndDisconnectSwitchesTheCellsOff()
        {
            using (Server server = new Server())
            {
                Assert.Equal("12345", server.Str("ECD.Serial"));
                Assert.True(server.Audited(R.msg_SelftestCompleted));
                Assert.True(server.WaitUntil(() => server.Int("ECD.CellState") == 1 && server.Dbl("ECD.Temperature") == 32));
                server.Ddk.DisconnectDriver();
                Assert.Equal(0, server.Int("ECD.CellState"));
                Assert.False(server.Ddk.DisconnectRequested);
            }
        }

        [Fact]
        public void ConnectWithoutVirtualModeReportsTheUsbLinkAndDisconnects()
        {
            using (Server server = new Server(address: "3", connect: false))
            {
                server.Ddk.ConnectDriver();
                Assert.True(server.Audited(string.Format(R.err_fail_open_USB, "3")));
                Assert.True(server.WaitUntil(() => !server.Ddk.IsConnected));
            }
        }

        [Fact]
        public void ReadinessFollowsTemperatureAndWaitForTempReady()
        {
            using (Server server = new Server())
            {
                Assert.True(server.WaitUntil(() => server.Int("ECD.Ready") == 1));
                server.Ok(server.Ddk.WriteProperty("ECD.TemperatureNominal", "40"));
                Assert.True(server.WaitUntil(() => server.Int("ECD.Ready") == 0));
                Assert.Equal(R.nrc6.Substring(0, R.nrc6.Length - 2), server.Str("ECD.NotReadyCauses"));
                server.Ok(server.Ddk.WriteProperty("ECD.WaitForTempReady", "No"));
                Assert.Equal(1, server.Int("ECD.Ready"));
                Assert.Equal("", server.Str("ECD.NotReadyCauses"));
            }
        }

        [Fact]
        public void SettingsReachTheDeviceAndComeBackFromItsReplies()
        {
            using (Server server = new Server())
            {
                server.Ok(server.Ddk.WriteProperties(new[] { "ECD_1.Potential=150.5", "ECD_1.GainRange=5nA", "ECD_1.FilterConstant=2",
                    "ECD_1.Offset=10", "ECD_1.OutputVoltage=-0.1", "ECD.GuardCellPotential=300", "ECD_2.Potential=-80" }));
                Assert.True(server.WaitUntil(() => server.Dbl("ECD_1.Potential") == 151 && server.Int("ECD_1.GainRange") == 8
                    && server.Dbl("ECD_1.FilterConstant") == 2 && server.Dbl("ECD_1.Offset") == 10 && server.Dbl("ECD_1.OutputVoltage") == -0.1
                    && server.Dbl("ECD.GuardCellPotential") == 300 && server.Dbl("ECD_2.Potential") == -80));
            }
            using (Server pulse = new Server(mode: "Pulse (µC)"))
            {
                // one step: the whole waveform goes out in one download at the sync
                pulse.Ok(pulse.Ddk.WriteProperties(new[] { "ECD_1.E1_PulseWidth=400", "ECD_1.E2_Potential=-900", "ECD_1.GainRangePulse=2uC" }));
                Assert.True(pulse.WaitUntil(() => pulse.Dbl("ECD_1.E1_PulseWidth") == 400 && pulse.Dbl("ECD_1.E2_Potential") == -900
                    && pulse.Int("ECD_1.GainRangePulse") == 16));
                Thread.Sleep(500);
                Assert.Equal(400, pulse.Dbl("ECD_1.E1_PulseWidth"));
            }
        }

        [Fact]
        public void AutozeroKeepsTheDetectorNotReadyUntilTheDeviceReportsItDone()
        {
            using (Server server = new Server(thermal: false))
            {
                Assert.True(server.WaitUntil(() => server.Int("ECD.Ready") == 1));
                server.Ok(server.Ddk.RunCommand("ECD.Autozero", new string[0]));
                Assert.True(server.WaitUntil(() => server.Int("ECD.Ready") == 1));
                Assert.True(server.Changed("ECD.NotReadyCauses=\"" + R.nrc5.Substring(0, R.nrc5.Length - 2) + "\""));
                Assert.True(server.Changed("ECD.Ready=0 (NotReady)"));
            }
        }

        [Fact]
        public void AcquisitionStoresTheDemoSignalAndBlocksRateChanges()
        {
            using (Server server = new Server())
            {
                server.Ok(server.Ddk.RunCommand("ECD_1.AcqOn", new string[0]));
                Assert.True(server.WaitUntil(() => server.Channel("ECD_1").DataCount >= 10));
                Assert.Equal(1, server.Int("ECD.AcqState"));
                // the demo file starts at 0.002 µA, shown in µA (low sensitivity)
                Assert.Equal(0.002, server.Channel("ECD_1").LastPoints(int.MaxValue)[0].Value, 6);
                server.Ok(server.Ddk.WriteProperty("ECD.Data_Collection_Rate", "20"));
                Assert.Equal(10, server.Dbl("ECD.Data_Collection_Rate"));
                Assert.True(server.Audited(R.warn_CannotChangeDCR));
                server.Ok(server.Ddk.RunCommand("ECD_1.AcqOff", new string[0]));
                Assert.True(server.WaitUntil(() => server.Int("ECD.AcqState") == 0));
                int count = server.Channel("ECD_1").DataCount;
                Thread.Sleep(300);
                Assert.Equal(count, server.Channel("ECD_1").DataCount);
            }
        }

        [Fact]
        public void AcquisitionWithoutADemoFileKeepsTheDetectorConnected()
        {
            using (Server server = new Server(thermal: false, demo: ""))
            {
                server.Ok(server.Ddk.RunCommand("ECD_1.AcqOn", new string[0]));
                Assert.True(server.WaitUntil(() => server.Int("ECD.AcqState") == 1));
                Thread.Sleep(300);
                Assert.False(server.Ddk.DisconnectRequested);
                Assert.Equal(0, server.Channel("ECD_1").DataCount);
            }
        }

        [Fact]
        public void CellCleaningSetsTheCleaningPotentialsAndRestoresThem()
        {
            using (Server server = new Server(thermal: false))
            {
                server.Ok(server.Ddk.WriteProperties(new[] { "ECD_1.CellClean=On", "ECD_1.CellCleanPotential=700", "ECD_1.CellCleanDuration=1",
                    "ECD.GuardCellClean=On", "ECD.GuardCellCleanPotential=400", "ECD.GuardCellCleanDuration=1", "ECD.PostCellCleanDuration=0" }));
                Assert.True(server.WaitUntil(() => server.Int("ECD.GuardCell") == 1));
                server.Ok(server.Ddk.RunCommand("ECD_1.AcqOn", new string[0]));
                Assert.True(server.WaitUntil(() => server.Int("ECD.AcqState") == 1));
                server.Ok(server.Ddk.RunCommand("ECD_1.AcqOff", new string[0]));
                Assert.True(server.WaitUntil(() => server.Changed("ECD_1.Potential=700 mV") && server.Changed("ECD.GuardCellPotential=400 mV")));
                Assert.True(server.Changed("ECD.NotReadyCauses=\"" + R.nrc4.Substring(0, R.nrc4.Length - 2) + "\""));
                Assert.True(server.WaitUntil(() => server.Dbl("ECD_1.Potential") == 50 && server.Dbl("ECD.GuardCellPotential") == 0
                    && server.Int("ECD.Ready") == 1));
                Assert.True(server.Audited(R.stopped_cell_clean) && server.Audited(R.stopped_gcc) && server.Audited(R.ending_pcc));
            }
        }

        [Fact]
        public void PreflightChecksStepRateCellsAndPulseWidths()
        {
            using (Server server = new Server(connect: false))
            {
                server.Ddk.Preflight(true, new[] { "ECD_1.AcqOn" }, out string error);
                Assert.Null(error);
                Assert.Empty(server.Ddk.AuditTrail);
                server.Ddk.Preflight(true, new[] { "ECD_1.AcqOn", "ECD_1.Step=0.5" }, out error);
                Assert.True(server.Audited(R.recommended_Step));
                server.Ddk.Preflight(false, new[] { "ECD_1.AcqOn" }, out error);
                Assert.True(server.Audited(R.Cannot_perform_ready_check));
                server.Ddk.BatchPreflight(new List<IRunContext>());
                Assert.False(server.Audited(R.err_cells_off_batch_start));
            }
            using (Server pulse = new Server(mode: "Pulse (µC)", connect: false))
            {
                pulse.Ddk.Preflight(true, new[] { "ECD_1.AcquisitionDelay=490", "ECD_1.AcqOn" }, out string error);
                Assert.Empty(pulse.Ddk.AuditTrail);
                pulse.Ddk.Preflight(true, new[] { "ECD_1.AcquisitionDelay=496", "ECD_1.AcqOn" }, out error);
                Assert.True(pulse.Audited(R.err_ad_smaller_e1pw));
            }
            using (Server off = new Server(thermal: false))
            {
                off.Ok(off.Ddk.WriteProperty("ECD.CellState", "Off"));
                Assert.True(off.WaitUntil(() => off.Int("ECD.CellState") == 0));
                off.Ddk.BatchPreflight(new List<IRunContext>());
                Assert.True(off.Audited(R.err_cells_off_batch_start));
            }
        }

        [Fact]
        public void RelaysSwitchThroughTheDeviceAndInputsFollowTheStatus()
        {
            using (Server server = new Server(thermal: false))
            {
                Assert.True(server.WaitUntil(() => server.Int("Input_1.State") == 1 && server.Int("Input_3.State") == 1));
                server.Ok(server.Ddk.WriteProperty("Relay_2.State", "On"));
                server.Ok(server.Ddk.RunCommand("Relay_3.On", new[] { "Duration=0.3" }));
                Assert.True(server.WaitUntil(() => server.Int("Relay_2.State") == 1 && server.Changed("Relay_3.State=1 (On)")
                    && server.Int("Relay_3.State") == 0));
                Assert.Equal(1, server.Int("Relay_2.State"));
            }
        }

        [Fact]
        public void DeviceErrorsSetLastErrorAndAnAuditMessage()
        {
            using (Server server = new Server(thermal: false))
            {
                server.Ok(server.Ddk.RunCommand("ECD.CmdString", new[] { "String=NO:SUCH" }));
                Assert.True(server.WaitUntil(() => server.Int("ECD.LastErrorCode") == 2));
                Assert.Equal(R.errCode2, server.Str("ECD.LastErrorText"));
                Assert.Contains(server.Ddk.AuditTrail, a => a.Level == AuditLevel.Warning && a.Text.StartsWith(R.errCode2));
            }
        }
    }
}
