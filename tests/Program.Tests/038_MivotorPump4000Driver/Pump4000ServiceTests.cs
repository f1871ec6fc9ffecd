using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.DDK.Implementation;
using Mivotor.Torrerix.Symbols;
using Xunit;

namespace Program.Tests.F038
{
    /// <summary>
    /// The Pump 3000/4000 driver's consumption, diagnostics, service, chip card and port jobs on
    /// the demo pump, through the entry classes.
    /// </summary>
    public class Pump4000ServiceTests
    {
        [Fact]
        public void EluentConsumptionAndTheBatchPreflight()
        {
            using (Pump4000Server server = Pump4000Server.Hpg("HPG3X00RS_Full.xml"))
            {
                // a new bottle of 0.05 l with a 0.01 l reserve (set by a method: the user is known)
                server.Ok(server.Ddk.Run(new[] { "Pump.%A_Level.Value=0.05", "Pump.%A_Level.WarningLimit=0.01" }));
                Assert.True(server.WaitUntil(() => server.Dbl("Pump.%A_Level.Value") == 0.05), server.Audit);

                // 2 ml/min for 30 min needs 60 ml of %A: more than is left
                int before = server.Ddk.AuditTrail.Count;
                server.Ddk.BatchPreflight(new List<IRunContext> { Method(server, "@0 Pump.Flow=2", "@30 Pump.Flow=0") });
                Assert.Contains(server.Ddk.AuditTrail.Skip(before), a => a.Text.Contains("Not enough solvent left") && a.Text.Contains("(Water)"));
                // 10 ml fit
                before = server.Ddk.AuditTrail.Count;
                server.Ddk.BatchPreflight(new List<IRunContext> { Method(server, "@0 Pump.Flow=1", "@10 Pump.Flow=0") });
                Assert.DoesNotContain(server.Ddk.AuditTrail.Skip(before), a => a.Text.Contains("Not enough solvent"));
            }
        }

        private static IRunContext Method(Pump4000Server server, params string[] steps)
        {
            string error;
            RunContext runContext = server.Ddk.Preflight(false, steps, out error);
            Assert.Null(error);
            return runContext;
        }

        [Fact]
        public void DryRearSealWashIsAnErrorUnlessTheUserAllowsIt()
        {
            using (Pump4000Server server = Pump4000Server.Hpg("HPG3X00RS_Full.xml"))
            {
                server.Ok(server.Ddk.RunCommand("PumpModule_Service._SendCommand", new[] { "CommandString=RearSealWashStatus=0" }));
                Assert.True(server.WaitUntil(() => server.Int("PumpModule.RearSealWashStatus") == 0), server.Audit);
                int before = server.Ddk.AuditTrail.Count;
                server.Ddk.BatchPreflight(new List<IRunContext> { Method(server, "@0 Pump.Flow=1", "@1 Pump.Flow=0") });
                Assert.Contains(server.Ddk.AuditTrail.Skip(before), a => a.Level == AuditLevel.Error && a.Text.Contains("rear seal wash"));
                // with the override the dry wash is only a warning
                server.Ok(server.Ddk.WriteProperty("PumpModule.OverrideRearSealDry", "1"));
                before = server.Ddk.AuditTrail.Count;
                server.Ddk.BatchPreflight(new List<IRunContext> { Method(server, "@0 Pump.Flow=1", "@1 Pump.Flow=0") });
                Assert.Contains(server.Ddk.AuditTrail.Skip(before), a => a.Level == AuditLevel.Warning && a.Text.Contains("dry rear seal wash"));
                Assert.DoesNotContain(server.Ddk.AuditTrail.Skip(before), a => a.Level == AuditLevel.Error);
            }
        }

        [Fact]
        public void DiagnosticTestsRunInTheDiagnosticMode()
        {
            using (Pump4000Server server = Pump4000Server.Hpg("HPG3X00RS_Full.xml"))
            {
                server.Ok(server.Ddk.RunCommand("Pump_Diagnostics.DegasserVacuum_StartTest", new string[0]));
                // the result turns 1 just before the stage does (the reply sets both, one after the other)
                Assert.True(server.WaitUntil(() => server.Int("Pump_Diagnostics.DegasserVacuum_TestResult") == 1
                    && server.Int("Pump_Diagnostics.DegasserVacuum_TestStage") == 1), server.Audit);
                // a second test cannot start while one runs
                server.Ok(server.Ddk.RunCommand("Pump_Diagnostics.MixerFrit_StartTest", new[] { "Eluent=1" }));
                Assert.True(server.Audited("Another test is currently running"), server.Audit);
                // stopped by the user (not by the server): recorded as an error stage
                server.Ok(server.Ddk.RunCommand("Pump_Diagnostics.DegasserVacuum_EndTest", new string[0]));
                Assert.Equal(253, server.Int("Pump_Diagnostics.DegasserVacuum_TestStage"));
            }
            // the nano pump's calibrations run the same way
            using (Pump4000Server server = Pump4000Server.Ncs())
            {
                server.Ok(server.Ddk.RunCommand("NanoPump_Diagnostics.CalibratePressSensor_StartTest", new string[0]));
                Assert.True(server.WaitUntil(() => server.Int("NanoPump_Diagnostics.CalibratePressSensor_TestResult") == 1), server.Audit);
                server.Ok(server.Ddk.RunCommand("NanoPump_Diagnostics.CalibratePressSensor_AbortTest", new string[0]));
                Assert.True(server.WaitUntil(() => server.Int("NanoPump_Diagnostics.CalibratePressSensor_TestResult") == 5), server.Audit);
            }
        }

