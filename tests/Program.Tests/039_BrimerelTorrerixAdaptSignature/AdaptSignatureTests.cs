using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Brimerel.Torrerix.Adapt.Signature.Library;
using Brimerel.Torrerix.Adapt.Signature.Library.Interfaces;
using Brimerel.Torrerix.Adapt.Signature.Library.Models;
using Brimerel.Torrerix.Ardia.InstrumentAccess.Connector.Implementations;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Program.Tests.F039
{
    /// <summary>
    /// Runs the library as the tray application does, on instruments of the connector stand-in
    /// (root module Pump of model X1 with a Degasser, and a Detector without templates) and on the
    /// templates shipped with the library.
    /// </summary>
    public class AdaptSignatureTests : IDisposable
    {
        private static readonly string s_LibraryDir = Path.GetDirectoryName(typeof(AdaptSignatureLibrary).Assembly.Location);
        private static readonly string s_ConfigFile = Path.Combine(s_LibraryDir, "BrimerelTorrerixAdaptSignature.config");
        private static readonly string s_SignaturesDir = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Mivotor", "Torrerix", "Instruments", "Signatures");

        private readonly string m_ShippedConfig = File.ReadAllText(s_ConfigFile);
        private readonly string m_InstrumentsFile = Path.GetTempFileName();
        private readonly string m_Name = "LC" + Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly List<SerializedSignatureWithId> m_Updates = new List<SerializedSignatureWithId>();
        private IAdaptSignature m_Library;

        public void Dispose()
        {
            m_Library?.Dispose();
            File.WriteAllText(s_ConfigFile, m_ShippedConfig);
            File.Delete(m_InstrumentsFile);
            if (Directory.Exists(s_SignaturesDir))
            {
                Directory.GetDirectories(s_SignaturesDir, m_Name + "-*").ToList().ForEach(d => Directory.Delete(d, true));
                Directory.GetFiles(s_SignaturesDir, "Declaration-*").Where(f => File.ReadAllText(f).Contains(m_Name)).ToList().ForEach(File.Delete);
            }
        }

        private static string Instrument(string name)
        {
            return $@"<Instrument Name=""{name}"">
  <Device Name=""Pump"" Type=""Pump""><Symbol Name=""ModelNo"" Value=""X1"" /><Symbol Name=""SerialNumber"" Value=""4711"" />
    <Symbol Name=""Pressure"" Value=""100"" Unit=""bar"" /><Symbol Name=""Flow"" Value=""1"" /><Symbol Name=""FlowSetpoint"" Value=""1"" />
    <Device Name=""Degasser""><Symbol Name=""ModelNo"" Value=""DG1"" /><Symbol Name=""SerialNumber"" Value=""88"" /><Symbol Name=""Vacuum"" Value=""42"" /></Device>
  </Device>
  <Device Name=""Detector""><Symbol Name=""ModelNo"" Value=""UV9"" /></Device>
</Instrument>";
        }

        private CmInstrument Start(string hourlyInterval = null, bool publishLocally = false)
        {
            if (hourlyInterval != null)
            {
                File.WriteAllText(s_ConfigFile, $@"<configuration><appSettings><add key=""publishLocally"" value=""{publishLocally}"" />
<add key=""HourlyPublishingInterval"" value=""{hourlyInterval}"" /></appSettings></configuration>");
            }
            File.WriteAllText(m_InstrumentsFile, "<Instruments>" + Instrument(m_Name) + "</Instruments>");
            TorrerixAccess.InstrumentsFile = m_InstrumentsFile;
            m_Library = AdaptSignatureLibrary.LoadIAdaptSignature();
            m_Library.SignatureUpdates += (sender, e) =>
            {
                lock (m_Updates)
                {
                    m_Updates.AddRange(e.SerializedSignaturePacketsWithId);
                }
            };
            return Find(m_Name);
        }

        private static CmInstrument Find(string name)
        {
            return new TorrerixAccess().TorrerixImplementation.LocalInstruments.OfType<CmInstrument>().Single(i => i.Name == name);
        }

        /// <summary>
        /// The signature node of the first update of the instrument whose facets hold an item of
        /// the given type, or null when none came in time.
        /// </summary>
        private JObject WaitForSignature(string instrument, string itemType, double seconds = 10)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                lock (m_Updates)
                {
                    var found = m_Updates.Where(u => u.InstrumentName == instrument && u.RootModuleName == "Pump")
                        .Select(u => (JObject)JObject.Parse(u.Signature)["@graph"].Single(n => (string)n["@type"] == "adapt:Signature"))
                        .FirstOrDefault(s => s["facet"].Any(f => (string)f["@type"] == itemType));
                    if (found != null)
                    {
                        return found;
                    }
                }
                Thread.Sleep(200);
            }
            return null;
        }

        private static List<JToken> Items(JObject signature, string specification)
        {
            return signature["facet"].Where(f => (string)f["specification"] == specification).ToList();
        }

        [Fact]
        public void PublishesOnTheConfiguredTimer_AndWritesLocally()
        {
            var lc = Start("0.0005", true);
            lc.SetSymbolValue("Pump.Pressure", "130");

            var signature = WaitForSignature(m_Name, "adapt:Observation");
            Assert.NotNull(signature);
            Assert.Equal(130.0, (double)Items(signature, "spec:Pressure").Single()["payload"]["numericValue"]);
            Assert.Equal("Signature of instrument " + m_Name + " (X1)", (string)signature["prefLabel"]);
            var local = Directory.GetFiles(Path.Combine(s_SignaturesDir, m_Name + "-Pump"), "Signature-*.json", SearchOption.AllDirectories);
            Assert.Contains(local, f => File.ReadAllText(f).Contains("spec:Pressure"));
        }

        [Fact]
        public void ItemsFollowTheirTriggers_AndAnErrorItemPublishesAtOnce()
        {
            var lc = Start("1", false);
            lc.SetSymbolValue("Pump.Pressure", "130");
            lc.SetSymbolValue("Pump.Pressure", "130");
            lc.SetSymbolValue("Pump.Flow", "1.5");
            lc.SetSymbolValue("Pump.Flow", "3");
            lc.AddLogItem("Pump started", "Info", "PUMP_STARTED", "Pump");
            lc.AddLogItem("Leak at the detector cell", "Error", "E7", "Detector");
            lc.AddLogItem("Leak at the pump seal", "Error", "E7", "Pump");

            var signature = WaitForSignature(m_Name, "adapt:Error");
            Assert.NotNull(signature);
            // changed: once for 130; expression "Flow > 2": only for 3; always: on each of 4 updates.
            Assert.Single(Items(signature, "spec:Pressure"));
            Assert.Equal(3.0, (double)Items(signature, "spec:Flow").Single()["payload"]["numericValue"]);
            Assert.Equal(4, Items(signature, "spec:Vacuum").Count);
            Assert.StartsWith("DG1.88:", (string)Items(signature, "spec:Vacuum")[0]["@id"]);
            // Events from the audit trail: by resource id, and by message on the Pump only.
            Assert.Equal("Pump started", (string)Items(signature, "spec:PumpState").Single()["message"]);
            Assert.Equal("Leak at the pump seal", (string)Items(signature, "spec:Leak").Single()["message"]);
            Assert.False(Directory.Exists(Path.Combine(s_SignaturesDir, m_Name + "-Pump")));
        }

        [Fact]
        public void PublishesDeclarationsAtStart_AndAnswersRequests()
        {
            Start();
            var declaration = WaitForSignature(m_Name, "adapt:Declaration");
            Assert.NotNull(declaration);
            var components = declaration["facet"][0]["declarationOf"];
            Assert.Equal(new[] { "X1.4711", "DG1.88" }, components.Select(c => (string)c["@id"]));
            Assert.Equal(new[] { "DG1.88" }, components[0]["components"].Select(c => (string)c));

            var replies = m_Library.GetDeclarationSignaturePerRootModule(new List<DeclarationSignatureRootModuleRequest>
            {
                new DeclarationSignatureRootModuleRequest { RequestId = "r1", InstrumentName = m_Name, RootModuleName = "Pump" },
                new DeclarationSignatureRootModuleRequest { RequestId = "r2", InstrumentName = m_Name, RootModuleName = "Detector" }
            });
            Assert.Equal(new[] { "r1", "r2" }, replies.Select(r => r.RequestId));
            Assert.Contains("\"spec:DegasserModule\"", replies[0].Signature);
            Assert.Null(replies[1].Signature);
        }

        [Fact]
        public void AnswersNoDeclarationsWithoutInstruments()
        {
            TorrerixAccess.InstrumentsFile = m_InstrumentsFile + ".none";
            m_Library = AdaptSignatureLibrary.LoadIAdaptSignature();
            Assert.Null(m_Library.GetDeclarationSignaturePerRootModule(new List<DeclarationSignatureRootModuleRequest>
            {
                new DeclarationSignatureRootModuleRequest { RequestId = "r1", InstrumentName = m_Name, RootModuleName = "Pump" }
            }));
        }

        [Fact]
        public void AggregatesAValueOverItsInterval()
        {
            var lc = Start("1", false);
            foreach (var pressure in new[] { "10", "20", "30" })
            {
                lc.SetSymbolValue("Pump.Pressure", pressure);
            }
            Thread.Sleep(TimeSpan.FromSeconds(61));
            lc.SetSymbolValue("Pump.Pressure", "40");
            lc.AddLogItem("Leak at the pump seal", "Error", "E7", "Pump");

            var signature = WaitForSignature(m_Name, "adapt:Error");
            var payload = Items(signature, "spec:PressureStatistics").Single()["payload"];
            Assert.Equal("adapt:Aggregation", (string)payload["@type"]);
            var statistics = JObject.Parse((string)payload["@value"]);
            Assert.Equal(4, (int)statistics["count"]);
            Assert.Equal(10.0, (double)statistics["min"]);
            Assert.Equal(40.0, (double)statistics["max"]);
            Assert.Equal(25.0, (double)statistics["mean"]);
            Assert.Equal(12.91, (double)statistics["standardDeviation"], 2);
        }

        [Fact]
        public void FollowsConfigurationChanges_AndPublishesOnlyChangedDeclarations()
        {
            Start();
            Assert.NotNull(WaitForSignature(m_Name, "adapt:Declaration"));
            var added = m_Name + "B";
            File.WriteAllText(m_InstrumentsFile, "<Instruments>" + Instrument(m_Name) + Instrument(added) + "</Instruments>");
            var reports = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Mivotor", "Torrerix", "Instrument Configuration Reports");
            var report = Path.Combine(reports, m_Name + ".xml");
            File.WriteAllText(report, "<report />");
            try
            {
                // Reports are read about 61 s after the last one arrived.
                Assert.NotNull(WaitForSignature(added, "adapt:Declaration", 90));
                lock (m_Updates)
                {
                    Assert.Single(m_Updates, u => u.InstrumentName == m_Name);
                }
                Find(added).AddLogItem("Leak at the pump seal", "Error", "E7", "Pump");
                Assert.NotNull(WaitForSignature(added, "adapt:Error"));
            }
            finally
            {
                File.Delete(report);
            }
        }
    }
}
