using System.Linq;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Mivotor.Torrerix.InstrumentMethod.Interfaces.SmartX;
using Program.Tests.F059;
using Xunit;

namespace Program.Tests.F051
{
    /// <summary>The conductivity detector SmartX plug-in's jobs as the Smart Startup/Shutdown host runs them.</summary>
    public class CdSmartXPlugInTests
    {
        private static SmartXHost Load(string driverId = "CD-5000", bool heater = true)
        {
            string symbols = "<SymbolTable Name='Instrument'><Command Name='Wait'><StringParameter Name='Condition'/></Command>" +
                "<Device Name='D' Type='general' DriverID='" + driverId + "'><Property Name='Data_Collection_Rate' Min='1' Max='100' Digits='1' Unit='Hz'/>" +
                "<Property Name='Rise_Time' Min='0' Max='10' Digits='1' Unit='s'/><Property Name='CellControl' Min='0' Max='1' Digits='0'/><Property Name='Voltage' Min='0' Max='10' Digits='2' Unit='V'/>" +
                "<Command Name='Autozero'/><Device Name='Cell'><Struct Name='Noise'><Property Name='UpperLimit' Min='0' Max='10' Digits='3' Unit='nS'/></Struct>" +
                "<Struct Name='Drift'><Property Name='UpperLimit' Min='0' Max='1000' Digits='1' Unit='nS/min'/></Struct><Property Name='Equilibration' Min='0' Max='1'/>" +
                "<Command Name='AcqOn'/><Command Name='AcqOff'/><Command Name='StartEquilibration'/></Device>" +
                (heater ? "<Device Name='Heater'><Property Name='TemperatureSet' Min='15' Max='60' Digits='1' Unit='°C'/><Property Name='Mode' Min='0' Max='1' Digits='0'/>" +
                "<Property Name='ReadyTempDelta' Min='0' Max='5' Digits='1' Unit='°C'/><Property Name='TemperatureState' Min='0' Max='1'/></Device>" : "") + "</Device>" +
                "<BaseMethod><PropertyStep Symbol='D.Data_Collection_Rate' Value='5'/>" + (heater ? "<PropertyStep Symbol='D.Heater.Mode' Value='1'/>" +
                "<PropertyStep Symbol='D.Heater.TemperatureSet' Value='35'/>" : "") + "<PropertyStep Symbol='D.CellControl' Value='1'/><PropertyStep Symbol='D.Voltage' Value='5'/></BaseMethod></SymbolTable>";
            return new SmartXHost(typeof(Mivotor.DDK.V2.CD.SmartXPlugIn.PlugIn), symbols, driverId);
        }

        [Fact]
        public void StartupOffersTheDetectorSettingsWithTheirCategories()
        {
            var host = Load();
            Assert.Equal(DeviceCategory.Detector, host.Device(SmartXType.Startup).DeviceCategory);
            Assert.False(host.Node(SmartXType.Startup, "autoZero").Selected);
            var values = host.Device(SmartXType.Startup).Children.OfType<SmartXValueNode>().ToDictionary(n => n.DisplayName);
            Assert.Equal(new double?[] { 5, 0.5, 0.03, 40 }, new[] { "Data Rate", "Rise Time", "Noise Value", "Drift Value" }.Select(k => values[k].ValueAsDouble));
            Assert.True(host.Node(SmartXType.Startup, "UseNoise").Selectable);
            host.Session.SetSetting("Startup/D/UseNoise=off");
            Assert.False(values["Noise Value"].Enabled);

            Assert.True(host.Node(SmartXType.Startup, "TemperatureSet").Enabled);
            host.Session.SetSetting("Startup/D/Mode=0");
            Assert.False(host.Node(SmartXType.Startup, "TemperatureSet").Enabled);
            Assert.Null(Load("ICS-4000-QD").Node(SmartXType.Startup, "Temperature"));
        }

