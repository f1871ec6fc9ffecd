// Connects HermesGC to the simulated Hermes GC on 127.0.0.1 and prints its status and configuration.
// Run from 037_BrimerelGCMSHermesInstParams/bin/Debug/net48 (see README):
//   csharp -r:Brimerel.GCMS.Common.dll -r:Brimerel.GCMS.Hermes.Inst.Params.dll -r:../../../../stubs/HermesGCSimulator/bin/Debug/net48/HermesGCSimulator.exe ../../../example/hermes-example.csx
using System.Net;
using Brimerel.GCMS.Hermes;
using Brimerel.GCMS.Hermes.Inst;

var sim = new HermesGCSimulator.HermesSimulator(0);
sim.Start();
var gc = new HermesGC();
gc.Connect(IPAddress.Loopback, sim.Port, TimeSpan.FromSeconds(2));
Console.WriteLine("Connected: {0}, serial number {1}, firmware {2}", gc.IsConnected, gc.SerialNumber, gc.FirmwareVersion);
HermesStatus status;
bool ok = gc.GetStatus(out status);
Console.WriteLine("Status: {0}, oven {1:0.0} °C (set {2:0.0} °C)", status.MainStatus, status.OvenTemperature.Actual.Celsius, status.OvenTemperature.Setpoint.Celsius);
for (int i = 0; i < 2; i++)
	if (status.Inlets[i] != null)
		Console.WriteLine("Inlet {0}: {1:0.0} °C, carrier {2:0.00} kPa", i, status.Inlets[i].Temperature.Actual.Celsius, status.Inlets[i].CarrierPressure.Actual.KPA);
HermesConfig config;
ok = gc.GetConfiguration(out config);
string xml;
ok = config.WriteXML(out xml);
Console.WriteLine(xml);
gc.Disconnect();
sim.Dispose();
