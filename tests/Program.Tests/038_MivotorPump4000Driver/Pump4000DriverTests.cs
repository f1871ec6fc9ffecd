using System;
using System.IO;
using System.Linq;
using System.Xml;
using Mivotor.Torrerix.DDK.Implementation;
using Mivotor.Torrerix.Symbols;
using Xunit;

namespace Program.Tests.F038
{
    /// <summary>
    /// The Pump 3000/4000 driver through its entry classes as the instrument server joins them,
    /// on the demo pump (the configurations shipped in src/Configurations).
    /// </summary>
    public class Pump4000DriverTests
    {
        [Fact]
        public void SymbolTableFollowsTheConfiguration()
        {
            using (Pump4000Server basic = Pump4000Server.Hpg(connect: false))
            using (Pump4000Server full = Pump4000Server.Hpg("HPG3X00RS_Full.xml", connect: false))
            using (Pump4000Server nano = Pump4000Server.Ncs(connect: false))
            {
                Assert.NotNull(basic.Ddk.FindProperty("Pump.%B"));
                Assert.Null(basic.Ddk.FindProperty("Pump.%C"));
                Assert.Null(basic.Ddk.FindProperty("PumpModule.DegasserVacuum"));
                Assert.Null(basic.Ddk.FindDevice("Pump_Pressure"));

                Assert.Equal("Buffer", full.Str("Pump.%D_Equate"));
                Assert.NotNull(full.Ddk.FindProperty("PumpModule.DegasserVacuum"));
                Assert.IsType<Channel>(full.Ddk.FindDevice("Pump_Pressure"));
                Assert.NotNull(full.Ddk.FindProperty("Pump_Relay_2.State"));
                Assert.NotNull(full.Ddk.FindProperty("Pump_Input_1.State"));
                Assert.NotNull(full.Ddk.FindCommand("Pump_Diagnostics.GeneralLeak_StartTest"));
                Assert.NotNull(full.Ddk.FindProperty("PumpModule_Wellness.Service.Limit"));

                Assert.NotNull(nano.Ddk.FindProperty("ColumnOven.ValveLeft"));
                Assert.NotNull(nano.Ddk.FindProperty("Column_A.ColumnSerialNo"));
                Assert.Null(nano.Ddk.FindDevice("Column_C"));
                Assert.NotNull(nano.Ddk.FindCommand("NanoPump_Diagnostics.DetermineViscosity_StartTest"));
                Assert.Equal("nl/min", ((DoubleProperty)nano.Ddk.FindProperty("NanoPump.Flow")).Type.Unit);
                // help texts are texts, not resource keys
                foreach (Pump4000Server server in new[] { full, nano })
                {
                    Assert.DoesNotContain(server.Ddk.Devices.SelectMany(d => new[] { d.HelpText }.Concat(d.Properties.Select(p => p.HelpText)).Concat(d.Commands.Select(c => c.HelpText))),
                        text => text != null && text.StartsWith("HID_"));
                }
            }
        }

        [Fact]
        public void ConnectReadsThePumpAndDisconnectLeavesItNotReady()
        {
            using (Pump4000Server server = Pump4000Server.Hpg())
            {
                Assert.True(server.Audited("HPG-3400RS connected (address Demo, serial number SIM020427, firmware 2.31.1)"), server.Audit);
                Assert.Equal(2, server.Int("PumpModule_Service.ModelID"));
                Assert.Equal("2.31.1", server.Str("PumpModule.FirmwareVersion"));
                Assert.Equal(1, server.Ready("PumpModule"));
                // the pump's error log entries come in with its status
                Assert.True(server.Audited("Motor overload during the run. (error 0x1020)"));
                // the clocks were set (a failed sync warns)
                Assert.False(server.Audited("clock"), server.Audit);
                server.Ddk.DisconnectDriver();
                Assert.Equal(0, server.Ready("PumpModule"));
            }
        }

