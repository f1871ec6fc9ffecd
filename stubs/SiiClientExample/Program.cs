// Stands in for a third-party application using the SII: it starts the simulated instrument server, connects
// to one instrument, lists its channels, queues two injections, runs them and prints status changes, signal
// packages and audit messages, then runs a Smart Standby.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using Brimerel.Torrerix.Sii;
using Brimerel.Torrerix.Sii.Interfaces;
using Brimerel.Torrerix.Sii.Interfaces.Factories;
using Mivotor.Torrerix.Instruments.Server.Simulation;

namespace SiiClientExample
{
    internal static class Program
    {
        private const string Method =
            "<InstrumentMethod Name='Isocratic' Instrument='LC1'>" +
            "<Stage Name='InstrumentSetup'><TimeStep Time='Initial'><Step Symbol='Pump.Flow' Value='1.0' /><Step Symbol='ColumnOven.Temperature' Value='30' /></TimeStep></Stage>" +
            "<Stage Name='Inject'><TimeStep Time='Initial'><Step Symbol='Sampler.Inject' Type='Command_With_Properties' /></TimeStep></Stage>" +
            "<Stage Name='Run'><TimeStep Time='0.000'><Step Symbol='UV.UV_VIS_1.AcqOn' /><Step Symbol='UV.DAD_3D.AcqOn' /></TimeStep>" +
            "<TimeStep Time='2.000'><Step Symbol='UV.UV_VIS_1.AcqOff' /><Step Symbol='UV.DAD_3D.AcqOff' /></TimeStep></Stage>" +
            "</InstrumentMethod>";

        /// <summary>Gives the last signal packages time to arrive; true to go on.</summary>
        private static bool Wait(int milliseconds)
        {
            Thread.Sleep(milliseconds);
            return true;
        }

        private static int Main(string[] args)
        {
            string instrumentName = args.Length > 0 ? args[0] : "LC1";
            SimulatedInstrumentServer server = SimulatedInstrumentServer.Start();
            Console.WriteLine($"Simulated instrument server started on {server.HostName}: {string.Join(", ", server.InstrumentNames)}");
            try
            {
                using (ISiiInstrument instrument = SiiCtrl.GetInstrument(new Uri($"net.tcp://localhost/{instrumentName}")))
                {
                    Console.WriteLine($"Connected to {instrumentName}, Smart functions: {instrument.SupportsSmartX}");
                    instrument.AuditTrailMessagesReceived += messages =>
                    {
                        foreach (var message in messages)
                        {
                            Console.WriteLine($"  audit  {message}");
                        }
                    };
                    foreach (ISiiChannel2DProperties channel in instrument.GetChannel2DProperties())
                    {
                        Console.WriteLine($"2D channel {channel.Name}: {channel.ChannelType}, {channel.Unit}, {channel.MinimumSignalValue}..{channel.MaximumSignalValue}");
                    }
                    foreach (ISiiChannel3DProperties channel in instrument.GetChannel3DProperties())
                    {
                        Console.WriteLine($"3D channel {channel.Name}: {channel.MinimumSignalValue}..{channel.MaximumSignalValue}");
                    }

                    ISiiInjectionControl control = instrument.InjectionControl;
                    var finished = new AutoResetEvent(false);
                    var standbyDone = new ManualResetEvent(false);
                    control.InjectionsStatusChanged += state =>
                    {
                        Console.WriteLine($"Injection list: {state}");
                        if (state == InjectionCollectionState.SmartStandbyFinished)
                        {
                            standbyDone.Set();
                        }
                    };
                    control.InjectionStatusChanged += (injection, status) =>
                    {
                        Console.WriteLine($"Injection {injection.Tag} at {injection.Position}: {status}");
                        if (status == SiiInjectionStatus.Finished || status == SiiInjectionStatus.Interrupted)
                        {
                            finished.Set();
                        }
                    };
                    control.Signal2DReceived += signals =>
                    {
                        foreach (var pair in signals)
                        {
                            var last = pair.Value.DataPoints.LastOrDefault();
                            Console.WriteLine($"  2D {pair.Key}: {pair.Value.DataPoints.Count()} points, {pair.Value.State}" + (last == null ? string.Empty : $", last {last.Y:0.000} {pair.Value.SignalUnit} at {last.X:0.000} {pair.Value.TimeUnit}"));
                        }
                    };
                    control.Signal3DReceived += spectra =>
                    {
                        foreach (var pair in spectra)
                        {
                            var apex = pair.Value.SelectMany(spectrum => spectrum.DataPoints).OrderByDescending(point => point.Y).FirstOrDefault();
                            Console.WriteLine($"  3D {pair.Key}: {pair.Value.Count} spectra, {pair.Value.Last().State}" + (apex == null ? string.Empty : $", highest {apex.Y:0.000} at {apex.X} {pair.Value[0].XAxisUnit}"));
                        }
                    };

                    control.InitializeInjectionCollection(null);
                    string method = control.AddAndCacheMethod(XmlReader.Create(new StringReader(Method)), "Isocratic");
                    control.Injections.Add(control.CreateInjection(ValueUnitPairFactory.Create(10.0, "µL"), "RA1", SiiInjectionType.Unknown, method, "Sample 1"));
                    control.Injections.Add(control.CreateInjection(ValueUnitPairFactory.Create(0.005, "mL"), "RA2", SiiInjectionType.Unknown, method, "Sample 2"));
                    for (int i = 0; i < control.Injections.Count; i++)
                    {
                        ISiiValidationResult result = control.StartInjection(false);
                        Console.WriteLine($"StartInjection: valid = {result.IsValid}" + string.Concat(result.Items.Select(item => $"; {item.Level} {item.DeviceName}: {item.Message}")));
                        if (!result.IsValid || !finished.WaitOne(TimeSpan.FromMinutes(1)) || !Wait(1500))
                        {
                            control.Abort();
                            break;
                        }
                    }
                    control.FinalizeInjectionCollection();

                    ISiiValidationResult standby = control.ExecuteSmartStandby();
                    Console.WriteLine($"Smart Standby: valid = {standby.IsValid}");
                    standbyDone.WaitOne(TimeSpan.FromSeconds(30));
                    Thread.Sleep(1500);
                }
                return 0;
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed: " + e);
                return 1;
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
