// Stand-in for the GC-MS virtual-instrument host: it plugs a simulated TriPlus II in at this machine,
// creates the instrument manager and both TriPlus II services the way the host does, and plays one
// sequence row through them (connect, validate, download, prepare, start), then prints the status
// service's answer. Usage: TriPlusIIServiceHost [vial number] [port]
using System;
using System.Globalization;
using System.IO;
using System.Net;

using Brimerel.GCMS.Services;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Definitions;
using Brimerel.TriPlusII.Instrument;
using Brimerel.TriPlusII.Services;
using Brimerel.TriPlusII.Utilities;
using Ctc.Palplus.Integration.Driver;

namespace TriPlusIIServiceHost
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string vial = args.Length > 0 ? args[0] : "1";
            int port = args.Length > 1 ? int.Parse(args[1], CultureInfo.InvariantCulture) : 64000;

            // The sampler: vials 1 to 3 of tray 1 hold 100 uL each.
            PalSystem pal = new PalSystem("TriPlus II", "GC_A");
            pal.PlugIn(IPAddress.Loopback, port);
            for (int position = 1; position <= 3; position++)
            {
                pal.PlaceVial("Tray1:" + position, "SAMPLE-" + position, 100);
            }

            // The host creates the manager first, then the services on it.
            TriPlusIIInstrumentManager manager = new TriPlusIIInstrumentManager(new AppEnvironment(1, 1, "TriPlusII"));
            TriPlusIIVirInstService service = new TriPlusIIVirInstService(manager, 1000);
            ITriPlusIIStatusService statusService = new TriPlusIIStatusService(manager);
            IVirtualInstrument virtualInstrument = service;
            ITriPlusIIVirtualInstrument triPlus = service;
            service.SampleInjected += (sender, e) => Console.WriteLine("Injected: " + e.Data);

            triPlus.SetConfiguration(new TriPlusIIConfigurationData { IPAddress = IPAddress.Loopback.ToString(), TCPPort = port, IsExtractInjectionVolumeFromMethod = false });
            Console.WriteLine("Connect: " + virtualInstrument.Connect());

            TriPlusIIMethodData method = new TriPlusIIMethodData { ScriptName = "LiquidInjection", Description = "1 uL liquid injection", MethodScript = "Wash 2\nAspirate sampleVolume\nInject\nWash 2" };
            method.Parameters.Add(new DataValue(DefinitionManager.Method_Parameter_Sample_Volume, 1.0, "uL"));
            string methodFile = Path.Combine(Path.GetTempPath(), "TriPlusIIExample.meth");
            MethodUtility.Save(methodFile, "TriPlusII", method);

            string error = virtualInstrument.ValidateMethod(methodFile, "Example.sld", 1);
            Console.WriteLine("ValidateMethod: " + (error == "" ? "valid" : error));
            Console.WriteLine("DownloadMethod: " + triPlus.DownloadMethod(method.ScriptName, method.GetMethodParameters(), method.MethodScript));

            SequenceInfo sequence = new SequenceInfo();
            sequence.AddRow(1, methodFile, null, vial, 2.0, false);
            Console.WriteLine("PrepareForRun2: " + triPlus.PrepareForRun2("Example01.raw", methodFile, sequence, 0, StartMode.Normal, vial, 2.0, RunFlags.FirstRow | RunFlags.LastRow));
            Console.WriteLine("StartRun: " + virtualInstrument.StartRun());
            Console.WriteLine("Injection volume: " + triPlus.GetInjectionVolume() + " uL");

            manager.GetStatus();
            TriPlusIIStatusData status = statusService.GetStatus();
            Console.WriteLine("Status: {0}, firmware {1}, hardware {2}, alive {3}, message '{4}', last error '{5}'",
                status.DeviceName, status.FirmwareVersion, status.HardwareVersion, status.IsAlive, status.StatusMessage, status.LastError);

            virtualInstrument.Disconnect();
            pal.Unplug();
            File.Delete(methodFile);
            return string.IsNullOrEmpty(status.LastError) ? 0 : 1;
        }
    }
}
