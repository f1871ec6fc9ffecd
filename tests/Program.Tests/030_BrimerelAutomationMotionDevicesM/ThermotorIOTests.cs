using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Brimerel.Automation.Motion.Devices.Common;
using Brimerel.Automation.Motion.Devices.MisaTo;
using ThermotorBusSimulator;
using Xunit;

namespace Program.Tests.F030
{
    public class ThermotorIOTests
    {
        private readonly SimulatedBus m_bus = new SimulatedBus();
        private readonly SimulatedModule m_module;
        private readonly ThermotorIO m_io;

        public ThermotorIOTests()
        {
            m_module = new SimulatedModule(3, 12, "2026-02-14", 40, 40) { Identifier = "IO-8", Options = "BCR,OUT16", SerialNumber = "SN-4711" };
            m_module.AddSetting("debounce", true, 0, 100, 10);
            m_module.AddSetting("threshold", false, 0.5f, 5.0f, 2.5f);
            m_bus.Modules.Add(m_module);
            m_io = new ThermotorIO(m_bus) { Address = ThermotorIO.DefaultModuleAddress };
        }

        [Fact]
        public void IdentifiesTheModule()
        {
            String id, options, buildDate, serial;
            UInt16 protocol, minProtocol, major, minor;
            m_io.Id(out id);
            m_io.Options(out options);
            m_io.Protocol(out protocol, out minProtocol);
            m_io.Version(out major, out minor, out buildDate);
            m_io.SerialNumberGet(out serial);
            Assert.Equal(new Object[] { "IO-8", "BCR,OUT16", (UInt16)2, (UInt16)1, (UInt16)3, (UInt16)12, "2026-02-14", "SN-4711" },
                new Object[] { id, options, protocol, minProtocol, major, minor, buildDate, serial });
        }

        [Fact]
        public void ReadsInputsAndSetsMaskedOutputs()
        {
            m_module.Inputs = 0x8421;
            m_module.SupplyVoltage = 23.5f;
            UInt16 inputs, outputs;
            Single voltage;
            m_io.Status(out inputs, out voltage);
            m_io.OutputsSet(0x00FF, 0xFFFF);
            m_io.OutputsSet(0x0F0F, 0x0100);
            m_io.OutputsGet(out outputs);
            Assert.Equal(0x8421, inputs);
            Assert.Equal(23.5f, voltage);
            Assert.Equal(0x01F0, outputs);
        }

        [Fact]
        public void DrivesTheBarCodeReader()
        {
            Boolean attached, busy, valid;
            UInt16 reads;
            String code;
            Int32 value;
            m_module.BarcodeInView = "4006381333931";
            m_io.BCRTriggerRead();
            m_module.BarcodeInView = null;
            m_io.BCRTriggerRead();
            m_io.BCRStatus(out attached, out busy, out reads);
            Assert.True(attached && !busy && reads == 2);
            m_io.BCRNextRead(out valid, out code);
            Assert.True(valid);
            Assert.Equal("4006381333931", code);
            m_io.BCRNextRead(out valid, out code);
            Assert.False(valid);

            m_io.BCRTriggerRead();
            m_io.BCRFlush();
            m_io.BCRNextRead(out valid, out code);
            Assert.False(valid);

            m_io.BCRTarget(true);
            Assert.True(m_module.BcrTarget);
            m_io.BCRParameterSet(0x0102, -70000);
            m_io.BCRParameterGet(0x0102, out value);
            Assert.Equal(-70000, value);
            m_io.BCRReset();
            m_io.BCRParameterGet(0x0102, out value);
            Assert.Equal(0, value);
            Assert.False(m_module.BcrTarget);
        }

