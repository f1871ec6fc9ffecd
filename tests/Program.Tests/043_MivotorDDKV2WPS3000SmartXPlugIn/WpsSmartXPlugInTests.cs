using System;
using System.Linq;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Mivotor.Torrerix.InstrumentMethod.Interfaces.SmartX;
using Xunit;

namespace Program.Tests.F043
{
    /// <summary>The WPS-3000 SmartX plug-in's jobs as the Smart Startup/Shutdown host runs them.</summary>
    public class WpsSmartXPlugInTests
    {
        private static readonly SmartXType[] AllTypes = { SmartXType.Startup, SmartXType.Shutdown, SmartXType.Standby };

        [Theory]
        [InlineData("0", 250, 3.1, 250, 2, 4, 4)]       // pulled loop: always micro
        [InlineData("1", 130, 3.1, 100, 20, 20, 32)]    // split loop, standard loop, seat capillary and syringe
        [InlineData("3", 250, 3.0, 250, 5, 5, 8)]       // split loop RS with another seat capillary: micro
        [InlineData("6", 250, 3.1, 250, 5, 5, 8)]       // split loop XRS: always micro
        [InlineData("2", 50, 1.0, 100, 20, 20, 32)]     // pulled loop bio: the seat capillary does not count
        [InlineData("5", 49, 3.1, 250, 2, 4, 4)]        // pulled loop RS with a micro loop
        public void DefaultPurgeSpeedsFollowTheModelVariantAndVolumes(string variant, double loop, double seat, double syringe, double disp, double wash, double waste)
        {
            var host = WpsSmartX.Load(WpsSmartX.Symbols(variant, loop, seat, syringe));
            var speeds = new[] { "DispSpeed", "WashSpeed", "WasteSpeed" }.Select(k => ((SmartXValueNode)host.Node(SmartXType.Startup, k)).ValueAsDouble);
            Assert.Equal(new double?[] { disp, wash, waste }, speeds);
        }

        [Fact]
        public void MissingModelVariantRefusesAndRegistersNothing()
        {
            var host = new WpsSmartX(WpsSmartX.Symbols(modelVariant: null));
            var error = Assert.Throws<InvalidOperationException>(() =>
                host.Session.LoadPlugIn(typeof(Mivotor.DDK.V2.WPS3000.SmartXPlugIn.PlugIn).AssemblyQualifiedName, "WPS-3000"));
            Assert.Contains("model variant", error.Message);
            Assert.All(AllTypes, type => Assert.Equal(0, host.Session.Settings(type).RootNode.Children.Count));
        }

        [Fact]
        public void StartupRegistersThePumpDevicePurgesAndWashesAsChosen()
        {
            var host = WpsSmartX.Load(WpsSmartX.Symbols());
            SmartXDeviceNode device = host.Device(SmartXType.Startup);
            Assert.Equal(DeviceCategory.Pump, device.DeviceCategory);
            Assert.Equal("WPS-3000", device.DriverID);
            Assert.Equal("Sampler", device.DisplayName);
            Assert.Equal(new[] { "Sampler.DispSpeed = 20.0 µl/s", "Sampler.WashSpeed = 20.0 µl/s", "Sampler.WasteSpeed = 32.0 µl/s",
                "Sampler.PrimeSyringe", "Sampler.WashBufferLoop" }, host.Steps(SmartXType.Startup, "Initialization"));

            host.Session.SetSetting("Startup/WPS-3000/WashSpeed=10");
            host.Session.SetSetting("Startup/Sampler/Wash=on");
            host.Session.SetSetting("Startup/Sampler/WashVolume=80");
            Assert.Equal(new[] { "Sampler.DispSpeed = 20.0 µl/s", "Sampler.WashSpeed = 10.0 µl/s", "Sampler.WasteSpeed = 32.0 µl/s",
                "Sampler.PrimeSyringe", "Sampler.WashBufferLoop", "Sampler.Wash Volume=80.0" }, host.Steps(SmartXType.Startup, "Initialization"));

            host.Session.SetSetting("Startup/Sampler/Purge=off");
            Assert.Equal(new[] { "Sampler.Wash Volume=80.0" }, host.Steps(SmartXType.Startup, "Initialization"));
            Assert.Throws<ArgumentOutOfRangeException>(() => host.Session.SetSetting("Startup/Sampler/DispSpeed=500"));
        }

        [Fact]
        public void PulledLoopSamplerPurgesWithoutTheBufferLoop()
        {
            var host = WpsSmartX.Load(WpsSmartX.Symbols("4", loop: 10));
            Assert.Equal(new[] { "Sampler.DispSpeed = 2.0 µl/s", "Sampler.WashSpeed = 4.0 µl/s", "Sampler.WasteSpeed = 4.0 µl/s",
                "Sampler.PrimeSyringe" }, host.Steps(SmartXType.Startup, "Initialization"));
        }

        [Fact]
        public void ShutdownAndStandbyEachWashWithTheirOwnSettings()
        {
            var host = WpsSmartX.Load(WpsSmartX.Symbols(syringe: 100));
            Assert.Equal(DeviceCategory.Pump, host.Device(SmartXType.Shutdown).DeviceCategory);
            Assert.Equal(DeviceCategory.Pump, host.Device(SmartXType.Standby).DeviceCategory);

            host.Session.SetSetting("Standby/Sampler/WashVolume=40");
            Assert.Equal(new[] { "Sampler.Wash Volume=100.0" }, host.Steps(SmartXType.Shutdown, "Shutdown"));
            Assert.Equal(new[] { "Sampler.Wash Volume=40.0" }, host.Steps(SmartXType.Standby, "Shutdown"));

            host.Session.SetSetting("Shutdown/Sampler/Wash=off");
            Assert.Empty(host.Steps(SmartXType.Shutdown, "Shutdown"));
            Assert.Single(host.Steps(SmartXType.Standby, "Shutdown"));
        }
    }
}
