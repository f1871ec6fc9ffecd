using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using Brimerel.Torrerix.Sii;
using Brimerel.Torrerix.Sii.Interfaces;
using Mivotor.Torrerix.Instruments.Server.Simulation;
using Xunit;

namespace Program.Tests.F052
{
    /// <summary>
    /// The SII tests share the process-wide SDK state (bin path setting, scope, simulated servers), so they run
    /// one at a time. The bin path is a temporary folder whose configuration shortens the SII's cycle times.
    /// </summary>
    [CollectionDefinition("F052", DisableParallelization = true)]
    public class SiiCollection : ICollectionFixture<SiiBinFolder>
    {
    }

    public sealed class SiiBinFolder : IDisposable
    {
        public SiiBinFolder()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "sii052-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
            XDocument config = XDocument.Load(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Brimerel.Torrerix.Sii.config"));
            foreach (var setting in new[] { "KeepAliveCycleTime=00:00:00.5", "Signal2DReadCycleTime=00:00:00.2", "Signal3DReadCycleTime=00:00:00.3",
                "MessageReadCycleTime=00:00:00.2", "WaitThreadJoinTimeout=00:00:02", "WaitForAbortTimeout=00:00:20", "WaitForQueuePausedTimeout=00:00:10",
                "ConnectTimeout=00:00:10", "SleepCleanInstrumentQueue=00:00:00.2" })
            {
                string[] pair = setting.Split('=');
                config.Root.Element("appSettings").Add(new XElement("add", new XAttribute("key", pair[0]), new XAttribute("value", pair[1])));
            }
            config.Save(System.IO.Path.Combine(Path, "Brimerel.Torrerix.Sii.config"));
            Environment.SetEnvironmentVariable("TORRERIX_BIN_PATH", Path);
        }

        public string Path { get; }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("TORRERIX_BIN_PATH", null);
            try
            {
                Directory.Delete(Path, true);
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>A simulated instrument server with instrument LC1, and the SII connected to it.</summary>
    internal sealed class SiiLab : IDisposable
    {
        public static readonly Uri Uri = new Uri("net.tcp://localhost/LC1");

        public SiiLab(bool connect = true)
        {
            Server = SimulatedInstrumentServer.Start();
            if (connect)
            {
                Instrument = SiiCtrl.GetInstrument(Uri);
            }
        }

        public SimulatedInstrumentServer Server { get; set; }
        public SimulatedInstrument LC1 => Server.FindInstrument("LC1");
        public ISiiInstrument Instrument { get; }
        public ISiiInjectionControl Control => Instrument.InjectionControl;

        /// <summary>A method acquiring UV_VIS_1 and DAD_3D for runMinutes; the setup stage sets the pump flow.</summary>
        public static XmlReader Method(string name, double runMinutes = 2.0, string flow = "1.0")
        {
            string time = runMinutes.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture);
            return XmlReader.Create(new StringReader(
                $"<InstrumentMethod Name='{name}' Instrument='LC1'>" +
                $"<Stage Name='InstrumentSetup'><TimeStep Time='Initial'><Step Symbol='Pump.Flow' Value='{flow}' /></TimeStep></Stage>" +
                "<Stage Name='Inject'><TimeStep Time='Initial'><Step Symbol='Sampler.Inject' Type='Command_With_Properties' /></TimeStep></Stage>" +
                "<Stage Name='Run'><TimeStep Time='0.000'><Step Symbol='UV.UV_VIS_1.AcqOn' /><Step Symbol='UV.DAD_3D.AcqOn' /></TimeStep>" +
                $"<TimeStep Time='{time}'><Step Symbol='UV.UV_VIS_1.AcqOff' /><Step Symbol='UV.DAD_3D.AcqOff' /></TimeStep></Stage></InstrumentMethod>"));
        }

        public static bool WaitFor(Func<bool> condition, int seconds = 20)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                {
                    return false;
                }
                Thread.Sleep(50);
            }
            return true;
        }

        public void Dispose()
        {
            Instrument?.Dispose();
            Server.Stop();
        }
    }
}