        [Fact]
        public void CommandsWithoutAValueAreTakenByThePump()
        {
            using (Pump4000Server server = Pump4000Server.Ncs())
            {
                // done at once: the driver reports only a refusal
                server.Ok(server.Ddk.RunCommand("NCS_Service.StartLimitedTestOperation", new string[0]));
                server.Ok(server.Ddk.RunCommand("NCS_Service.RearSealWashPumpChanged", new string[0]));
                // long commands: busy, then done
                server.Ok(server.Ddk.RunCommand("NanoPump_Wellness_LeftBlock.CalibrateWP", new string[0]));
                Assert.True(server.WaitUntil(() => server.Audited("WP position finished (code left)")), server.Audit);
                server.Ok(server.Ddk.RunCommand("NanoPump.AutozeroAll", new string[0]));
                Assert.True(server.WaitUntil(() => server.Audited("Autozero all pressure sensors successful")), server.Audit);
                Assert.False(server.Audited("Unknown parameter"), server.Audit);
            }
        }

        [Fact]
        public void ServiceDataMepAndTheServiceCode()
        {
            using (Pump4000Server server = Pump4000Server.Hpg())
            {
                server.Ok(server.Ddk.RunCommand("Pump_Service_LeftBlock.ReadMEPData", new string[0]));
                Assert.True(server.WaitUntil(() => server.Audited("FlowCalibration: 100 %")), server.Audit);
                Assert.True(server.Audited("PumpType: HPG3400RS"));
                server.Ok(server.Ddk.RunCommand("PumpModule_Service.GetServiceCode", new string[0]));
                Assert.True(server.WaitUntil(() => server.Audited("Service code check successful")), server.Audit);
                Assert.Equal(100.0, server.Dbl("Pump_Service_LeftBlock.FlowCalibration"));
            }
        }

        [Fact]
        public void ColumnChipCardIsReadAndWritten()
        {
            // the demo pump at this address keeps its columns' chip cards
            string configuration = Pump4000Server.Configuration("NCS3500RS_Default.xml").Replace("USBAddress=\"\"", "USBAddress=\"chipcard-test\"");
            using (Pump4000Server server = new Pump4000Server(new NcsWithConfiguration(configuration)))
            {
                Assert.True(server.WaitUntil(() => server.Str("Column_A.ColumnSerialNo") == ""), server.Audit);
                server.Ok(server.Ddk.WriteProperty("Column_A.BatchNumber", "B-17"));
                Assert.True(server.WaitUntil(() => server.Str("Column_A.BatchNumber") == "B-17"));
                Assert.False(server.Audited("chip card failed"), server.Audit);
            }
            // a new server reads it back from the card (the field's full 16 characters)
            using (Pump4000Server server = new Pump4000Server(new NcsWithConfiguration(configuration)))
            {
                Assert.True(server.WaitUntil(() => server.Str("Column_A.BatchNumber").TrimEnd('\0') == "B-17"), server.Audit);
            }
        }

        [Fact]
        public void ActiveColumnRecordsThePressureInBarAndWarnsAboveItsMaximum()
        {
            string configuration = Pump4000Server.Configuration("NCS3500RS_Default.xml").Replace("USBAddress=\"\"", "USBAddress=\"column-pressure-test\"");
            using (Pump4000Server server = new Pump4000Server(new NcsWithConfiguration(configuration)))
            {
                Assert.True(server.WaitUntil(() => server.Str("Column_A.ColumnSerialNo") == ""), server.Audit);
                server.Ok(server.Ddk.WriteProperties(new[] { "Column_A.Pressure_UpperLimit=250", "Column_A.ActiveColumn=1" }));
                // 300 nl/min at 20 %B: about 301 bar on the nano pump, the column's pressure device
                server.Ok(server.Ddk.WriteProperties(new[] { "NanoPump.Flow=300", "NanoPump.%B=20" }));
                Assert.True(server.WaitUntil(() => server.Dbl("Column_A.Pressure_Max") > 0), server.Audit);
                Assert.InRange(server.Dbl("Column_A.Pressure_Max").Value, 290.0, 310.0);
                Assert.True(server.WaitUntil(() => server.Audited("exceeded the column's maximum of 250")), server.Audit);
            }
        }

