using System.Linq;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Mivotor.Torrerix.InstrumentMethod.Interfaces.SmartX;
using Program.Tests.F059;
using Xunit;

namespace Program.Tests.F047
{
    /// <summary>The Integrion pump SmartX plug-in and the CommonTasks library as the Smart Startup/Shutdown host runs them.</summary>
    public class IntegrionSmartXPlugInTests
    {
        private static SmartXHost Load(bool ripple = true, bool compartment = true)
        {
            string tc = "<Struct Name='Temperature'><Property Name='Nominal' Min='10' Max='80' Digits='1' Unit='°C'/></Struct><Property Name='Ready' Min='0' Max='1'/>";
            string symbols = "<SymbolTable Name='Instrument'><Command Name='Wait'><StringParameter Name='Condition'/></Command>" +
                "<Device Name='PumpModule' Type='general' DriverID='Integrion'><Property Name='PumpDeviceName' Type='String' Value='HPIC-01'/>" +
                "<Device Name='Pump'><Property Name='Flow' Min='0' Max='5' Digits='3' Unit='ml/min'/></Device><Device Name='ColumnTC'>" + tc + "</Device>" +
                (compartment ? "<Device Name='CompartmentTC'>" + tc + "</Device>" : "") + "</Device>" +
                "<Device Name='HPICPump'><Property Name='ModelNo' Type='String' Value='Integrion HPIC Pump'/><Property Name='HardwareVersion' Type='String' Value='HPIC-01'/>" +
                (ripple ? "<Struct Name='HPICPump_Pressure'><Property Name='Ripple_UpperLimit' Min='0' Max='10' Digits='1' Unit='%' Value='3'/></Struct>" : "") + "</Device>" +
                "<Device Name='SRS'><Property Name='ModelNo' Type='String' Value='Integrion-SRS'/><Property Name='PumpDeviceName' Type='String' Value='PumpModule'/>" +
                "<Property Name='CurrentSet' Min='0' Max='500' Digits='0' Unit='mA'/></Device>" +
                "<Device Name='SRS_2'><Property Name='ModelNo' Type='String' Value='Integrion-SRS'/><Property Name='PumpDeviceName' Type='String' Value='Other'/>" +
                "<Property Name='CurrentSet' Min='0' Max='500' Digits='0' Unit='mA'/></Device>" +
                "<Device Name='CRTC'><Property Name='ModelNo' Type='String' Value='Integrion-CRTC'/><Property Name='PumpDeviceName' Type='String' Value='PumpModule'/>" +
                "<Property Name='CR TC' Min='0' Max='1' Digits='0'><Value Name='Off' Number='0'/><Value Name='On' Number='1'/></Property></Device>" +
                "<BaseMethod><PropertyStep Symbol='PumpModule.Pump.Flow' Value='0.38'/><PropertyStep Symbol='PumpModule.ColumnTC.Temperature.Nominal' Value='30'/>" +
                "<PropertyStep Symbol='PumpModule.CompartmentTC.Temperature.Nominal' Value='20'/><PropertyStep Symbol='SRS.CurrentSet' Value='45'/></BaseMethod></SymbolTable>";
            if (!compartment)
                symbols = symbols.Replace("<PropertyStep Symbol='PumpModule.CompartmentTC.Temperature.Nominal' Value='20'/>", "");
            return new SmartXHost(typeof(Mivotor.DDK.V2.ICS4500.SmartXPlugIn.PlugIn), symbols, "Integrion");
        }

        private static SmartXDeviceNode Device(SmartXHost host, SmartXType type, string name)
        {
            return host.Session.Settings(type).RootNode.Children.Cast<SmartXDeviceNode>().SingleOrDefault(d => d.DisplayName == name);
        }

        [Fact]
        public void TheInternalPumpsFlowIsStartedAndEndedInEachMethod()
        {
            var host = Load();
            Assert.All(new[] { SmartXType.Startup, SmartXType.Shutdown, SmartXType.Standby }, type => Assert.Equal(DeviceCategory.Flow, Device(host, type, "Pump").DeviceCategory));
            Assert.Contains("PumpModule.Pump.Flow = 0.380 ml/min", host.Steps(SmartXType.Startup, "DeviceStart"));
            Assert.Equal("PumpModule.Pump.Flow = 0.000 ml/min", host.Steps(SmartXType.Shutdown, "Shutdown").First());
            host.Session.SetSetting("Standby/Pump/Flow=0.1");
            Assert.Equal("PumpModule.Pump.Flow = 0.100 ml/min", host.Steps(SmartXType.Standby, "Shutdown").First());
        }