        [Fact]
        public void ConnectRefusesAPumpOfAnotherModel()
        {
            using (Pump4000Server server = Pump4000Server.Hpg("HPG3X00RS_WrongModel.xml", connect: false))
            {
                // the server reports the refused connect in the audit trail and leaves the driver disconnected
                server.Ddk.ConnectDriver();
                Assert.Contains(server.Ddk.AuditTrail, a => a.Level == AuditLevel.Error && a.Text.Contains("HPG3200RS") && a.Text.Contains("HPG3400RS"));
                Assert.False(server.Ddk.IsConnected);
            }
        }

        [Fact]
        public void ColumnOvenShowsItsTemperatureAndLimitsInDegrees()
        {
            using (Pump4000Server server = Pump4000Server.Ncs())
            {
                // the pump sends thousandths of a degree: a 30 °C oven, limits 5..80 °C
                Assert.True(server.WaitUntil(() => server.Dbl("ColumnOven.Temperature.Value") == 30.0), server.Audit);
                Assert.Equal(5.0, server.Dbl("ColumnOven.Temperature.LowerLimit"));
                Assert.Equal(80.0, server.Dbl("ColumnOven.Temperature.UpperLimit"));
                server.Ok(server.Ddk.WriteProperty("ColumnOven.Temperature.Nominal", "40"));
                Assert.True(server.WaitUntil(() => server.Dbl("ColumnOven.Temperature.Nominal") == 40.0), server.Audit);
            }
        }

        [Fact]
        public void FlowAndGradientRampsAreFollowedByThePump()
        {
            using (Pump4000Server server = Pump4000Server.Hpg())
            {
                server.Ok(server.Ddk.WriteProperties(new[] { "Pump.Flow=1", "Pump.%B=40" }));
                Assert.True(server.WaitUntil(() => server.Dbl("Pump.FlowValue") == 1.0 && server.Dbl("Pump.%A") == 60.0), server.Audit);
                Assert.Equal(1, server.Int("Pump.Motor"));
                double pressure = 0;
                Assert.True(server.WaitUntil(() => (pressure = server.Dbl("Pump.Pressure.Value") ?? 0) > 200), "pressure " + pressure);

                // 1 → 2 ml/min in 0.02 min: the actual flow follows the ramp, the pressure rises
                server.Ok(server.Ddk.WriteRamp("Pump.Flow", 1.0, 2.0, 0.02));
                Assert.True(server.WaitUntil(() => server.Dbl("Pump.FlowValue") > 1.2 && server.Dbl("Pump.FlowValue") < 1.9, 2));
                Assert.True(server.WaitUntil(() => server.Dbl("Pump.FlowValue") == 2.0));
                Assert.True(server.WaitUntil(() => server.Dbl("Pump.Pressure.Value") > 1.8 * pressure));

                server.Ok(server.Ddk.WriteProperty("Pump.Flow", "0"));
                Assert.True(server.WaitUntil(() => server.Dbl("Pump.FlowValue") == 0.0));
            }
        }

        [Fact]
        public void PressureLimitsUnitsAndTheFootprint()
        {
            using (Pump4000Server server = Pump4000Server.Hpg("HPG3X00RS_Footprint_psi.xml"))
            {
                Assert.Equal("psi", ((DoubleProperty)server.Ddk.FindProperty("Pump.Pressure.UpperLimit")).Type.Unit);
                // the pump's limits in the protocol's units: the upper limit (Pa) within the configured
                // range, the maximum it allows in kPa
                Assert.True(server.WaitUntil(() => server.Int("Pump_Service.MaxPressureUpperLimit") == 103400));
                Assert.Equal("kPa", server.Ddk.FindProperty("Pump_Service.MaxPressureUpperLimit").Type.Unit);
                Assert.InRange(server.Dbl("Pump.Pressure.UpperLimit").Value, 4999.9, 5000.0);
                server.Ok(server.Ddk.WriteProperty("Pump.Pressure.UpperLimit", "3000"));
                Assert.True(server.WaitUntil(() => Math.Abs(server.Dbl("Pump.Pressure.UpperLimit").Value - 3000.0) < 0.01));

                // the pump refuses a lower limit above the upper one
                server.Ok(server.Ddk.WriteProperty("Pump.Pressure.LowerLimit", "3500"));
                Assert.True(server.WaitUntil(() => server.Audited("could not set LowerLimit")), server.Audit);
                Assert.Equal(0.0, server.Dbl("Pump.Pressure.LowerLimit"));

                // above 50 ml/min the pump reaches 135 psi at most: a method asking for more is refused
                int before = server.Ddk.AuditTrail.Count;
                string error;
                Assert.NotNull(server.Ddk.Preflight(false, new[] { "Pump.Flow=60", "Pump.Pressure.UpperLimit=1000" }, out error));
                Assert.Contains(server.Ddk.AuditTrail.Skip(before), a => a.Text.Contains("the highest pressure the pump reaches at a flow of 60"));
                before = server.Ddk.AuditTrail.Count;
                Assert.NotNull(server.Ddk.Preflight(false, new[] { "Pump.Flow=60", "Pump.Pressure.UpperLimit=130" }, out error));
                Assert.DoesNotContain(server.Ddk.AuditTrail.Skip(before), a => a.Text.Contains("highest pressure"));
            }
        }

