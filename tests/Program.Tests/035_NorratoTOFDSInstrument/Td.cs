using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using BonanzaTDSimulator;
using Norrato.TOFDS;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.Instrument;
using Norrato.TOFDS.Instrument.BonanzaTD;

namespace Program.Tests.F035
{
    /// <summary>Plays the TOFDS application: the data folder, the language and the simulated TD engines.</summary>
    internal static class Td
    {
        public static readonly List<SimulatedTD> Engines = new List<SimulatedTD>();

        static Td()
        {
            Preferences.ApplicationFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BonanzaTD");
            Preferences.AppDataFolder = Path.Combine(Path.GetTempPath(), "h35-" + Guid.NewGuid().ToString("N"));
            Preferences.Language = "En";
            Preferences.AppFlavour = ApplicationFlavour.Standalone;
            Preferences.InstrumentTypes = new Type[] { typeof(BonanzaTDInstrument) };
            MethodEngine.EngineFactory = () => { SimulatedTD td = new SimulatedTD { StateMilliseconds = 10 }; lock (Engines) Engines.Add(td); return td; };
        }

        public static void Init() { }

        public static BonanzaTDInstrument.BonanzaVolatileData NewMethod()
        {
            return (BonanzaTDInstrument.BonanzaVolatileData)BonanzaTDInstrument.NewMethod(null);
        }

        /// <summary>Opens a wrapper on a new simulated engine and returns both.</summary>
        public static KeyValuePair<MethodEngineWrapper, SimulatedTD> OpenEngine()
        {
            MethodEngineWrapper wrapper = new MethodEngineWrapper(BonanzaTDInstrument.OPT_BASE, new List<string> { Preferences.SharedObjectIP }, null);
            wrapper.Open(false);
            lock (Engines)
                return new KeyValuePair<MethodEngineWrapper, SimulatedTD>(wrapper, Engines[Engines.Count - 1]);
        }

        public static bool WaitUntil(Func<bool> condition)
        {
            for (int i = 0; i < 300 && !condition(); i++)
                Thread.Sleep(20);
            return condition();
        }
    }
}
