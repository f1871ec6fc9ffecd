namespace Program.Tests.F033
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Flux.Rheos.Driver;
    using Flux.Torrerix.Fluspeed.Shared;
    using Mivotor.Torrerix.Symbols;
    using Xunit;

    public class FluspeedSharedTests
    {
        static DeviceInfo Device(string id, double maxFlow)
        {
            var info = new DeviceInfo();
            info.ConnectionInfo.DeviceId = id;
            info.HardwareCapabilities.MaxSupportedFlowRate = maxFlow;
            info.HardwareCapabilities.DigInCount = 2;
            return info;
        }

        [Fact]
        public void DriverDialogMessagesSurviveSerialization()
        {
            var response = new DeviceEnumerationResponse();
            response.DeviceInfos.Add(Device("A1", 10.0));
            response.DeviceInfos.Add(Device("B2", 5.0));

            var back = ObjectSerializer.Deserialize<DeviceEnumerationResponse>(ObjectSerializer.Serialize(response));

            Assert.Equal(new[] { "Serial: A1", "Serial: B2" }, back.DeviceInfos.Select(d => d.ToString()));
            Assert.Equal(new[] { 10.0, 5.0 }, back.DeviceInfos.Select(d => d.HardwareCapabilities.MaxSupportedFlowRate));
            Assert.Equal(PumpTypeCode.UHPLC, back.DeviceInfos[1].HardwareCapabilities.PumpType.Code);
            Assert.Equal(2, back.DeviceInfos[1].HardwareCapabilities.DigInCount);

            var request = new SendReceiveRequest { Emulated = true, Version = Definitions.CurrentVersion, Code = SendReceiveRequest.RequestCode.GetHardwareCapabilities, Request = ObjectSerializer.Serialize(new HardwareCapabilitiesRequest()) };
            var request2 = ObjectSerializer.Deserialize<SendReceiveRequest>(ObjectSerializer.Serialize(request));
            Assert.Equal(new object[] { true, 1, SendReceiveRequest.RequestCode.GetHardwareCapabilities }, new object[] { request2.Emulated, request2.Version, request2.Code });
            Assert.Equal(Definitions.DefaultDeviceId, ObjectSerializer.Deserialize<HardwareCapabilitiesRequest>(request2.Request).ConnectionInfo.DeviceId);

            var reply = new SendReceiveResponse { Version = 1, Code = SendReceiveResponse.ResponseCode.Failure, Description = "Druck > 100 bar, µl", Response = "" };
            var reply2 = ObjectSerializer.Deserialize<SendReceiveResponse>(ObjectSerializer.Serialize(reply));
            Assert.Equal(new object[] { 1, SendReceiveResponse.ResponseCode.Failure, reply.Description, "" }, new object[] { reply2.Version, reply2.Code, reply2.Description, reply2.Response });
        }

        [Fact]
        public void CompressedTextRoundTripsWithUtf8LengthHeader()
        {
            string text = string.Concat(Enumerable.Repeat("Fluss 1,5 µl/min; ", 50));
            string packed = StringCompressor.Compress(text);

            byte[] raw = Convert.FromBase64String(packed);
            Assert.Equal(Encoding.UTF8.GetByteCount(text), BitConverter.ToInt32(raw, 0));
            Assert.True(raw.Length < text.Length);
            Assert.Equal(text, StringCompressor.Decompress(packed));
            Assert.Equal("", StringCompressor.Decompress(StringCompressor.Compress("")));
        }

        [Fact]
        public void CorruptCompressedDataIsRefused()
        {
            Assert.Throws<InvalidDataException>(() => StringCompressor.Decompress(Convert.ToBase64String(new byte[3])));
            byte[] negative = Convert.FromBase64String(StringCompressor.Compress("abc"));
            BitConverter.GetBytes(-1).CopyTo(negative, 0);
            Assert.Throws<InvalidDataException>(() => StringCompressor.Decompress(Convert.ToBase64String(negative)));
        }

        [Fact]
        public void DeviceInfoCopyIsDeep()
        {
            DeviceInfo original = Device("123", 8.0);
            var copy = (DeviceInfo)original.Clone();

            Assert.NotSame(original.ConnectionInfo, copy.ConnectionInfo);
            Assert.NotSame(original.HardwareCapabilities, copy.HardwareCapabilities);
            copy.ConnectionInfo.DeviceId = "456";
            copy.HardwareCapabilities.MaxSupportedFlowRate = 1.0;
            Assert.Equal("Serial: 123", original.ToString());
            Assert.Equal("Serial: 456", new DeviceInfo(copy).ToString());
            Assert.Equal(8.0, original.HardwareCapabilities.MaxSupportedFlowRate);
        }

        [Fact]
        public void DefinitionsGiveUnitsHelpTextsAuditLevelsAndLimits()
        {
            Assert.Equal(new[] { "ml/min", "ml/min", "s", "min", "°", "d" }, new[] { Definitions.FlowPropertyUnit, Definitions.PurgeFlowPropertyUnit,
                Definitions.RunTimePropertyUnit, Definitions.PurgeTimePropertyUnit, Definitions.CamPositionPropertyUnit, Definitions.ServiceIntervalPropertyUnit });

            Assert.Contains("leak", Definitions.LeakPropertyHelpText);
            Assert.NotEqual(Definitions.ResponsePropertyHelpText, Definitions.ResponseCodePropertyHelpText);

            AuditLevel[] levels = { Definitions.ModelNoPropertyAuditLevel, Definitions.SerialNoPropertyAuditLevel, Definitions.ReadyPropertyAuditLevel,
                Definitions.LeakSensorModePropertyAuditLevel, Definitions.BrightnessPropertyAuditLevel, Definitions.StandbyPropertyAuditLevel,
                Definitions.RunTimePropertyAuditLevel, Definitions.StatusCodePropertyAuditLevel, Definitions.OperatingHoursPropertyAuditLevel,
                Definitions.SealFrictionPropertyAuditLevel };
            Assert.Equal(levels.Length, levels.Distinct().Count());
            Assert.True(Definitions.ReadyPropertyAuditLevel.HasFlag(AuditLevel.ReadOnly) && !Definitions.ReadyPropertyAuditLevel.HasFlag(AuditLevel.ReadWrite));

            Assert.Matches(Definitions.ValidDeviceNameRegex, Definitions.DefaultPumpModuleDeviceName);
            Assert.DoesNotMatch(Definitions.ValidDeviceNameRegex, "Pump 1");
            Assert.InRange(Definitions.DefaultHomeTriggerSignalDuration, Definitions.MinHomeTriggerSignalDuration, Definitions.MaxHomeTriggerSignalDuration);
        }

        [Fact]
        public void PropertyNameComesFromMemberExpressionOnly()
        {
            Assert.Equal("DeviceId", Helpers.GetPropertyName((ConnectionInfo c) => c.DeviceId));
            var error = Assert.Throws<ArgumentException>(() => Helpers.GetPropertyName((ConnectionInfo c) => c.ToString()));
            Assert.Contains("expression", error.Message);
            Assert.Throws<ArgumentException>(() => Helpers.GetPropertyName<SendReceiveRequest, object>(r => r.Emulated));
        }
    }
}
