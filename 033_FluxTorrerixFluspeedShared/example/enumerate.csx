// Example of the Fluspeed shared library: the driver's answer to a device enumeration, as the
// configuration dialog receives it (serialized, compressed, restored), with a few definitions.
using Flux.Torrerix.Fluspeed.Shared;

var response = new DeviceEnumerationResponse();
foreach (var id in new[] { "123456789", "LPG0815" })
{
    var device = new DeviceInfo();
    device.ConnectionInfo.DeviceId = id;
    device.HardwareCapabilities.MaxSupportedFlowRate = 10.0;
    device.HardwareCapabilities.MaxSupportedPressure = 1000.0;
    device.HardwareCapabilities.DigInCount = 2;
    response.DeviceInfos.Add(device);
}
string xml = ObjectSerializer.Serialize(response);
string packed = StringCompressor.Compress(xml);
Console.WriteLine("XML {0} characters, compressed {1}", xml.Length, packed.Length);
var restored = ObjectSerializer.Deserialize<DeviceEnumerationResponse>(StringCompressor.Decompress(packed));
foreach (var device in restored.DeviceInfos)
{
    var hw = device.HardwareCapabilities;
    Console.WriteLine("{0}  {1} pump, flow {2}..{3} {4}, max {5} {6}, {7} digital inputs", device, hw.PumpType,
        hw.MinSupportedFlowRate, hw.MaxSupportedFlowRate, Definitions.FlowPropertyUnit, hw.MaxSupportedPressure, Definitions.DefaultPressureUnits, hw.DigInCount);
}
Console.WriteLine("{0}: run time in {1}, purge time in {2}, cam position in {3}", Definitions.DriverFriendlyName,
    Definitions.RunTimePropertyUnit, Definitions.PurgeTimePropertyUnit, Definitions.CamPositionPropertyUnit);
Console.WriteLine("{0}: {1}", Definitions.LeakPropertyName, Definitions.LeakPropertyHelpText);
