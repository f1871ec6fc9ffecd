using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Norrato.TOFDS;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.Instrument;
using Norrato.TOFDS.Instrument.BonanzaTD;
using Xunit;

namespace Program.Tests.F035
{
    public class SetupTests
    {
        public SetupTests() { Td.Init(); }

        [Fact]
        public void ConnectionSetupSavesTheSettings()
        {
            NewInstrumentSetup setup = (NewInstrumentSetup)BonanzaTDInstrument.InstrumentConnectionSetup(null, "<xml><LogExpiryDays>20</LogExpiryDays></xml>", new List<string> { "COM3" });
            NumericUpDown expiry = setup.Controls.Find("numericUpDownLogExpiry", true).Cast<NumericUpDown>().Single();
            Assert.Equal(20, expiry.Value);
            expiry.Value = 45;
            string saved = setup.ToXml();
            Assert.Contains("<LogExpiryDays>45</LogExpiryDays>", saved);
            Assert.Contains("<Item name=\"UpperOvenTemperature\">425</Item>", saved);
        }

        [Fact]
        public void ConnectionSetupKeepsAnAmpersandInALogPath()
        {
            NewInstrumentSetup setup = (NewInstrumentSetup)BonanzaTDInstrument.InstrumentConnectionSetup(null, "<xml><SystemLogPath>C:\\Logs\\R&amp;D</SystemLogPath></xml>", new List<string>());
            System.Xml.XmlDocument saved = new System.Xml.XmlDocument();
            saved.LoadXml(setup.ToXml());
            Assert.Equal("C:\\Logs\\R&D", saved.DocumentElement.SelectSingleNode("SystemLogPath").InnerText);
        }

        [Fact]
        public void StatusDigestSummarisesTheStatusBlock()
        {
            Dictionary<string, object> fields = new Dictionary<string, object>();
            fields["Unity..DeviceState"] = "Ready";
            fields["QueueStatus"] = "Run [Desorb]";
            MemoryStream block = new MemoryStream();
            BinaryFormatter bf = new BinaryFormatter();
            bf.Serialize(block, new StatusUpdateEventArgs(fields, DPAStatus.Running));
            bf.Serialize(block, "no error");
            string config = ((NewInstrumentSetup)BonanzaTDInstrument.InstrumentConnectionSetup(null, "<xml/>", new List<string>())).ToXml();
            BonanzaTDInstrument.TDStatusDigest digest = new BonanzaTDInstrument.TDStatusDigest(config, block.ToArray());
            Assert.StartsWith("Run [Desorb]", digest.SummaryString.Single());
        }

        [Fact]
        public void StatusDigestDecodesTheStatusBlock()
        {
            Dictionary<string, object> fields = new Dictionary<string, object>();
            fields["Unity..DeviceState"] = "Ready";
            fields["Unity.Oven.CurrentTemp"] = 249.5f;
            fields["Unity.Oven.TargetTemp"] = 250f;
            fields["QueueStatus"] = "Run [Desorb]";
            MemoryStream block = new MemoryStream();
            BinaryFormatter bf = new BinaryFormatter();
            bf.Serialize(block, new StatusUpdateEventArgs(fields, DPAStatus.Running));
            bf.Serialize(block, "no error");
            string config = ((NewInstrumentSetup)BonanzaTDInstrument.InstrumentConnectionSetup(null, "<xml/>", new List<string>())).ToXml();
            BonanzaTDInstrument.TDStatusDigest digest = new BonanzaTDInstrument.TDStatusDigest(config, block.ToArray());
            Assert.Equal(DPAStatus.Running, digest.StatusCode);
            StatusDigestEntry oven = digest.Categories.SelectMany(c => digest.CategoryItems(c, true)).Single(en => en.Name == "Oven");
            Assert.Equal(249.5, oven.Actual, 3);
            Assert.Equal(250, oven.SetPoint, 3);
        }
    }
}
