using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Brimerel.Automation.Motion.Devices.ThermotorClient;
using Brimerel.Automation.Motion.Devices.UpgradeLogic;
using ThermotorBusSimulator;
using Xunit;

namespace Program.Tests.F045
{
    public class UpgradeLogicTests : IDisposable
    {
        private readonly String m_assets = Path.Combine(Path.GetTempPath(), "f045-" + Guid.NewGuid().ToString("N"));
        private readonly SimulatedBus m_bus = new SimulatedBus();
        private readonly SimulatedModule m_mover;
        private readonly SimulatedModule m_io;
        private readonly MoverConfiguration m_config = new MoverConfiguration();

        /// <summary>
        /// A two-channel mover module (1.9.0 at 10 and 11, upgraded from an .img file) and a
        /// one-channel module (2.5.4 at 20, upgraded through the boot loader from an Intel HEX file,
        /// with a file-system image).
        /// </summary>
        public UpgradeLogicTests()
        {
            Directory.CreateDirectory(m_assets);
            File.WriteAllBytes(Path.Combine(m_assets, "mover.img"), FirmwareImage.Create(2, 1, "0", 700));
            File.WriteAllText(Path.Combine(m_assets, "io.hex"), FirmwareImage.ToIntelHex(FirmwareImage.Create(3, 0, "1", 300)));
            File.WriteAllBytes(Path.Combine(m_assets, "io-fs.bin"), Encoding.ASCII.GetBytes("labels".PadRight(20, '\0')).Concat(new Byte[] { 3, 0, 7, 8, 9, 0 }).ToArray());

            m_mover = new SimulatedModule(1, 9, "0", 126, 10, 11) { SerialNumber = "MV-1" };
            m_mover.AddSetting("gain", false, 0, 10, 1);
            m_mover.AddSetting("offset", false, -50, 50, 0);
            m_mover.Channels[0].Find("offset").Value = m_mover.Channels[0].Find("offset").Saved = 12.5f;
            m_io = new SimulatedModule(2, 5, "4", 100, 20) { SerialNumber = "IO-2" };
            m_io.AddSetting("speed", true, 0, 1000, 100);
            m_bus.Modules.Add(m_mover);
            m_bus.Modules.Add(m_io);

            ModuleConfiguration mover = new ModuleConfiguration { ModuleType = "Thermotor", ModuleDefaultAddress = 126, FirmwareFile = "mover.img", FirmwareVersion = "2.1.0" };
            mover.Channels.Add(new ChannelConfiguration { Address = 10 });
            mover.Channels.Add(new ChannelConfiguration { Address = 11 });
            mover.Channels[0].SettingStrings.Add("gain=1.5");
            mover.Channels[0].SettingStrings.Add("offset=3");
            mover.Channels[0].PreservedSettings.Add("offset");
            mover.Channels[1].SettingStrings.Add("gain=2");
            ModuleConfiguration io = new ModuleConfiguration { ModuleType = "IO", ModuleDefaultAddress = 100, FirmwareFile = "io.hex", FirmwareVersion = "3.0.1", FileSystemImageFile = "io-fs.bin" };
            io.Channels.Add(new ChannelConfiguration { Address = 20 });
            io.Channels[0].SettingStrings.Add("speed=250");
            m_config.Modules.Add(mover);
            m_config.Modules.Add(io);
        }

        public void Dispose()
        {
            Directory.Delete(m_assets, true);
        }

        private static Upgrader Run(Upgrader upgrader, bool cancel)
        {
            upgrader.Start();
            upgrader.Cancel = cancel;
            for (Int32 i = 0; i < 600 && !upgrader.Complete && !upgrader.Failed && !upgrader.Cancelled; i++)
            {
                Thread.Sleep(100);
            }
            return upgrader;
        }

