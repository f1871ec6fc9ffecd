using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.Interfaces.AcquisitionService_V1;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Configuration;
using BrimerelFisher.Foundation.Data;
using Xunit;

namespace Program.Tests.F057
{
    public class AcquisitionTests
    {
        private static AcquisitionSequence MakeSequence()
        {
            var parameters = new AcquisitionParameters("analyst", false, DeviceOperatingMode.Standby, new[] { "Pump", "", "Detector" })
            {
                StartDeviceIndex = 2,
                TrayName = "Tray A",
                PreAcquisitionProgram = new BrimerelFisher.Foundation.Data.Program("prep.exe /x", true),
                UserLabels = new[] { "L1", "L2", "L3" }
            };
            var sample = new AcquisitionSample { SampleName = "S1", Vial = "A:1", InjectionVolume = 2.5, SampleType = SampleType.Standard, Barcode = "BC1" };
            sample.UserText[0] = "a";
            sample.UserText[2] = "c";
            return new AcquisitionSequence("Seq1", new AcquisitionSampleCollection { sample }, parameters, BracketType.Open) { ApplicationName = "App" };
        }

        [Fact]
        public void SequenceSerializesAndRebuildsFromXml()
        {
            var sequence = MakeSequence();
            string xml = sequence.SerializedWcfDataContract;
            Assert.Contains("DataContractAcquisitionSequence", xml);

            var rebuilt = AcquisitionSequence.Create(xml);
            Assert.Equal(sequence.Id, rebuilt.Id);
            Assert.Equal(new object[] { "Seq1", "App", BracketType.Open }, new object[] { rebuilt.Name, rebuilt.ApplicationName, rebuilt.BracketType });
            Assert.True(rebuilt.HasPreAcquisitionProgram);
            Assert.False(rebuilt.HasPostAcquisitionProgram);

            var parameters = rebuilt.AcquisitionParameters;
            Assert.Equal(new[] { "Pump", "Detector" }, parameters.DeviceNames);   // empty device names left out
            Assert.Equal(new object[] { "analyst", false, DeviceOperatingMode.Standby, 2, "Tray A", "prep.exe /x", true },
                new object[] { parameters.UserName, parameters.ShouldStartWhenReady, parameters.PostRunMode, parameters.StartDeviceIndex,
                    parameters.TrayName, parameters.PreAcquisitionProgram.CommandLine, parameters.PreAcquisitionProgram.RunSynchronously });
            Assert.Equal(20, parameters.UserLabels.Length);
            Assert.Equal(new[] { "L1", "L2", "L3", "" }, parameters.UserLabels.Take(4));

            var sample = Assert.Single(rebuilt.AcquisitionSamples);
            var original = sequence.AcquisitionSamples[0];
            Assert.Equal(new object[] { original.Id, "S1", "A:1", 2.5, SampleType.Standard },
                new object[] { sample.Id, sample.SampleName, sample.Vial, sample.InjectionVolume, sample.SampleType });
            Assert.Null(sample.Barcode);   // written but not read back
            Assert.Equal(new[] { "a", "", "c" }, sample.UserText.Take(3));   // empty texts keep their positions

            Assert.Null(AcquisitionSequence.Create(""));
        }

        [Fact]
        public void UserLabelsArePaddedToTwentyAndMoreAreRefusedOrIgnored()
        {
            var noProgram = new BrimerelFisher.Foundation.Data.Program(string.Empty, false);
            var padded = new DataContractAcquisitionParameters("u", true, DeviceOperatingMode.On, new List<string>(), 0, "",
                new[] { "x" }, noProgram, noProgram, "");
            Assert.Equal(20, padded.UserLabels.Count);
            Assert.Equal(new[] { "x", "" }, padded.UserLabels.Take(2));

            var tooMany = Enumerable.Range(0, 21).Select(i => "L" + i).ToList();
            var ex = Assert.Throws<ArgumentException>(() => new DataContractAcquisitionParameters("u", true, DeviceOperatingMode.On,
                new List<string>(), 0, "", tooMany, noProgram, noProgram, ""));
            Assert.Equal("A sequence cannot have more than 20 user labels.", ex.Message);

            // A message carrying more than 20 labels: Create keeps the first 20.
            var message = new DataContractAcquisitionParameters();
            message.UserLabels.Clear();
            message.UserLabels.AddRange(tooMany);
            var xml = DataContractSerializationHelper.ToXml(new DataContractAcquisitionSequence { Name = "S", AcquisitionParameters = message });
            var labels = AcquisitionSequence.Create(xml).AcquisitionParameters.UserLabels;
            Assert.Equal(20, labels.Length);
            Assert.Equal("L19", labels[19]);
        }

