using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Brimerel.Vanquish.VWD;
using Mivotor.Torrerix.DDK.Implementation;
using Mivotor.Torrerix.Symbols;
using Xunit;

namespace Program.Tests.F018
{
    /// <summary>
    /// The Vanquish VWD driver as the instrument server joins it: VwdIDriverImp with a
    /// configuration in demo read mode, Init and Connect through the DDK stand-in, the driver's
    /// own virtual communication answering the firmware protocol.
    /// </summary>
    public class VanquishVWDDriverTests
    {
        internal static string DemoFile => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VanquishVWD_Demo.vvwd");

        internal static string Config(bool uv = true, bool vis = true, bool dac = true, bool cType = false, string demoFile = null,
            string extraChannels = "", bool relays = true)
        {
            string channels = string.Concat(Enumerable.Range(1, 4).Select(i =>
                $"<Channel ID='UV_VIS_{i}' Name='UV_VIS_{i}' Enabled='{(i <= 2 ? "true" : "false")}' Type='UV' Factor='1' Digits='3' Unit='mAU' AttachedChannelID='{i}' />"));
            return "<Configuration><Driver><DemoModeState>read</DemoModeState><DemoFile>" + (demoFile ?? DemoFile) + "</DemoFile></Driver>" +
                $"<Device ID='MainDevice' Name='UV' DeviceID='VWD' USBAddress=''><ModelType>{(cType ? 0 : 1)}</ModelType>" +
                $"<Subtype>{(cType ? "VC-D40-A" : "VF-D40-A")}</Subtype><UVLamp>{uv}</UVLamp><VISLamp>{vis}</VISLamp><DACBoard>{dac}</DACBoard></Device>" +
                "<Channels>" + channels + extraChannels + "</Channels>" +
                (relays ? "<Relays><Relay ID='vvwd_relay_1' Name='Relay_1' Enabled='true' IOIndex='0' /></Relays>" +
                          "<Inputs><Input ID='vvwd_input_1' Name='Input_1' Enabled='true' /></Inputs>" : "") +
                "</Configuration>";
        }

        internal sealed class Server : IDisposable
        {
            public readonly Ddk Ddk = new Ddk(new VwdIDriverImp());

            public Server(string configuration, bool connect = true)
            {
                Ddk.InitDriver(configuration);
                if (connect)
                {
                    Ddk.ConnectDriver();
                    Assert.True(WaitUntil(() => Str("UV.SerialNo") == "SimulationMode"), "connect sequence delivered");
                }
            }

            public Driver Driver => (Driver)typeof(VwdIDriverImp).GetField("m_CommonDriverClass", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Ddk.Driver);
            public int? Int(string path) => ((IIntProperty)Ddk.FindProperty(path)).Value;
            public double? Dbl(string path) => ((IDoubleProperty)Ddk.FindProperty(path)).Value;
            public string Str(string path) => ((IStringProperty)Ddk.FindProperty(path)).Value;
            public bool Published(string path)
            {
                PropertyBase p = Ddk.FindProperty(path);
                return p != null && !p.ExcludeFromSymbolTable && !((Device)p.Owner).ExcludeFromSymbolTable;
            }
            public bool Audited(string text) => Ddk.AuditTrail.Any(a => a.Text.Contains(text));
            public Channel Channel(string name) => (Channel)Ddk.FindDevice(name);
            public void Ok(string error) => Assert.Null(error);

            public bool WaitUntil(Func<bool> condition, double seconds = 8)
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

        [Fact]
        public void SymbolTableFollowsTheConfiguration()
        {
            using (Server full = new Server(Config(), connect: false))
            using (Server uvOnly = new Server(Config(vis: false, dac: false, relays: false), connect: false))
            using (Server cType = new Server(Config(cType: true), connect: false))
            {
                Assert.True(full.Published("UV.Visible_Lamp") && full.Published("UV.UV_Lamp") && full.Published("UV.Analog1_Range"));
                Assert.False(uvOnly.Published("UV.Visible_Lamp"));
                Assert.True(uvOnly.Published("UV.UV_Lamp"));
                Assert.False(uvOnly.Published("UV.Analog1_Range"));
                Assert.NotNull(full.Ddk.FindDevice("Relay_1"));
                Assert.Null(uvOnly.Ddk.FindDevice("Relay_1"));
                Assert.NotNull(full.Channel("UV_VIS_1"));
                Assert.Null(full.Channel("UV_VIS_3"));
                Assert.Equal("VF-D40-A", full.Str("UV.Model"));
                Assert.Equal("VC-D40-A", cType.Str("UV.Model"));
            }
        }

