using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Mivotor.Pump4000Driver;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.DDK.Implementation;
using Mivotor.Torrerix.Symbols;
using Xunit;

namespace Program.Tests.F038
{
    /// <summary>
    /// The instrument server with a Pump 3000/4000 driver: the entry class the server finds, the
    /// configuration (a shipped one by name, or the entry's default), Init with the DDK stand-in,
    /// the driver's ports, then Connect to the demo pump.
    /// </summary>
    internal sealed class Pump4000Server : IDisposable
    {
        public readonly Ddk Ddk;
        public readonly IDriver Driver;

        public Pump4000Server(IDriver driver, string configuration = null, bool connect = true)
        {
            Driver = driver;
            Ddk = new Ddk(driver);
            Ddk.InitDriver(configuration == null ? driver.Configuration : Configuration(configuration));
            if (connect)
            {
                Ddk.ConnectDriver();
            }
        }

        public static Pump4000Server Hpg(string configuration = null, bool connect = true)
        {
            return new Pump4000Server(new PumpHPG3X00RSDriver(), configuration, connect);
        }

        public static Pump4000Server Ncs(string configuration = null, bool connect = true)
        {
            return new Pump4000Server(new PumpNCS3500RSDriver(), configuration, connect);
        }

        /// <summary>A configuration shipped with the driver (copied beside it from src/Configurations).</summary>
        public static string Configuration(string name)
        {
            return File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configurations", name));
        }

        public int? Int(string path) => ((IIntProperty)Find(path)).Value;
        public double? Dbl(string path) => ((IDoubleProperty)Find(path)).Value;
        public string Str(string path) => ((IStringProperty)Find(path)).Value;

        /// <summary>The device's standard Ready property.</summary>
        public int? Ready(string device) =>
            ((IIntProperty)Ddk.FindDevice(device).Properties.First(p => p.StandardID == StandardPropertyID.Ready)).Value;

        private PropertyBase Find(string path)
        {
            PropertyBase property = Ddk.FindProperty(path);
            Assert.True(property != null, "no property " + path);
            return property;
        }
        public bool Audited(string text) => Ddk.AuditTrail.Any(a => a.Text.Contains(text));
        public string Audit => string.Join("\n", Ddk.AuditTrail.Select(a => a.ToString()));
        public void Ok(string error) => Assert.Null(error);

        public bool WaitUntil(Func<bool> condition, double seconds = 5)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds) return false;
                Thread.Sleep(20);
            }
            return true;
        }

        public void Dispose() => Ddk.ExitDriver();
    }
}