        [Fact]
        public void SequenceValidatesNameBracketTypeAndParameters()
        {
            var sequence = MakeSequence();
            Assert.Throws<ArgumentNullException>(() => sequence.Name = null);
            Assert.Throws<ArgumentOutOfRangeException>(() => sequence.BracketType = (BracketType)99);
            Assert.Throws<ArgumentNullException>(() => new AcquisitionSequence("S", (AcquisitionParameters)null));
            Assert.Equal(BracketType.Open, sequence.BracketType);
        }

        [Fact]
        public void CloneCopiesSamplesAndParametersDeeply()
        {
            var sequence = MakeSequence();
            var clone = (AcquisitionSequence)sequence.Clone();
            Assert.Equal(sequence.Id, clone.Id);

            clone.AcquisitionSamples[0].UserText[0] = "changed";
            clone.AcquisitionSamples.Add(new AcquisitionSample());
            clone.AcquisitionParameters.UserLabels[0] = "changed";
            clone.AcquisitionParameters.PreAcquisitionProgram.CommandLine = "changed";

            Assert.Single(sequence.AcquisitionSamples);
            Assert.Equal("a", sequence.AcquisitionSamples[0].UserText[0]);
            Assert.Equal("L1", sequence.AcquisitionParameters.UserLabels[0]);
            Assert.Equal("prep.exe /x", sequence.AcquisitionParameters.PreAcquisitionProgram.CommandLine);
        }

        [Fact]
        public void SequencePartsTravelAsTypedExtensionMessages()
        {
            var sample = new DataContractAcquisitionSample { SampleName = "S1", Vial = "B:2" };
            sample.UserText.Add("t");
            var time = new DateTime(2020, 1, 2, 3, 4, 5);
            var message = DataContractAcquisitionSample.Create(time, PeerType.AcquisitionService, sample);
            Assert.Equal(DataContractAcquisitionSample.MessageType, message.MessageType);
            Assert.Equal(ExchangeType.Event, message.ExchangeType);
            Assert.True(message.OriginatorType == PeerType.AcquisitionService);

            var read = DataContractAcquisitionSample.Create(message);
            Assert.Equal(new object[] { sample.Id, "S1", "B:2", "t" }, new object[] { read.Id, read.SampleName, read.Vial, read.UserText.Single() });

            // Another message type gives null; a broken body of the right type gives the plain exception.
            Assert.Null(DataContractAcquisitionParameters.Create(message));
            var program = DataContractAcquisitionProgram.Create(DataContractAcquisitionProgram.Create(time, PeerType.LcDevice, "run.cmd", true));
            Assert.Equal("run.cmd", program.CommandLine);
            var broken = new VIExtensionMessage(time, PeerType.LcDevice, ExchangeType.Event, DataContractAcquisitionSequence.MessageType, "<x/>");
            var ex = Assert.Throws<Exception>(() => DataContractAcquisitionSequence.Create(broken));
            Assert.Equal("VIExtensionMessage doesn't contain VIExtensionAcquisitionSequence", ex.Message);
        }

        [Fact]
        public void RunStateInfoRoundTripsThroughXml()
        {
            Guid sequenceId = Guid.NewGuid(), sampleId = Guid.NewGuid();
            var info = new RunStateInfo(RunState.Paused, "Waiting for tray", sequenceId, sampleId);
            var read = RunStateInfo.Create(info.SerializedWcfDataContract);
            Assert.Equal(new object[] { RunState.Paused, "Waiting for tray", sequenceId, sampleId },
                new object[] { read.RunState, read.RunStateAlias, read.SequenceId, read.SampleId });
            Assert.Null(RunStateInfo.Create(null));
        }

        [Fact]
        public void DeviceStatusInfoTellsErrorAndDetached()
        {
            var device = new DeviceInfo("Pump1", "LcDevice", "Gradient pump");
            Func<DeviceStatus, DeviceStatusInfo> info = status => new DeviceStatusInfo(device, status);
            Assert.Equal(new[] { false, true, true, true }, new[] { DeviceStatus.Ready, DeviceStatus.NotConnected, DeviceStatus.Error, DeviceStatus.ServerFailed }.Select(s => info(s).IsError));
            Assert.Equal(new[] { false, true }, new[] { DeviceStatus.Error, DeviceStatus.ServerFailed }.Select(s => info(s).IsDetached));

            var wire = DataContractSerializationHelper.FromXml<DataContractDeviceStatusInfo>(info(DeviceStatus.ServerFailed).SerializedWcfDataContract);
            Assert.Equal(new object[] { "Pump1", "LcDevice", "Gradient pump", DeviceStatus.ServerFailed, true, true },
                new object[] { wire.Name, wire.DeviceType, wire.Description, wire.Status, wire.IsError, wire.IsDetached });
        }