        [Fact]
        public void ChecksModulesAgainstTheConfiguration()
        {
            m_mover.Channels[0].Find("gain").Value = 1.5f;
            m_mover.Channels[0].Find("offset").Value = 3;
            m_mover.Channels[1].Find("gain").Value = 2;
            m_mover.Major = 2;
            m_mover.Minor = 1;
            m_io.Channels[0].Find("speed").Value = 250;
            m_config.Modules[0].Channels[1].SettingStrings.Add("missing=1");
            m_config.Modules[0].Channels[1].SettingStrings.Add("ignored");

            Checker checker = new Checker(m_config, m_bus);
            Collection<ModuleVersionInfo> infos = checker.Check();
            Assert.Equal(new UInt64[] { 10, 11, 20 }, infos.Select(i => i.Address));
            Assert.Equal(new[] { "2.1.0", "2.1.0", "2.5.4" }, infos.Select(i => i.CurrentVersion));
            Assert.Equal(new[] { true, true, false }, infos.Select(i => i.HasCorrectVersion));
            Assert.Equal(new[] { true, false, true }, infos.Select(i => i.HasCorrectSettings));
            Assert.True(checker.CheckSucceeded);
            Assert.False(checker.IsUpToDate);

            m_config.Modules[0].Channels[1].SettingStrings.Remove("missing=1");
            m_io.Major = 3;
            m_io.Minor = 0;
            m_io.Patch = "1";
            checker.Check();
            Assert.True(checker.CheckSucceeded && checker.IsUpToDate);

            m_bus.Modules.Remove(m_io);
            infos = checker.Check();
            Assert.False(infos[2].WasDetected);
            Assert.False(checker.CheckSucceeded || checker.IsUpToDate);
        }

        [Fact]
        public void UpgradesFirmwareAndSettingsOfAllModules()
        {
            Thermotor client = new Thermotor(m_bus) { Address = 10 };
            EEUtility.PutDataFiles(client, new Collection<DataFile> { new DataFile { Name = "calibration", Data = new Byte[] { 1, 2, 3, 4 } } });
            m_config.PostUpgrade.Add("Sync");

            Upgrader upgrader = Run(new Upgrader(m_assets, m_config, m_bus, false), false);
            Assert.True(upgrader.Complete, upgrader.FailureReason);
            Assert.Equal(100, upgrader.Progress);
            Assert.Equal("2.1.0 3.0.1", String.Format("{0}.{1}.{2} {3}.{4}.{5}", m_mover.Major, m_mover.Minor, m_mover.Patch, m_io.Major, m_io.Minor, m_io.Patch));
            Assert.Equal(new UInt64[] { 10, 11, 20 }, new[] { m_mover.Channels[0].Address, m_mover.Channels[1].Address, m_io.Channels[0].Address });
            Assert.Equal(new[] { 1.5f, 12.5f, 2f, 250f }, new[] { m_mover.Channels[0]["gain"], m_mover.Channels[0]["offset"], m_mover.Channels[1]["gain"], m_io.Channels[0]["speed"] });
            Assert.Equal("MV-1 IO-2", m_mover.SerialNumber + " " + m_io.SerialNumber);
            DataFile calibration = EEUtility.GetDataFiles(client).Single();
            Assert.Equal("calibration", calibration.Name);
            Assert.Equal(new Byte[] { 1, 2, 3, 4 }, calibration.Data);
            client.Address = 20;
            Assert.Equal(new Byte[] { 7, 8, 9 }, EEUtility.GetDataFiles(client).Single(f => f.Name == "labels").Data);

            // The preserved offset wins over the configured one, so only that setting reads back
            // different from the configuration.
            Checker checker = new Checker(m_config, m_bus);
            Assert.Equal(new[] { false, true, true }, checker.Check().Select(i => i.HasCorrectSettings));
            m_config.Modules[0].Channels[0].SettingStrings.Remove("offset=3");
            checker.Check();
            Assert.True(checker.IsUpToDate);
        }