        [Fact]
        public void ConnectReadsTheStatusAndAuditsTheConnection()
        {
            using (Server server = new Server(Config()))
            {
                Assert.True(server.Audited("Connected to the detector VWD at USB address '' (serial number SimulationMode, firmware 00.00.00-a)"));
                Assert.True(server.Audited("Selftest failed because pressure is out of range. Code 4113."), "error log entry of the status package");
                Assert.Equal(1, server.Int("UV.UV_Lamp"));
                Assert.Equal("AG9814", server.Str("UV.UvLamp_SerialNo"));
                // wellness data: the system timer "222:50:00" in hours, the lamp's ignitions
                Assert.True(server.WaitUntil(() => server.Dbl("UV_Wellness.OperatingHours").HasValue));
                Assert.Equal(222.83, server.Dbl("UV_Wellness.OperatingHours").Value, 2);
                Assert.Equal(9, server.Int("UV_Wellness.UVLampIgnitions"));
                Assert.Equal(1, server.Int("UV.WvlCalibStatus"));
                // the detector reports its calibration status with the failed bit (0x80): Error
                server.Driver.OnSendResponse(new Brimerel.Vanquish.Utils.VanquishCommPackage { Response = "~Grating.Status=130" });
                Assert.Equal(2, server.Int("UV.WvlCalibStatus"));
                Assert.True(server.Audited("Error: wavelength calibration failed."));
                server.Ddk.DisconnectDriver();
                Assert.True(server.Audited("DeviceState = Disconnected"));
            }
        }

        [Fact]
        public void FirmwareOkOfTheStatusPackageSetsTheServiceFlag()
        {
            using (Server server = new Server(Config()))
            {
                Assert.True(server.WaitUntil(() => server.Int("UV_Service.FirmwareOK") == 1));
            }
        }

        [Fact]
        public void DebugFrameFillsTheOneServiceChannel()
        {
            string service = "<Channel ID='service_1' Name='Service_1' Enabled='true' Type='SERVICE' Factor='1' Digits='0' Unit='counts' />";
            using (Server server = new Server(Config(extraChannels: service)))
            {
                byte[] payload = new byte[44];
                payload[2] = 1;
                payload[3] = 0x2C;
                // eleven values, one service channel: the other ten values have no channel
                Assert.Null(Record.Exception(() => server.Driver.MainDevice.ParseDBG(1000, payload, 0)));
            }
        }

        [Fact]
        public void AcquisitionReplaysTheDemoFile()
        {
            using (Server server = new Server(Config()))
            {
                server.Ok(server.Ddk.RunCommand("UV_VIS_1.AcqOn", new string[0]));
                Assert.True(server.WaitUntil(() => server.Channel("UV_VIS_1").DataCount >= 90, 15), "data points of the demo file");
                server.Ok(server.Ddk.RunCommand("UV_VIS_1.AcqOff", new string[0]));
                var points = server.Channel("UV_VIS_1").LastPoints(1000);
                // the demo file's peak on channel 1: 50 mAU at 8 s
                double top = points.Max(p => p.Value);
                Assert.InRange(top, 45.0, 51.0);
                Assert.InRange(points.First(p => p.Value == top).Key, 7.8, 8.2);
            }
        }

        [Fact]
        public void RunWithoutDemoFileIsAudited()
        {
            string missing = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NoSuchFile.vvwd");
            using (Server server = new Server(Config(demoFile: missing)))
            {
                server.Ok(server.Ddk.RunCommand("UV_VIS_1.AcqOn", new string[0]));
                Assert.True(server.WaitUntil(() => server.Audited("The demo file '" + missing + "' does not exist")));
                Assert.Equal(0, server.Channel("UV_VIS_1").DataCount);
            }
        }
    }
}