        [Fact]
        public void PeerTypesByNameGuidAndEntity()
        {
            var lc = PeerType.GetPeerType("LcDevice");
            Assert.Equal("LcDevice", lc.FriendlyName);
            Assert.True(lc == PeerType.GetPeerType(new Guid(lc.StringRepresentation)));
            Assert.Null(PeerType.GetPeerType("Nothing"));
            Assert.Null(PeerType.GetPeerType(Guid.NewGuid()));
            Assert.True(PeerType.GetPeerType("Nothing") == null && lc != null && !lc.Equals(null));
            Assert.Single(new[] { lc, PeerType.LcDevice, PeerType.GetPeerType("LcDevice") }.Distinct());
            Assert.Equal("OtherDevice", new PeerType(Guid.Empty).FriendlyName);

            Assert.Equal(new[] { "GcDevice", "All" }, PeerType.ConvertFromFriendlyNames(new[] { "GcDevice", "bogus", "All" }).Select(p => p.FriendlyName));
            Assert.Equal(new[] { "MsDevice" }, PeerType.ConvertFromStringRepresentations(
                new[] { PeerType.MsDevice.StringRepresentation, Guid.NewGuid().ToString(), "not a guid" }).Select(p => p.FriendlyName));

            Assert.True(PeerType.ContainDevice(new List<PeerType> { PeerType.Applications, PeerType.AsDevice }));
            Assert.True(PeerType.ContainDevice(new List<PeerType> { PeerType.AllDevices }));
            Assert.False(PeerType.ContainDevice(new List<PeerType> { PeerType.All, PeerType.Applications, PeerType.CustomType }));

            var entity = new PeerType("instrument-7");
            Assert.True(entity.IsEntity);
            Assert.Equal(SystemIdentityUtility.ToDeterministicGuid("instrument-7"), entity.EntityId);
            Assert.True(entity == new PeerType("instrument-7"));
            Assert.True(entity != new PeerType("instrument-8"));
            Assert.Equal(Guid.Empty, lc.EntityId);
        }

        [Fact]
        public void NetMsmqBindingAndQueueUris()
        {
            var binding = NetMsmqBindingHelper.DefaultBinding;
            Assert.False(binding.ExactlyOnce);
            Assert.False(binding.Durable);
            Assert.Equal(System.ServiceModel.NetMsmqSecurityMode.None, binding.Security.Mode);
            Assert.Equal(TimeSpan.FromMinutes(30), binding.SendTimeout);
            Assert.Equal(int.MaxValue, binding.MaxReceivedMessageSize);

            Assert.Equal("net.msmq://localhost/private/DataAcquisitionQueue", NetMsmqBindingHelper.GetDataAcquisitionRemoteServerUriString("127.0.0.1"));
            Assert.Equal("net.msmq://localhost/private/DeviceUserControlQueue", NetMsmqBindingHelper.DeviceUserControlServerLocalUri.ToString());
            Assert.Equal("", NetMsmqBindingHelper.GetDeviceUserControlRemoteServerUriString("::1"));
            Assert.Equal("", NetMsmqBindingHelper.GetDeviceUserControlRemoteServerUriString("not-an-address"));
        }

        [Fact]
        public void StringCompressorRoundTripsWithLengthHeader()
        {
            string text = string.Concat(Enumerable.Repeat("Säule-µ ", 500));
            string compressed = StringCompressor.Compress(text);
            Assert.Equal(System.Text.Encoding.UTF8.GetByteCount(text), BitConverter.ToInt32(Convert.FromBase64String(compressed), 0));
            Assert.True(compressed.Length < text.Length);
            Assert.Equal(text, StringCompressor.Decompress(compressed));
            Assert.Equal("", StringCompressor.Decompress(StringCompressor.Compress("")));
        }

        [Fact]
        public void DeterministicGuidAndMd5Hash()
        {
            Assert.Equal(SystemIdentityUtility.ToDeterministicGuid("Foundation Platform"), SystemIdentityUtility.ToDeterministicGuid("Foundation Platform"));
            Assert.NotEqual(SystemIdentityUtility.ToDeterministicGuid("a"), SystemIdentityUtility.ToDeterministicGuid("b"));
            Assert.Equal(Guid.Empty, SystemIdentityUtility.ToDeterministicGuid(null));
            // SHA1("abc") starts a9993e36 4706816a ba3e2571 7850c26c; the Guid takes the first 16 bytes.
            Assert.Equal(new Guid(new byte[] { 0xa9, 0x99, 0x3e, 0x36, 0x47, 0x06, 0x81, 0x6a, 0xba, 0x3e, 0x25, 0x71, 0x78, 0x50, 0xc2, 0x6c }),
                SystemIdentityUtility.ToDeterministicGuid("abc"));

            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", SystemIdentityUtility.GetMd5Hash("abc"));
            Assert.Throws<ArgumentNullException>(() => SystemIdentityUtility.GetMd5Hash(""));
        }
    }
}
