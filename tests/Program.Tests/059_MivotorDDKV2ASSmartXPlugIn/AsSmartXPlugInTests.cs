using System.Linq;
using Mivotor.Torrerix.InstrumentMethod.Interfaces.SmartX;
using Xunit;

namespace Program.Tests.F059
{
    /// <summary>The AS-3000 SmartX plug-in's tray temperature jobs as the Smart Startup/Shutdown host runs them.</summary>
    public class AsSmartXPlugInTests
    {
        private static readonly SmartXType[] AllTypes = { SmartXType.Startup, SmartXType.Shutdown, SmartXType.Standby };

        private static SmartXHost Load(bool trayTemperature = true)
        {
            string flag = "Min='0' Max='1' Digits='0'><Value Name='False' Number='0'/><Value Name='True' Number='1'/></NumericProperty>";
            string symbols = "<SymbolTable Name='Instrument'><Command Name='Wait'><StringParameter Name='Condition'/></Command>" +
                "<Device Name='Sampler' Type='general' DriverID='AS-3000'>" +
                (trayTemperature ? "<Struct Name='TrayTemperature'><NumericProperty Name='Nominal' Min='4' Max='40' Digits='1' Unit='°C'/></Struct>" : "") +
                "<NumericProperty Name='ReadyTempDelta' Min='0' Max='15' Digits='1' Unit='°C'/><NumericProperty Name='CycleTime' Min='0' Max='60' Digits='0' Unit='min'/>" +
                "<NumericProperty Name='TempReady' " + flag + "<NumericProperty Name='WaitForTemperature' " + flag + "<NumericProperty Name='SampleReady' " + flag +
                "<Command Name='AcquireExclusiveAccess'/><Command Name='ReleaseExclusiveAccess'/></Device>" +
                "<BaseMethod>" + (trayTemperature ? "<PropertyStep Symbol='Sampler.TrayTemperature.Nominal' Value='10'/>" : "") + "</BaseMethod></SymbolTable>";
            return new SmartXHost(typeof(Mivotor.DDK.V2.AS.SmartXPlugIn.PlugIn), symbols, "AS-3000");
        }

        [Fact]
        public void StartupOffersTheTrayTemperatureUnderASelectedSamplerCategory()
        {
            var host = Load();
            Assert.All(AllTypes, type => Assert.Equal(DeviceCategory.Sampler, host.Device(type).DeviceCategory));
            SmartXSettingsNode use = host.Node(SmartXType.Startup, "UseSapler");
            Assert.True(use.Selectable && use.Selected);
            Assert.Equal(10, host.Value(SmartXType.Startup, "Nominal"));        // the base method's value
            Assert.Equal(0, host.Value(SmartXType.Startup, "ReadyTempDelta"));
            host.Session.SetSetting("Startup/Sampler/UseSapler=off");
            Assert.False(host.Node(SmartXType.Startup, "Nominal").Enabled || host.Node(SmartXType.Startup, "ReadyTempDelta").Enabled);
        }

        [Fact]
        public void StartupWritesTheSamplerStepsWhileTheCategoryIsSelected()
        {
            var host = Load();
            host.Session.SetSetting("Startup/Sampler/Nominal=8");
            Assert.Equal(new[] { "Sampler.AcquireExclusiveAccess", "Sampler.CycleTime = 0 min", "Sampler.WaitForTemperature = False" }, host.Steps(SmartXType.Startup, "PlugInDefiner"));
            Assert.Equal(new[] { "Wait Condition=Sampler.SampleReady" }, host.Steps(SmartXType.Startup, "PerformPowerOnSelfTest"));
            Assert.Equal(new[] { "Wait Condition=Sampler.TempReady" }, host.Steps(SmartXType.Startup, "TurnOnControllable"));
            Assert.Equal(new[] { "Sampler.TrayTemperature.Nominal = 8.0 °C", "Sampler.ReadyTempDelta = 0.0 °C" }, host.Steps(SmartXType.Startup, "SampleDeckSetEquilibrateInitializeSettings"));
            Assert.Equal(new[] { "Sampler.ReleaseExclusiveAccess" }, host.Steps(SmartXType.Startup, "Complete"));

            host.Session.SetSetting("Startup/Sampler/UseSapler=off");
            Assert.Empty(host.Stages(SmartXType.Startup));
        }

        [Fact]
        public void ShutdownAndStandbyEachWriteTheTrayTemperatureOnlyWhenTheirCategoryIsSelected()
        {
            var host = Load();
            Assert.All(new[] { SmartXType.Shutdown, SmartXType.Standby }, type =>
            {
                Assert.False(host.Node(type, "Use").Selected);
                Assert.False(host.Node(type, "Nominal").Enabled);
                Assert.Empty(host.Stages(type));
            });
            host.Session.SetSetting("Shutdown/Sampler/Use=on");
            host.Session.SetSetting("Shutdown/Sampler/Nominal=6");
            Assert.True(host.Node(SmartXType.Shutdown, "Nominal").Enabled);
            Assert.Equal(new[] { "Sampler.AcquireExclusiveAccess", "Sampler.CycleTime = 0 min", "Sampler.WaitForTemperature = False",
                "Sampler.TrayTemperature.Nominal = 6.0 °C" }, host.Steps(SmartXType.Shutdown, "TurnOffControllable"));
            Assert.Equal(new[] { "Wait Condition=Sampler.SampleReady" }, host.Steps(SmartXType.Shutdown, "FinishShutdown"));
            Assert.Equal(new[] { "Sampler.ReleaseExclusiveAccess" }, host.Steps(SmartXType.Shutdown, "FinishOptional"));
            Assert.Empty(host.Stages(SmartXType.Standby));
        }

        [Fact]
        public void ASamplerWithoutTrayTemperatureGetsNoTraySettingsOrTasks()
        {
            var host = Load(trayTemperature: false);
            Assert.All(AllTypes, type =>
            {
                Assert.Empty(host.Device(type).Children);
                Assert.Empty(host.Stages(type));
            });
        }
    }
}
