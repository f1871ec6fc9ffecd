// Stand-in for a program using the Thermotor clients: the README example. It puts a Thermotor IO
// module and a two-channel mover module on a SimulatedBus, reads the IO module's identity with
// ThermotorIO, then checks and upgrades the mover with Checker and Upgrader.
using System;
using System.IO;
using System.Threading;
using Brimerel.Automation.Motion.Devices.MisaTo;
using Brimerel.Automation.Motion.Devices.UpgradeLogic;

namespace ThermotorBusSimulator
{
    public static class Example
    {
        public static int Main(string[] args)
        {
            SimulatedBus bus = new SimulatedBus();
            SimulatedModule ioModule = new SimulatedModule(1, 4, "2026-03-01", ThermotorIO.DefaultModuleAddress, ThermotorIO.DefaultModuleAddress);
            ioModule.SerialNumber = "IO-000123";
            bus.Modules.Add(ioModule);
            SimulatedModule mover = new SimulatedModule(2, 0, "7", 126, 10, 11);
            mover.SerialNumber = "MV-000042";
            mover.AddSetting("gain", false, 0, 10, 1);
            bus.Modules.Add(mover);

            ThermotorIO io = new ThermotorIO(bus) { Address = ThermotorIO.DefaultModuleAddress };
            String id, serialNumber, buildDate;
            UInt16 major, minor;
            io.Id(out id);
            io.Version(out major, out minor, out buildDate);
            io.SerialNumberGet(out serialNumber);
            Console.WriteLine("ThermotorIO at {0}: {1} version {2}.{3} ({4}), serial number {5}", io.Address, id, major, minor, buildDate, serialNumber);

            // The firmware file goes to the asset folder given as the first argument, or to a
            // temporary folder.
            String assets = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "thermotor-example");
            Directory.CreateDirectory(assets);
            File.WriteAllBytes(Path.Combine(assets, "mover-2.1.img"), FirmwareImage.Create(2, 1, "0", 512));

            MoverConfiguration config = new MoverConfiguration { Name = "Example mover" };
            ModuleConfiguration module = new ModuleConfiguration { ModuleType = "Thermotor", ModuleDefaultAddress = 126, FirmwareFile = "mover-2.1.img", FirmwareVersion = "2.1.0" };
            foreach (UInt64 address in new UInt64[] { 10, 11 })
            {
                ChannelConfiguration channel = new ChannelConfiguration { Address = address };
                channel.SettingStrings.Add("gain=2.5");
                module.Channels.Add(channel);
            }
            config.Modules.Add(module);

            Checker checker = new Checker(config, bus);
            foreach (ModuleVersionInfo info in checker.Check())
            {
                Console.WriteLine("Check: address {0} {1} version {2} (required {3}), settings correct: {4}", info.Address, info.ModuleType, info.CurrentVersion, info.RequiredVersion, info.HasCorrectSettings);
            }
            Console.WriteLine("Check succeeded: {0}, up to date: {1}", checker.CheckSucceeded, checker.IsUpToDate);

            Upgrader upgrader = new Upgrader(assets, config, bus, false);
            upgrader.Start();
            String step = null;
            while (!upgrader.Complete && !upgrader.Failed && !upgrader.Cancelled)
            {
                if (upgrader.StepDescription != step)
                {
                    step = upgrader.StepDescription;
                    Console.WriteLine("Upgrade {0,3}%: {1}", upgrader.Progress, step);
                }
                Thread.Sleep(50);
            }
            Console.WriteLine("Upgrade complete: {0}, failed: {1} {2}, progress {3}%", upgrader.Complete, upgrader.Failed, upgrader.FailureReason, upgrader.Progress);
            Console.WriteLine("Mover now runs {0}.{1}.{2}; gain {3} and {4}", mover.Major, mover.Minor, mover.Patch, mover.Channels[0]["gain"], mover.Channels[1]["gain"]);
            checker.Check();
            Console.WriteLine("Check succeeded: {0}, up to date: {1}", checker.CheckSucceeded, checker.IsUpToDate);
            return upgrader.Complete ? 0 : 1;
        }
    }
}