        [Fact]
        public void ThePumpsErrorsAreReportedWithTheirTexts()
        {
            using (Pump4000Server server = Pump4000Server.Hpg())
            {
                // about 180 bar at 1 ml/min: over an upper limit of 100 bar the pump stops its flow
                server.Ok(server.Ddk.WriteProperties(new[] { "Pump.Pressure.UpperLimit=100", "Pump.Flow=1" }));
                Assert.True(server.WaitUntil(() => server.Audited("Flow1: Upper pressure limit exceeded; the flow was stopped. (error 0x1012)")), server.Audit);
                Assert.True(server.WaitUntil(() => server.Int("Pump.Motor") == 0 && server.Int("Pump.FlowMode") == 1));
            }
        }

        [Fact]
        public void ErrorAnswersAreParsed()
        {
            System.Resources.ResourceManager codes = new System.Resources.ResourceManager(
                "Mivotor.Pump4000Driver.Properties.DriverErrorCodes", typeof(Mivotor.Pump4000Driver.PumpHPG3X00RSDriver).Assembly);
            string message;
            Mivotor.Pump4000Driver.MessageSources source;
            AuditLevel level;
            Assert.True(Mivotor.Pump4000Driver.ParseErrorMessage.ParseMessage("Blk2.Purge=!,101F,22,1700000000", codes, out message, out source, out level));
            Assert.Equal("Blk2: Pump head memory (MEP): content not valid. (error 0x101f)", message);
            Assert.Equal(AuditLevel.Error, level);
            // a code without a text keeps the pump's own words
            Assert.True(Mivotor.Pump4000Driver.ParseErrorMessage.ParseMessage("~Err=!,77777,40,1700000000,Valve jammed", codes, out message, out source, out level));
            Assert.Equal("Oven: Valve jammed (error 0x77777)", message);
            Assert.False(Mivotor.Pump4000Driver.ParseErrorMessage.ParseMessage("Flow1.Mode=OK", codes, out message, out source, out level));
        }

        [Fact]
        public void SignalChannelsReceiveThePumpsDataPackages()
        {
            using (Pump4000Server server = Pump4000Server.Hpg("HPG3X00RS_Full.xml"))
            {
                server.Ok(server.Ddk.WriteProperty("Pump.Flow", "1"));
                server.Ok(server.Ddk.RunCommand("Pump_Pressure.AcqOn", new string[0]));
                server.Ok(server.Ddk.RunCommand("Pump_MotorPosition.AcqOn", new string[0]));
                Channel pressure = (Channel)server.Ddk.FindDevice("Pump_Pressure");
                Channel motor = (Channel)server.Ddk.FindDevice("Pump_MotorPosition");
                Assert.True(server.WaitUntil(() => pressure.DataCount >= 50 && motor.DataCount >= 50), server.Audit);
                server.Ok(server.Ddk.RunCommand("Pump_Pressure.AcqOff", new string[0]));
                // raw points × 0.01 bar: the pump's pressure, 10 ms apart
                double last = pressure.LastPoints(1)[0].Value;
                Assert.InRange(last, 150.0, 210.0);
                Assert.Equal(0.01, pressure.LastPoints(2)[1].Key - pressure.LastPoints(2)[0].Key, 6);
                Assert.False(server.Audited("ERROR: Start"), server.Audit);
            }
        }