        [Fact]
        public void TheRippleLimitIsAnAdvancedSelectableSettingOfTheHighPressurePump()
        {
            var host = Load();
            SmartXSettingsNode pressure = Device(host, SmartXType.Startup, "HPICPump").Children.Single();
            var ripple = (SmartXPropertyNode)pressure.Children.Single();
            Assert.True(pressure.Selectable && pressure.IsAdvancedSetting && ripple.IsAdvancedSetting && ripple.UseOnlineValue);
            Assert.Equal("Pressure", pressure.DisplayName);
            Assert.Equal(2.0, ripple.ValueAsDouble);
            Assert.Equal(new[] { "HPICPump.HPICPump_Pressure.Ripple_UpperLimit = 2.0 %", "SRS.CurrentSet = 45 mA" }, host.Steps(SmartXType.Startup, "Initialization"));
            host.Session.SetSetting("Startup/HPICPump/Pressure=off");
            Assert.Equal(new[] { "SRS.CurrentSet = 45 mA" }, host.Steps(SmartXType.Startup, "Initialization"));

            Assert.Null(Device(Load(ripple: false), SmartXType.Startup, "HPICPump"));
        }

        [Fact]
        public void EachInstalledTemperatureControlGetsItsCategoryUnderTheFlowDevice()
        {
            var host = Load(compartment: false);
            Assert.All(new[] { SmartXType.Startup, SmartXType.Shutdown, SmartXType.Standby }, type =>
                Assert.Equal(new[] { "ColumnTemperature" }, Device(host, type, "Pump").Children.Skip(1).Select(SmartXSession.Key)));
            Assert.Equal(new[] { "PumpModule.Pump.Flow = 0.380 ml/min", "PumpModule.ColumnTC.Temperature.Nominal = 30.0 °C" }, host.Steps(SmartXType.Startup, "DeviceStart"));
            Assert.Equal(new[] { "Wait Condition=PumpModule.ColumnTC.Ready", "CRTC.CR TC = On" }, host.Steps(SmartXType.Startup, "Equilibration"));
            host.Session.SetSetting("Shutdown/Pump/ColumnTemperature/Nominal=25");
            Assert.Equal("PumpModule.ColumnTC.Temperature.Nominal = 25.0 °C", host.Steps(SmartXType.Shutdown, "Shutdown").Last());
            Assert.Equal("PumpModule.ColumnTC.Temperature.Nominal = 30.0 °C", host.Steps(SmartXType.Standby, "Shutdown").Last());
        }

        [Fact]
        public void OnlyTheSuppressorOfThisModuleIsRegistered()
        {
            var host = Load();
            Assert.All(new[] { SmartXType.Startup, SmartXType.Shutdown, SmartXType.Standby }, type =>
            {
                Assert.NotNull(Device(host, type, "SRS"));
                Assert.Null(Device(host, type, "SRS_2"));
            });
            Assert.Equal(new[] { "SRS.CurrentSet = 0 mA" }, host.Steps(SmartXType.Shutdown, "TurnOffControllable"));
            Assert.Equal(new[] { "SRS.CurrentSet = 0 mA" }, host.Steps(SmartXType.Standby, "TurnOffControllable"));
        }

        [Fact]
        public void TheCrTcIsAnAdvancedTemperatureSettingWrittenInEquilibration()
        {
            var host = Load();
            SmartXDeviceNode crtc = Device(host, SmartXType.Startup, "CRTC");
            Assert.Equal(DeviceCategory.Temperature, crtc.DeviceCategory);
            var node = (SmartXValueNode)crtc.Children.Single();
            Assert.True(node.IsAdvancedSetting);
            Assert.Equal(1.0, node.ValueAsDouble);
            host.Session.SetSetting("Startup/CRTC/CR TC=off");
            Assert.DoesNotContain("CRTC.CR TC = On", host.Steps(SmartXType.Startup, "Equilibration"));
        }
    }
}