        [Fact]
        public void StartupStepsGoToTheirStages()
        {
            var host = Load();
            Assert.Equal(new[] { "D.Data_Collection_Rate = 5.0 Hz", "D.Rise_Time = 0.5 s", "D.Cell.Noise.UpperLimit = 0.030 nS", "D.Cell.Drift.UpperLimit = 40.0 nS/min" },
                host.Steps(SmartXType.Startup, "Off"));
            Assert.Equal(new[] { "D.Heater.Mode = 1", "D.Heater.TemperatureSet = 35.0 °C", "D.Heater.ReadyTempDelta = 0.0 °C" }, host.Steps(SmartXType.Startup, "Stabilize"));
            Assert.Equal(new[] { "D.Cell.AcqOn" }, host.Steps(SmartXType.Startup, "BlinkOff"));
            Assert.Equal(new[] { "D.Cell.StartEquilibration" }, host.Steps(SmartXType.Startup, "RampStart"));
            Assert.Equal(new[] { "IF System.MethodIsRunning", "  D.Cell.AcqOff", "END IF" }, host.Steps(SmartXType.Startup, "Finish"));
            Assert.Equal(new[] { "Wait Condition=D.Cell.Equilibration", "Wait Condition=D.Heater.TemperatureState" }, host.Steps(SmartXType.Startup, "Equilibration"));
            Assert.Empty(host.Steps(SmartXType.Startup, "PostRun"));

            host.Session.SetSetting("Startup/D/autoZero=on");
            host.Session.SetSetting("Startup/D/Temperature=off");
            Assert.Equal(new[] { "D.Autozero" }, host.Steps(SmartXType.Startup, "PostRun"));
            Assert.Equal(new[] { "Wait Condition=D.Cell.Equilibration" }, host.Steps(SmartXType.Startup, "Equilibration"));
        }

        [Fact]
        public void ADataRateNotInTheListIsMarkedAndNotWritten()
        {
            var host = Load();
            var rate = (SmartXValueNode)host.Node(SmartXType.Startup, "Data_Collection_Rate");
            var error = (ISymbolValueError)rate.Value;
            foreach (string value in new[] { "4", "5.5" })
            {
                host.Session.SetSetting("Startup/D/Data_Collection_Rate=" + value);
                Assert.Equal("Please select a value from list.", error.ErrorText);
                SmartXMethodResult refused = host.Session.CreateMethod(SmartXType.Startup);
                Assert.Equal("Data Rate: Please select a value from list.", refused.Errors.Single().Message);
                Assert.Empty(refused.Steps("Off"));
            }
            host.Session.SetSetting("Startup/D/Data_Collection_Rate=5");
            Assert.Null(error.ErrorText);
            Assert.Contains("D.Data_Collection_Rate = 5.0 Hz", host.Steps(SmartXType.Startup, "Off"));
        }

        [Fact]
        public void CdShutdownAndStandbySetTheCellTemperatureWhenChosen()
        {
            var host = Load();
            Assert.All(new[] { SmartXType.Shutdown, SmartXType.Standby }, type =>
            {
                Assert.Equal(DeviceCategory.Monitoring, host.Device(type).DeviceCategory);
                Assert.False(host.Node(type, "Use").Selected);
                Assert.Empty(host.Stages(type));
            });
            host.Session.SetSetting("Standby/D/Use=on");
            Assert.Equal(new[] { "D.Heater.TemperatureSet = 35.0 °C" }, host.Steps(SmartXType.Standby, "PreLampOff"));
            Assert.Empty(host.Stages(SmartXType.Shutdown));

            // A detector without a cell heater: choosing the category sets nothing.
            host = Load(heater: false);
            host.Session.SetSetting("Shutdown/D/Use=on");
            host.Session.SetSetting("Standby/D/Use=on");
            Assert.Empty(host.Stages(SmartXType.Shutdown));
            Assert.Empty(host.Stages(SmartXType.Standby));
        }

        [Fact]
        public void QdShutdownAndStandbySwitchTheCellOffAndKeepTheVoltage()
        {
            var host = Load("ICS-4000-QD");
            Assert.All(new[] { SmartXType.Shutdown, SmartXType.Standby }, type =>
            {
                Assert.Equal(DeviceCategory.Detector, host.Device(type).DeviceCategory);
                Assert.Equal(new[] { "D.CellControl = 0", "D.Voltage = 5.00 V" }, host.Steps(type, "BeforeMethod"));
            });
        }
    }
}
