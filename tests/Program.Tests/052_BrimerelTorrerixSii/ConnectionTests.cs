using System;
using System.Linq;
using Brimerel.Torrerix.Sii;
using Brimerel.Torrerix.Sii.Interfaces;
using Mivotor.Torrerix.Instruments.Server;
using Mivotor.Torrerix.Instruments.Server.Simulation;
using Xunit;

namespace Program.Tests.F052
{
    [Collection("F052")]
    public class ConnectionTests
    {
        [Fact]
        public void GetInstrument_ConnectsByUri_AndRefusesAnUnknownInstrument()
        {
            using (var lab = new SiiLab())
            {
                Assert.True(InstrumentControllerConnection.IsConnected(lab.Instrument.SdkInstrument));
                Assert.True(lab.Instrument.SupportsSmartX);
                Assert.Contains(lab.LC1.AuditTrail, message => message.Text.Contains("subscribed to the events of LC1"));

                var e = Assert.Throws<SiiControlException>(() => SiiCtrl.GetInstrument(new Uri("net.tcp://localhost/LC9")));
                Assert.Equal("The instrument LC9 was not found on the instrument server localhost.", e.Message);
            }
        }

        [Fact]
        public void ChannelProperties_ListThe2DAnd3DChannelsOfTheSymbolTree()
        {
            using (var lab = new SiiLab())
            {
                var channels2D = lab.Instrument.GetChannel2DProperties();
                Assert.Equal(new[] { "Pump_Pressure", "UV_VIS_1", "UV_VIS_2" }, channels2D.Select(channel => channel.Name));
                Assert.Equal(SiiChannelType.Diagnostic, channels2D[0].ChannelType);
                Assert.Equal("mAU", channels2D[1].Unit);
                Assert.Equal(3, channels2D[1].Digits);
                Assert.Equal(-3000.0, channels2D[1].MinimumSignalValue);
                Assert.Equal("DAD_3D", lab.Instrument.GetChannel3DProperties().Single().Name);
            }
        }

        [Fact]
        public void KeepAlive_ReconnectsAndResubscribesWhenTheServerComesBack()
        {
            using (var lab = new SiiLab())
            {
                lab.Server.Stop();
                Assert.True(SiiLab.WaitFor(() => !InstrumentControllerConnection.IsConnected(lab.Instrument.SdkInstrument)));
                lab.Server = SimulatedInstrumentServer.Start();

                Assert.True(SiiLab.WaitFor(() => lab.LC1.AuditTrail.Any(message => message.Text.Contains("subscribed"))));
                Assert.True(SiiLab.WaitFor(() => InstrumentControllerConnection.IsConnected(lab.Instrument.SdkInstrument)));
                Assert.Equal(3, lab.Instrument.GetChannel2DProperties().Count);
            }
        }
    }
}
