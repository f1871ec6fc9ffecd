using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Brimerel.TRACE1110;
using GcUtils.Defines;
using Mivotor.Torrerix.DDK.Implementation;
using Mivotor.Torrerix.Symbols;
using TRACE1110Utils;
using Xunit;

namespace Program.Tests.F028
{
    /// <summary>
    /// The TRACE 1110 driver as the instrument server joins it: configuration, Init (symbol tree),
    /// InitPorts, Connect in demo mode (SimulationCommunication replays TRACE1110.demo beside the
    /// driver), and the configuration dialog's questions through OnSendReceive.
    /// </summary>
    public class TRACE1110DriverTests
    {
        static string DefaultConfiguration()
        {
            string text = null;
            return new ConfigHelper().SetConfiguration(null, new ConfigHelper().GetDefaultConfiguration(typeof(TRACE1110Driver), ref text));
        }

        static string Edit(Action<TRACE1110Config> edit)
        {
            var helper = new ConfigHelper();
            TRACE1110Config config = helper.ExtractConfiguration(DefaultConfiguration());
            edit(config);
            return helper.SetConfiguration(null, config);
        }

        /// <summary>The server (the driver verb) started with this configuration and commands: what it printed.</summary>
        static string DriverVerbOutput(string configuration, out int result, params string[] commands)
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, configuration);
            var output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                result = TorrerixHost.DriverVerb.Run(new[] { typeof(TRACE1110Driver).Assembly.Location, file }.Concat(commands).ToArray());
            }
            finally
            {
                Console.SetOut(console);
                File.Delete(file);
            }
            return output.ToString();
        }

        static bool WaitUntil(Func<bool> condition, double seconds = 8)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                if (condition())
                {
                    return true;
                }
                Thread.Sleep(100);
            }
            return condition();
        }

        [Fact]
        public void ConfigurationIsUpgradedToVersion4AndAnUnreadableOneIsRefused()
        {
            string old = Edit(c =>
            {
                c.ConfigVersion = 1;
                c.OvenConfig.MaxRampNo = 5;
                c.OvenConfig.TemperatureHoldTime.UpperLimit = 100;
                c.SupportedInletConfigs.Single(i => i is PackedConfig).FlowConfig.UpperLimit = 50;
                c.SupportedDetectorConfigs.Single(d => d is FPDConfig).TemperatureConfig.UpperLimit = 400;
                ((ValveOvenConfig)c.SupportedInletConfigs.Single(i => i is ValveOvenConfig)).AuxBPressureConfig = null;
            });
            var driver = new TRACE1110Driver();
            driver.Configuration = old;

            TRACE1110Config upgraded = new ConfigHelper().ExtractConfiguration(driver.Configuration);
            Assert.Equal(4, upgraded.ConfigVersion);
            Assert.Equal(7, upgraded.OvenConfig.MaxRampNo);
            Assert.Equal(999.99, upgraded.OvenConfig.TemperatureHoldTime.UpperLimit);
            Assert.Equal(100, upgraded.SupportedInletConfigs.Single(i => i is PackedConfig).FlowConfig.UpperLimit);
            Assert.Equal(450, upgraded.SupportedDetectorConfigs.Single(d => d is FPDConfig).TemperatureConfig.UpperLimit);
            Assert.NotNull(((ValveOvenConfig)upgraded.SupportedInletConfigs.Single(i => i is ValveOvenConfig)).AuxBPressureConfig);

            Exception refused = Assert.ThrowsAny<Exception>(() => driver.Configuration = "<Configuration><Other /></Configuration>");
            Assert.StartsWith(string.Format(Brimerel.TRACE1110.Properties.ErrorMessages.SetConfiguration, string.Empty), refused.Message);
        }

        [Fact]
        public void SymbolTreeFollowsTheConfiguredModules()
        {
            var full = new Ddk(new TRACE1110Driver());
            full.InitDriver(DefaultConfiguration());
            foreach (string path in new[] { "GC.RunState", "GC.Temperature.Nominal", "FrontInlet.Pressure.Nominal", "BackInlet.Temperature.Nominal",
                "BackDetector.Data_Collection_Rate", "AuxHeater1.Temperature.Nominal" })
            {
                Assert.NotNull(full.FindProperty(path));
            }
            Assert.NotNull(full.FindCommand("TimedEvent2.On"));
            Assert.IsType<Channel>(full.FindDevice("BackDetector"));
            Assert.Equal(2, full.Ports.Count(p => p.PortName.StartsWith("TRACE_1110.Run")));

            var reduced = new Ddk(new TRACE1110Driver());
            reduced.InitDriver(Edit(c =>
            {
                c.InstalledDetectorConfigs[1].IsUsed = false;
                c.InstalledAuxTempConfigs[0].AuxHeaterType = TRACE1110Utils.AuxHeater.None;
                c.InstalledRelayConfigs[1].IsUsed = false;
            }));
            Assert.NotNull(reduced.FindDevice("FrontDetector"));
            Assert.Null(reduced.FindDevice("BackDetector"));
            Assert.Null(reduced.FindDevice("AuxHeater1"));
            Assert.Null(reduced.FindCommand("TimedEvent2.On"));
        }

        [Fact]
        public void DemoModeConnectPollsTheStatusAndWritesTheDumpFile()
        {
            string folder = Path.GetDirectoryName(typeof(TRACE1110Driver).Assembly.Location);
            foreach (string old in Directory.GetFiles(folder, "TRACE1110*.dmp"))
            {
                File.Delete(old);
            }
            var ddk = new Ddk(new TRACE1110Driver());
            ddk.InitDriver(Edit(c => c.EnableLogging = true));
            ddk.ConnectDriver();
            try
            {
                Assert.Equal(1, ((IIntProperty)ddk.FindProperty("GC.PropertyID_DemoMode")).Value);
                Assert.True(ddk.AuditTrail.Any(a => a.Text.Contains("Simulation data loaded from")));
                // The status poll hands the run state to the inject ports (no run: not running).
                Assert.True(WaitUntil(() => ddk.Ports.OfType<Mivotor.Torrerix.DDK.IInputPort_Provider>().All(p => p.State == false)), "the status poll updates the inject ports");
                Assert.Equal((int)Brimerel.TRACE1110.Communication.Protocol.GCState.Ready, ((IIntProperty)ddk.FindProperty("GC.RunState")).Value);
            }
            finally
            {
                ddk.ExitDriver();
            }
            string dump = File.ReadAllText(Directory.GetFiles(folder, "TRACE1110*.dmp").Single());
            Assert.Contains("Command: GC_STATUS", dump);
        }

        [Fact]
        public void APartlyReceivedAdcDataReplyStaysBufferedUntilItIsComplete()
        {
            var protocol = new Brimerel.TRACE1110.Communication.Protocol(new TRACE1110Driver());
            // The first 6 bytes of a GET ADC DATA reply (code 3, status 0): its length is not known yet.
            var buffer = new List<byte> { 0x2A, 0x03, 0x00, 0x01, 0x00, 0x05 };
            Assert.Equal(-1, protocol.FindResponseEnd(ref buffer));
            Assert.Equal(6, buffer.Count);
        }

        [Fact]
        public void MethodChecksPassOneMethodAndRefuseAnother()
        {
            var ddk = new Ddk(new TRACE1110Driver());
            ddk.InitDriver(DefaultConfiguration());
            string error;
            int before = ddk.AuditTrail.Count;
            Assert.NotNull(ddk.Preflight(false, new[] { "GC.Temperature.Nominal=100", "BackDetector.Data_Collection_Rate=10", "BackDetector.AcqOn" }, out error));
            Assert.DoesNotContain(ddk.AuditTrail.Skip(before), a => a.Level == AuditLevel.Error || a.Level == AuditLevel.Warning);

            // AcqOn needs a data collection rate (warning), a pressure may not be set before the injection (error).
            before = ddk.AuditTrail.Count;
            ddk.Preflight(false, new[] { "BackDetector.AcqOn", "@-1 FrontInlet.Pressure.Nominal=150" }, out error);
            var messages = ddk.AuditTrail.Skip(before).ToList();
            Assert.Contains(messages, a => a.Level == AuditLevel.Warning && a.Text.Contains("Data_Collection_Rate"));
            Assert.Contains(messages, a => a.Level == AuditLevel.Error && a.Text.Contains("Pressure.Nominal cannot be set at a negative time"));
        }

        [Fact]
        public void AnOvenSetPointWithTheOvenReadyWaitOffIsRefused()
        {
            var ddk = new Ddk(new TRACE1110Driver());
            ddk.InitDriver(DefaultConfiguration());
            string error;
            int before = ddk.AuditTrail.Count;
            ddk.Preflight(false, new[] { "GC.Temperature.Nominal=100", "GC.WaitForOvenTempReady=0" }, out error);
            Assert.Contains(ddk.AuditTrail.Skip(before), a => a.Level == AuditLevel.Error
                && a.Text == Brimerel.TRACE1110.Properties.Resources.Warning_WaitForOvenTempReadyMissing);
        }

        [Fact]
        public void TheServersMethodCheckRefusesATimedEventLongerThanTheRun()
        {
            int result;
            // A plain preflight is the semantic check: 120 s from 0.5 min outlasts the 1-min method.
            string text = DriverVerbOutput(DefaultConfiguration(), out result,
                "preflight @0.5 TimedEvent1.On Duration=120; @1 TimedEvent1.Off", "preflight @0.5 TimedEvent1.On Duration=20; @1 TimedEvent1.Off");
            Assert.Equal(0, result);
            Assert.Contains("audit [Error] TimedEvent1: " + string.Format(Brimerel.TRACE1110.Properties.ErrorMessages.TimedEventDurationMustBeSmallerAsRuntime, "TimedEvent1.On")
                + Environment.NewLine + "preflight: 1 message(s)" + Environment.NewLine + "> preflight @0.5 TimedEvent1.On Duration=20", text);
            Assert.Contains("Duration=20; @1 TimedEvent1.Off" + Environment.NewLine + "preflight: 0 message(s)", text);
        }

        [Fact]
        public void TheTimedEventsDurationIsListedInSeconds()
        {
            var ddk = new Ddk(new TRACE1110Driver());
            ddk.InitDriver(DefaultConfiguration());
            var table = new StringWriter();
            ddk.WriteSymbolTable(table);
            // The driver reads the Duration as seconds (30 s from 1.5 min ends at 2.0 min).
            Assert.Contains("On(Duration : Double 0..999.99 (2 decimals) s)", table.ToString());
        }

        [Fact]
        public void OnlyTheFlameDetectorIsWarnedThatTheMethodDoesNotIgniteTheFlame()
        {
            int result;
            // FrontDetector is an FID, BackDetector a TCD: only the FID has FlameIgnite (and FlameStatus, H2Flow, AirFlow).
            // The FID's utility channel is its air flow, not an air bottom flow.
            string text = DriverVerbOutput(DefaultConfiguration(), out result, "preflight FrontDetector.AcqOn; BackDetector.AcqOn", "preflight @1 FrontDetector.FlameIgnite");
            string warning = Brimerel.TRACE1110.Properties.Resources.Warning_FlameIgniteMissing;
            Assert.Contains("audit [Warning] FrontDetector: " + warning, text);
            Assert.DoesNotContain("audit [Warning] BackDetector: " + warning, text);
            Assert.Contains("audit [Warning] FrontDetector: " + Brimerel.TRACE1110.Properties.Resources.Warning_AirFlowSetToOffButFlameIgnite, text);
            Assert.DoesNotContain(Brimerel.TRACE1110.Properties.Resources.Warning_AirBottomFlowSetToOffButFlameIgnite, text);
            // An FPD has a flame too: the conditions name it as its type prints.
            text = DriverVerbOutput(Edit(c => c.InstalledDetectorConfigs[1].Type = DetectorType.FPD), out result, "preflight BackDetector.AcqOn");
            Assert.Contains("audit [Warning] BackDetector: " + warning, text);
        }

        [Fact]
        public void TheUtilityChannelIsTheRefFlowOfATcdAndTheAirBottomFlowOfAnFpd()
        {
            int result;
            string text = DriverVerbOutput(DefaultConfiguration(), out result);
            Assert.Contains("Device BackDetector.RefFlow ", text);
            Assert.DoesNotContain("Device FrontDetector.RefFlow ", text);
            Assert.DoesNotContain("AirBottomFlow (in ", text);
            text = DriverVerbOutput(Edit(c =>
            {
                c.InstalledDetectorConfigs[1].Type = DetectorType.FPD;
                c.InstalledDetectorConfigs[1].UtilEPCNumber = EPCNumber.EPC7;
                c.InstalledDetectorConfigs[1].AirCellEPCNumber = EPCNumber.EPC8;
            }), out result);
            Assert.Contains("Device BackDetector.AirBottomFlow ", text);
            Assert.DoesNotContain("Device BackDetector.RefFlow ", text);
            Assert.Contains("RefFlowEPC : Int 0..10 = 7 ", text);
            Assert.Contains("AirBottomFlowEPC : Int 0..10 = 7 ", text);
            Assert.Contains("AirTopFlowEPC : Int 0..10 = 8 ", text);
        }

        [Fact]
        public void PreflightMessagesNameTheSymbolsAsTheStepsDo()
        {
            var ddk = new Ddk(new TRACE1110Driver());
            ddk.InitDriver(DefaultConfiguration());
            string error;
            ddk.Preflight(false, new[] { "BackDetector.AcqOn", "@-1 FrontInlet.Pressure.Nominal=150" }, out error);
            var texts = ddk.AuditTrail.Select(a => a.Text).ToList();
            Assert.Contains("FrontInlet.Pressure.Nominal cannot be set at a negative time.", texts);
            Assert.Contains("BackDetector.AcqOn is used without BackDetector.Data_Collection_Rate.", texts);
            Assert.Contains("BackDetector.AcqOn is used without GC.Temperature.Nominal.", texts);
        }

        [Fact]
        public void DownloadedMethodRunsAndTheDemoFileDeliversDataPoints()
        {
            var ddk = new Ddk(new TRACE1110Driver());
            ddk.InitDriver(DefaultConfiguration());
            ddk.ConnectDriver();
            try
            {
                ddk.SampleRun = true;
                Assert.Null(ddk.Run(new[] { "GC.Temperature.Nominal=100", "BackDetector.Data_Collection_Rate=10", "BackDetector.AcqOn" }));
                ddk.Broadcast(Broadcast.Run);
                Assert.Contains(ddk.AuditTrail, a => a.Text == Brimerel.TRACE1110.Properties.Resources.AuditMessage_StartRun);

                // The simulation ramps the oven to the downloaded set point and leaves Ready.
                Assert.True(WaitUntil(() => ((IDoubleProperty)ddk.FindProperty("GC.Temperature.Value")).Value == 100), "oven temperature reflected");
                Assert.True(WaitUntil(() => ((IIntProperty)ddk.FindProperty("GC.RunState")).Value != 0), "run state follows the run");

                // 10 Hz from the demo file: counts turned into mV (baseline 0.5 mV, peak 12 mV at 30 s).
                var channel = (Channel)ddk.FindDevice("BackDetector");
                Assert.True(WaitUntil(() => channel.DataCount >= 20), "data points arrive");
                Assert.All(channel.LastPoints(20), p => Assert.InRange(p.Value, 0.4, 13.0));
            }
            finally
            {
                ddk.ExitDriver();
            }
        }

        [Fact]
        public void ASampleRunOfAOneMinuteMethodKeepsTheGcRunningThroughIt()
        {
            var ddk = new Ddk(new TRACE1110Driver());
            ddk.InitDriver(DefaultConfiguration());
            ddk.ConnectDriver();
            try
            {
                // The method ends at 1 min (its timed event step, an Off without parameters): the demo run lasts that minute.
                ddk.SampleRun = true;
                Assert.Null(ddk.Run(new[] { "GC.Temperature.Nominal=100", "@1 TimedEvent1.Off" }));
                ddk.Broadcast(Broadcast.Run);
                Assert.True(WaitUntil(() => ((IIntProperty)ddk.FindProperty("GC.RunState")).Value
                    == (int)Brimerel.TRACE1110.Communication.Protocol.GCState.Running), "the GC runs the method");
            }
            finally
            {
                ddk.ExitDriver();
            }
        }

        [Fact]
        public void DirectWritesCommandsAndRunsReachTheGc()
        {
            var driver = new TRACE1110Driver();
            var ddk = new Ddk(driver);
            ddk.InitDriver(DefaultConfiguration());
            ddk.ConnectDriver();
            try
            {
                // The GC in Cooling: the driver sets Ready, which the server broadcasts (not a Prepare).
                ((IntProperty)ddk.FindProperty("GC.RunState")).Update((int)Brimerel.TRACE1110.Communication.Protocol.GCState.Cooling);
                driver.UpdateBasedOnRunState();
                // A write outside a sequence is a manual run: its set point is downloaded (SETOVENTEMP),
                // and the simulated oven reaches it.
                Assert.Null(ddk.WriteProperty("GC.Temperature.Nominal", "180"));
                Assert.True(WaitUntil(() => ((IDoubleProperty)ddk.FindProperty("GC.Temperature.Value")).Value == 180), "oven follows the direct write");
                Assert.Null(ddk.Run(new[] { "GC.Temperature.Nominal=150" }));
                Assert.True(WaitUntil(() => ((IDoubleProperty)ddk.FindProperty("GC.Temperature.Value")).Value == 150), "oven follows the direct run");

                // FlameIgnite sends INITDETRCIG; the flame status is read back from the GC.
                Assert.Null(ddk.RunCommand("FrontDetector.FlameIgnite", new string[0]));
                Assert.True(WaitUntil(() => ((IIntProperty)ddk.FindProperty("FrontDetector.FlameStatus")).Value == 1), "flame status read back");

                // Timed events run only with a method: the driver refuses them manually.
                Assert.Null(ddk.RunCommand("TimedEvent1.On", new[] { "Duration=0.5" }));
                Assert.Contains(ddk.AuditTrail, a => a.Text == Brimerel.TRACE1110.Properties.ErrorMessages.ManualExecutionOfTimeEventsIsNotSupported);
            }
            finally
            {
                ddk.ExitDriver();
            }
        }

        [Fact]
        public void ServesTheConfigurationDialog()
        {
            var driver = new TRACE1110Driver();
            var ddk = new Ddk(driver);
            ddk.InitDriver(DefaultConfiguration());
            var helper = new SendReceiveHelper();
            Func<SendReceiveRequest, SendReceiveRequest> ask = request =>
            {
                string answer;
                driver.OnSendReceive(ddk, helper.Serialize(request), out answer);
                return helper.Deserialize(answer);
            };

            SendReceiveRequest demoFiles = ask(new SendReceiveRequest { RequestType = SendReceiveRequestType.DemoFiles });
            Assert.True(demoFiles.Success);
            Assert.Contains("TRACE1110", demoFiles.DemoFileNames);

            Assert.True(ask(new SendReceiveRequest { RequestType = SendReceiveRequestType.ComPorts }).Success);

            TRACE1110Config mine = new ConfigHelper().ExtractConfiguration(Edit(c => { c.SelectedSimulationFileName = "Mine"; c.PowerlineFrequency = 60; c.InstalledInletConfigs[0].ModuleName = "Edited"; }));
            SendReceiveRequest active = ask(new SendReceiveRequest { RequestType = SendReceiveRequestType.GetConfig, Config = mine });
            Assert.True(active.Success);
            Assert.Equal("Mine", active.Config.SelectedSimulationFileName);
            Assert.Equal(60, active.Config.PowerlineFrequency);
            Assert.Equal("FrontInlet", active.Config.InstalledInletConfigs[0].ModuleName);

            string none;
            driver.OnSendReceive(ddk, helper.Serialize(new SendReceiveRequest { RequestType = SendReceiveRequestType.Unknown }), out none);
            Assert.True(string.IsNullOrEmpty(none));
        }

        [Fact]
        public void TheServerRefusesTwoModulesOfOneNameInOneLine()
        {
            int result;
            string output = DriverVerbOutput(Edit(c => c.InstalledDetectorConfigs[1].ModuleName = c.InstalledDetectorConfigs[0].ModuleName), out result);
            Assert.Equal(1, result);
            Assert.Equal("error: a device FrontDetector exists already", output.Trim().Split('\n').Last().Trim());
        }

        [Fact]
        public void ADemoFileReplaysAChannelItDidNotRecord()
        {
            string file = Path.GetTempFileName();
            try
            {
                using (var writer = new Brimerel.TRACE1110.Utils.DemoFile(file))
                {
                    writer.InitWriter(new byte[] { 1 }, new short[] { 10 });
                    writer.WriteData(1, new byte[] { 5, 0, 0, 6, 0, 0 });
                }
                using (var reader = new Brimerel.TRACE1110.Utils.DemoFile(file))
                {
                    reader.InitDemoAcquisition();
                    Assert.Equal(TimeSpan.FromSeconds(0.2), reader.NextPacketDue(2));
                    Assert.Equal(new byte[] { 5, 0, 0, 6, 0, 0 }, reader.ReadData(2));
                }
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