        [Fact]
        public void AcquiresAnImageRegionIn64ByteBlocks()
        {
            m_io.BCRTakePicture();
            m_io.BCRAcquireImage(0, 4, 2, 10, 10);
            Boolean available;
            Int32 remaining;
            m_io.BCRImageStatus(out available, out remaining);
            Assert.True(available);
            Assert.Equal(100, remaining);

            MemoryStream image = new MemoryStream();
            UInt16 length;
            Byte[] data;
            do
            {
                m_io.BCRGetImageData(out length, out data);
                Assert.Equal(64, data.Length);
                image.Write(data, 0, length);
            }
            while (length == 64);
            Assert.Equal(36, length);
            m_io.BCRImageStatus(out available, out remaining);
            Assert.False(available);
            Byte[] pixels = image.ToArray();
            Assert.Equal(100, pixels.Length);
            Assert.Equal(m_module.Scene[(2 * 32) + 4], pixels[0]);
            Assert.Equal(m_module.Scene[(11 * 32) + 13], pixels[99]);
        }

        [Fact]
        public void ManagesSettingsAndConfiguration()
        {
            m_io.KeyRewind();
            String key;
            String keys = "";
            do
            {
                m_io.KeyGetNext(out key);
                keys += key + ";";
            }
            while (key.Length > 0);
            Assert.Equal("address;debounce;threshold;;", keys);

            Boolean isInt;
            Single min, max, value;
            m_io.SettingInfo("threshold", out isInt, out min, out max);
            Assert.Equal(new Object[] { false, 0.5f, 5.0f }, new Object[] { isInt, min, max });

            m_io.SettingSet("threshold", 4.25f);
            m_io.ConfigSave();
            m_io.SettingSet("threshold", 1.0f);
            m_io.ConfigLoad();
            m_io.SettingGet("threshold", out value);
            Assert.Equal(4.25f, value);
            m_io.ConfigDefault();
            m_io.SettingGet("threshold", out value);
            Assert.Equal(2.5f, value);
        }

        [Fact]
        public void MaintainsTheModule()
        {
            m_io.SerialNumberSet("SN-0815-ABCDEFGHIJKLMNOP");
            m_io.SettingSet("debounce", 55);
            m_io.Reset();
            String serial;
            Single debounce;
            m_io.SerialNumberGet(out serial);
            m_io.SettingGet("debounce", out debounce);
            Assert.Equal("SN-0815-ABCDEFGHIJKL", serial);
            Assert.Equal(10, debounce);

            m_io.BootLoader(ThermotorIO.BootLoaderMagic);
            Assert.True(m_module.InLoader);
            Assert.Throws<TransportLayerException>(() => m_io.Reset());
        }

        [Fact]
        public void ModuleErrorsRaiseThermotorIOException()
        {
            Single value;
            ThermotorIOException noKey = Assert.Throws<ThermotorIOException>(() => m_io.SettingGet("nosuchkey", out value));
            Assert.Equal((Int32)ThermotorIO.ModuleErrorCodes.NoKey, noKey.ModuleErrorCode);
            Assert.Equal("The specified configuration key does not exist.", noKey.Message);

            Assert.Equal(33, Assert.Throws<ThermotorIOException>(() => m_io.BootLoader(0x12345678)).ModuleErrorCode);
            Assert.Equal(33, Assert.Throws<ThermotorIOException>(() => m_io.SettingSet("debounce", 2.5f)).ModuleErrorCode);
            m_module.BcrAttached = false;
            ThermotorIOException bcr = Assert.Throws<ThermotorIOException>(() => m_io.BCRTriggerRead());
            Assert.Equal(0x30, bcr.ModuleErrorCode);
            Assert.Equal("Unknown ModuleErrorCode.", ThermotorIO.ModuleErrorCodesToString((ThermotorIO.ModuleErrorCodes)7));

            BinaryFormatter formatter = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();
            formatter.Serialize(stream, bcr);
            stream.Position = 0;
            Assert.Equal(0x30, ((ThermotorIOException)formatter.Deserialize(stream)).ModuleErrorCode);
        }
    }
}
