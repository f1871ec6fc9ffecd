using System;
using System.Collections.Generic;
using System.IO;
using Norrato.TOFDS;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.Instrument;
using Xunit;

namespace Program.Tests.F035
{
    public class MethodTests
    {
        public MethodTests() { Td.Init(); }

        [Fact]
        public void SavedMethodLoadsWithItsModeAndValues()
        {
            BonanzaTDInstrument.BonanzaVolatileData method = Td.NewMethod();
            Assert.Equal("250", method.mapParameters["OvenTemperature"]);
            method.SetConfigValue("OvenTemperature", "300", 1);
            MemoryStream ms = new MemoryStream();
            string description = null;
            BonanzaTDInstrument.SaveMethod(method, new BinaryWriter(ms), ref description);
            Assert.StartsWith("Version=5", description);
            ms.Position = 0;
            BonanzaTDInstrument.BonanzaVolatileData loaded = (BonanzaTDInstrument.BonanzaVolatileData)BonanzaTDInstrument.LoadMethod(null, new BinaryReader(ms), description);
            Assert.Equal(method.sMethodMode, loaded.sMethodMode);
            Assert.Equal("300", loaded.mapParameters["OvenTemperature"]);
        }

        [Fact]
        public void MethodBecomesPDStringAndBack()
        {
            BonanzaTDInstrument instrument = new BonanzaTDInstrument(null);
            BonanzaTDInstrument.BonanzaVolatileData method = Td.NewMethod();
            method.SetConfigValue("DesorbTime", "7", 1);
            instrument.VData = method;
            string sm = "x";
            string pd = instrument.BuildPDString(ref sm);
            Assert.Equal("", sm);
            Assert.Contains("DesorbTime=7", pd);
            BonanzaTDInstrument.BonanzaVolatileData back = (BonanzaTDInstrument.BonanzaVolatileData)BonanzaTDInstrument.MethodFromPD(pd);
            Assert.Equal(method.sMethodMode, back.sMethodMode);
        }

        [Fact]
        public void DefaultMethodsAreFilteredByConfiguration()
        {
            MethodDefinition[] defaults = BonanzaTDInstrument.DefaultMethods("");
            Assert.Equal("TD - Standard two-stage desorption", defaults[0].m_desc);
            int config = defaults[0].MethodIndex & ~31;
            byte[] key = new byte[16];
            Func<int, Guid> id = c => { byte[] b = (byte[])key.Clone(); BitConverter.GetBytes((short)c).CopyTo(b, 14); return new Guid(b); };
            List<Guid> hidden = BonanzaTDInstrument.HideMethods(new List<Guid> { id(config + 1), id(config | (1 << 7)) }, key);
            Assert.Equal(new[] { id(config | (1 << 7)) }, hidden);
        }
    }
}