        [Fact]
        public void ReportsAFailedUpgrade()
        {
            m_config.Modules[0].Channels.Add(new ChannelConfiguration { Address = 12 });
            Upgrader upgrader = Run(new Upgrader(m_assets, m_config, m_bus, false), false);
            Assert.True(upgrader.Failed && !upgrader.Complete && !upgrader.LikelyCorrupted);
            Assert.Equal("Unable to communicate with module at address 12:No response from address 12.", upgrader.FailureReason);

            m_config.Modules[0].Channels.RemoveAt(2);
            File.WriteAllBytes(Path.Combine(m_assets, "mover.img"), new Byte[64]);
            upgrader = Run(new Upgrader(m_assets, m_config, m_bus, false), false);
            Assert.True(upgrader.Failed && upgrader.LikelyCorrupted);
            Assert.Contains("error 0x71", upgrader.FailureReason);
            Assert.Equal(9, m_mover.Minor);
        }

        [Fact]
        public void ReportsAMissingFileSystemImageBeforeWriting()
        {
            File.Delete(Path.Combine(m_assets, "io-fs.bin"));
            Upgrader upgrader = Run(new Upgrader(m_assets, m_config, m_bus, false), false);
            Assert.True(upgrader.Failed && !upgrader.LikelyCorrupted);
            Assert.Equal("Cannot find required file \"" + Path.Combine(m_assets, "io-fs.bin") + "\".", upgrader.FailureReason);
            Assert.Equal(9, m_mover.Minor);
        }

        [Fact]
        public void MovesAnImageModuleWhoseDefaultAddressIsNot126()
        {
            m_config.Modules[0].ModuleDefaultAddress = 40;
            Upgrader upgrader = Run(new Upgrader(m_assets, m_config, m_bus, false), false);
            Assert.True(upgrader.Complete, upgrader.FailureReason);
            Assert.Equal(1, m_mover.Minor);
            Assert.Equal(new UInt64[] { 10, 11, 20 }, new[] { m_mover.Channels[0].Address, m_mover.Channels[1].Address, m_io.Channels[0].Address });
        }

        [Fact]
        public void CancelStopsBeforeAnythingIsWritten()
        {
            Upgrader upgrader = Run(new Upgrader(m_assets, m_config, m_bus, true), true);
            Assert.True(upgrader.Cancelled && upgrader.OkToCancel && !upgrader.Complete);
            Assert.Equal(new UInt64[] { 10, 11, 20 }, new[] { m_mover.Channels[0].Address, m_mover.Channels[1].Address, m_io.Channels[0].Address });
            Assert.Equal(new[] { 1f, 100f }, new[] { m_mover.Channels[0]["gain"], m_io.Channels[0]["speed"] });
            Assert.Equal(9, m_mover.Minor);
        }

        [Fact]
        public void StartsAgainAfterACancel()
        {
            m_mover.Major = 2;
            m_mover.Minor = 1;
            Upgrader upgrader = Run(new Upgrader(m_assets, m_config, m_bus, false), true);
            Assert.True(upgrader.Cancelled);

            Run(upgrader, false);
            Assert.True(upgrader.Complete && !upgrader.Cancelled, upgrader.FailureReason);
            Assert.Equal(250f, m_io.Channels[0]["speed"]);
        }

        [Fact]
        public void ExecutesMaintenanceActions()
        {
            ActionExecutor executor = new ActionExecutor(new Thermotor(m_bus));
            Assert.True(executor.Execute(new Collection<String> { "Save 10 gain  # keep it", "Set 10 gain 7", "ConfigSave 10", "", "Set 10 gain 8", "Reset 10", "Delay 1", "Sync" }));
            Assert.Equal(7f, m_mover.Channels[0]["gain"]);
            Assert.Equal(1, m_bus.Resynchronizations);
            Assert.True(executor.Execute(new Collection<String> { "Restore 10 gain" }));
            Assert.Equal(1f, m_mover.Channels[0]["gain"]);

            Assert.False(executor.Execute(new Collection<String> { "Set 20 speed 300", "Restore 20 speed", "Set 20 speed 400" }));
            Assert.Equal(300f, m_io.Channels[0]["speed"]);
            Assert.False(executor.Execute(new Collection<String> { "Set 10 gain 1.5" }));
            Assert.False(executor.Execute(new Collection<String> { "Move 10" }));
        }
    }
}