        [Fact]
        public void FirstStartRunSwitchesTheInjectValveToInject()
        {
            using (Pump4000Server server = Pump4000Server.Ncs())
            {
                server.Ddk.Broadcast(Broadcast.StartRun);
                Assert.True(server.WaitUntil(() => server.Int("ColumnOven.ValveToggleState") == 1), server.Audit);
            }
        }

        [Fact]
        public void RelaysInputsAndPortsForOtherDrivers()
        {
            string configuration = Pump4000Server.Configuration("HPG3X00RS_Full.xml").Replace("DebugMode=\"false\"", "DebugMode=\"true\"");
            PumpHPG3X00RSDriverWithConfiguration driver = new PumpHPG3X00RSDriverWithConfiguration(configuration);
            using (Pump4000Server server = new Pump4000Server(driver, connect: false))
            {
                SamplerPurgePort purge = server.Ddk.OfferSamplerPurgePort("SamplerPurge", "Sampler", false, 0.2);
                server.Ddk.ConnectDriver();
                Assert.Contains(driver, purge.AllocatedBy);

                server.Ok(server.Ddk.WriteProperty("Pump_Relay_1.State", "1"));
                Assert.True(server.WaitUntil(() => server.Int("Pump_Relay_1.State") == 1), server.Audit);

                // the pump reports its digital input; other drivers see it on the input port
                server.Ok(server.Ddk.RunCommand("PumpModule_Service._SendCommand", new[] { "CommandString=Input1.State=1" }));
                Assert.True(server.WaitUntil(() => server.Int("Pump_Input_1.State") == 1), server.Audit);
                Assert.True(server.Ddk.Ports.OfType<InputPort>().Single(p => p.PortName == "Pump_Input_1").State);

                // a sampler asks for the pump-stroke sync: fired when the cams turn on
                PumpStrokePort stroke = server.Ddk.Ports.OfType<PumpStrokePort>().Single();
                Assert.Equal("Pump", stroke.PumpDeviceName);
                stroke.StartSyncCycle();
                Assert.True(stroke.IsSyncing);
                server.Ok(server.Ddk.WriteProperty("Pump.Flow", "1"));
                Assert.True(server.WaitUntil(() => stroke.SyncPoints == 1), server.Audit);
                Assert.False(stroke.IsSyncing);

                server.Ddk.DisconnectDriver();
                Assert.Empty(purge.AllocatedBy);
            }
        }

        [Fact]
        public void DebugChannelSendsItsPointsOneStepApartFromTheStart()
        {
            // a debug channel showing the pump's pressure status at 10 Hz
            string configuration = Pump4000Server.Configuration("HPG3X00RS_Full.xml").Replace("</Pump4000Configuration>",
                "<Block Name=\"debug_1\"><Parameter Name=\"Name\">Pump_Debug</Parameter><Parameter Name=\"Monitor\">Flow1.Pressure</Parameter></Block></Pump4000Configuration>");
            using (Pump4000Server server = new Pump4000Server(new PumpHPG3X00RSDriverWithConfiguration(configuration)))
            {
                server.Ok(server.Ddk.WriteProperty("Pump.Flow", "1"));
                server.Ok(server.Ddk.RunCommand("Pump_Debug.AcqOn", new string[0]));
                Channel debug = (Channel)server.Ddk.FindDevice("Pump_Debug");
                Assert.True(server.WaitUntil(() => debug.DataCount >= 5), server.Audit);
                IList<KeyValuePair<double, double>> points = debug.LastPoints(debug.DataCount);
                Assert.Equal(0.0, points[0].Key, 6);
                Assert.Equal(0.1, points[1].Key - points[0].Key, 6);
                Assert.Equal(0.1, points[4].Key - points[3].Key, 6);
            }
        }

        private sealed class NcsWithConfiguration : Mivotor.Pump4000Driver.PumpNCS3500RSDriver
        {
            public NcsWithConfiguration(string configuration)
            {
                Configuration = configuration;
            }
        }

        /// <summary>The HPG entry with a configuration of its own (as the server hands it over).</summary>
        private sealed class PumpHPG3X00RSDriverWithConfiguration : Mivotor.Pump4000Driver.PumpHPG3X00RSDriver
        {
            public PumpHPG3X00RSDriverWithConfiguration(string configuration)
            {
                Configuration = configuration;
            }
        }
    }
}