        [Fact]
        public void ConfigurationQueriesOfTheConfigurationProgram()
        {
            using (Pump4000Server server = Pump4000Server.Hpg())
            {
                // no pump on the bus here: the lists stay empty
                Assert.Equal("<HardwareList />", server.Ddk.SendReceive("<BrowseForHardware state=\"begin\"/>"));
                Assert.Equal("<HardwareList />", server.Ddk.SendReceive("<BrowseForHardware state=\"poll\"/>"));
                Assert.Equal("<HardwareList />", server.Ddk.SendReceive("<BrowseForHardware state=\"end\"/>"));
                Assert.Equal("<IsAcquiring>false</IsAcquiring>", server.Ddk.SendReceive("<IsAcquiring/>"));
                XmlDocument firmware = new XmlDocument();
                firmware.LoadXml(server.Ddk.SendReceive("<GetFirmwareList/>"));
                Assert.Equal("2.31.1", firmware.SelectSingleNode("FirmwareList/Module/Version").InnerText);
                // the connected pump's configuration: model and upgrade (second-generation pressure)
                XmlDocument config = new XmlDocument();
                config.LoadXml(server.Ddk.SendReceive("<GetConfig/>"));
                Assert.Equal("false", config.SelectSingleNode("GetConfig/Error").InnerText);
                Assert.Equal("2", config.SelectSingleNode("GetConfig/ModelID").InnerText);
                Assert.Equal("True", config.SelectSingleNode("GetConfig/IsUpgrade").InnerText);
                // no viscosity list saved on this machine
                Assert.Equal("", server.Ddk.SendReceive("<GetViscosities/>"));
                Assert.Throws<NotSupportedException>(() => server.Ddk.SendReceive("<Reboot/>"));
            }
        }

        [Fact]
        public void ConfigurationQueryOfAnAbsentPumpReconnectsTheDriver()
        {
            using (Pump4000Server server = Pump4000Server.Hpg())
            {
                // no pump at that address: the answer says so and the demo pump is connected again
                XmlDocument config = new XmlDocument();
                config.LoadXml(server.Ddk.SendReceive("<GetConfig><USBAdress>other-pump</USBAdress></GetConfig>"));
                Assert.Equal("true", config.SelectSingleNode("GetConfig/Error").InnerText);
                Assert.True(server.WaitUntil(() => server.Ready("PumpModule") == 1, 15), server.Audit);
                server.Ok(server.Ddk.WriteProperty("Pump.Flow", "1"));
                Assert.True(server.WaitUntil(() => server.Dbl("Pump.FlowValue") == 1.0), server.Audit);
            }
        }

        [Fact]
        public void FirmwareFileTagsAreRead()
        {
            string file = Path.Combine(Path.GetTempPath(), "h38_PUMP3X00RS.hex");
            File.WriteAllLines(file, new[] { SRecord("Product=PUMP-3000RS"), SRecord("Version=2.40.0"), "S1130000000102030405060708090A0B0C0D0E0F74" });
            try
            {
                string product, version;
                Mivotor.Pump4000Utils.FirmwareVersionCheck.ReadTags(file, out product, out version);
                Assert.Equal("PUMP-3000RS", product);
                Assert.Equal("2.40.0", version);
            }
            finally
            {
                File.Delete(file);
            }
        }

        private static string SRecord(string tag)
        {
            byte[] data = System.Text.Encoding.ASCII.GetBytes(tag);
            int count = data.Length + 3;
            int sum = count + data.Sum(b => b);
            return "S0" + count.ToString("X2") + "0000" + string.Concat(data.Select(b => b.ToString("X2"))) + ((~sum) & 0xFF).ToString("X2");
        }
    }
}
