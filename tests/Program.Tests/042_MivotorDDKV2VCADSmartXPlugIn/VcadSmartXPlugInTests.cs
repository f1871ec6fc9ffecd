using System.Linq;
using Mivotor.Torrerix.InstrumentMethod.Interfaces.SmartX;
using Program.Tests.F059;
using Xunit;

namespace Program.Tests.F042
{
    /// <summary>The Vanquish CAD SmartX plug-in's jobs as the Smart Startup/Shutdown host runs them.</summary>
    public class VcadSmartXPlugInTests
    {
        private static SmartXHost Load(string serialNumber = "0815")
        {
            string channel = "<NumericProperty Name='PowerFunction' Min='0.8' Max='2' Digits='2'/><NumericProperty Name='FilterConstant' Min='0' Max='10' Digits='1' Unit='s'/>" +
                "<Struct Name='Noise'><NumericProperty Name='UpperLimit' Min='0' Max='100' Digits='2' Unit='pA'/></Struct>" +
                "<Struct Name='Drift'><NumericProperty Name='UpperLimit' Min='0' Max='1000' Digits='1' Unit='pA/min'/></Struct>";
            string symbols = "<SymbolTable Name='Instrument'><Command Name='Wait'><StringParameter Name='Condition'/></Command>" +
                "<Device Name='CAD' Type='general' DriverID='Brimerel.Vanquish.CAD'><NumericProperty Name='Ready' Min='0' Max='1'/><Command Name='Autozero'/>" +
                "<NumericProperty Name='Evaporator_TempCtrl' Min='0' Max='1' Digits='0'><Value Name='Off' Number='0'/><Value Name='On' Number='1'/></NumericProperty>" +
                (serialNumber == null ? "" : "<StringProperty Name='MainBoardSerialNo' Value='" + serialNumber + "'/>") + "<StringProperty Name='DemoFileName'/>" +
                "<NumericProperty Name='Data_Collection_Rate' Min='0.1' Max='100' Digits='1' Unit='Hz'/><NumericProperty Name='Evaporator_TemperatureNominal' Min='35' Max='100' Digits='0' Unit='°C'/>" +
                "<NumericProperty Name='Evaporator_WaitForTempReady' Min='0' Max='1' Digits='0'/><NumericProperty Name='Evaporator_WaitForTempReadyDelta' Min='0.1' Max='10' Digits='1' Unit='°C'/>" +
                "<Channel Name='CAD_1'>" + channel + "</Channel><Channel Name='CAD_2'>" + channel + "</Channel></Device>" +
                "<BaseMethod><PropertyStep Symbol='CAD.Data_Collection_Rate' Value='10'/><PropertyStep Symbol='CAD.CAD_1.Noise.UpperLimit' Value='2'/></BaseMethod></SymbolTable>";
            return new SmartXHost(typeof(Mivotor.DDK.V2.VCAD.SmartXPlugIn.PlugIn), symbols, "Brimerel.Vanquish.CAD");
        }

        [Fact]
        public void StartupRegistersTheDetectorWithItsDeviceAndChannelSettings()
        {
            var host = Load();
            SmartXDeviceNode device = host.Device(SmartXType.Startup);
            Assert.Equal(DeviceCategory.VCAD, device.DeviceCategory);
            Assert.Equal(new[] { "Data collection rate", "Evaporator temperature", "Wait for evaporator temperature ready", "Evaporator ready temperature delta",
                "Power function", "Filter constant", "Noise limit", "Drift limit" }, device.Children.Select(n => n.DisplayName));
            var limits = device.Children.Skip(6).Cast<SmartXPropertyNode>().ToList();
            Assert.Equal(new double?[] { 0.5, 5.0 }, limits.Select(n => n.ValueAsDouble));     // not the method's 2.0
            Assert.All(limits, n => Assert.False(n.UseMethodValue));
            Assert.Equal(10, ((SmartXValueNode)device.Children[0]).ValueAsDouble);
        }

        [Fact]
        public void StartupStepsFollowTheDeviceSelectionAndTheSettings()
        {
            var host = Load();
            host.Session.SetSetting("Startup/CAD/Noise limit=1.5");
            Assert.Equal(new[] { "Wait Condition=CAD.Ready", "CAD.Autozero" }, host.Steps(SmartXType.Startup, "SetAutozero"));
            Assert.Equal(new[] { "CAD.Evaporator_TempCtrl = On", "CAD.Data_Collection_Rate = 10.0 Hz", "CAD.CAD_1.Noise.UpperLimit = 1.50 pA", "CAD.CAD_2.Noise.UpperLimit = 1.50 pA",
                "CAD.CAD_1.Drift.UpperLimit = 5.0 pA/min", "CAD.CAD_2.Drift.UpperLimit = 5.0 pA/min" }, host.Steps(SmartXType.Startup, "DeviceStart"));

            host.Session.SetSetting("Startup/CAD=off");
            Assert.Empty(host.Stages(SmartXType.Startup));
        }

        [Theory]
        [InlineData("mainBOARDsn", true)]
        [InlineData("4711-0815", false)]
        [InlineData(null, false)]
        public void OnlyADemoDetectorSwitchesTheDemoFile(string serialNumber, bool demo)
        {
            var host = Load(serialNumber);
            Assert.Equal(demo ? new[] { "CAD.DemoFileName = SmartStartup.vcad" } : new string[0], host.Steps(SmartXType.Startup, "StartupMin"));
            Assert.Equal(demo ? new[] { "CAD.DemoFileName = demo.vcad" } : new string[0], host.Steps(SmartXType.Startup, "StartupMax"));
        }

        [Fact]
        public void ShutdownSwitchesTheEvaporatorTemperatureControlOffAndStandbyGetsNothing()
        {
            var host = Load();
            SmartXDeviceNode device = host.Device(SmartXType.Shutdown);
            Assert.Equal(DeviceCategory.VCAD, device.DeviceCategory);
            Assert.True(device.Children.Single().Selected);
            Assert.Equal(new[] { "CAD.Evaporator_TempCtrl = Off" }, host.Steps(SmartXType.Shutdown, "TurnOffControllable"));
            Assert.Empty(host.Session.Settings(SmartXType.Standby).RootNode.Children);
            Assert.Empty(host.Stages(SmartXType.Standby));
        }
    }
}
