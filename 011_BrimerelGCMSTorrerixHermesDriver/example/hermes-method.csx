// Writes the method of a sample run as the instrument method holds it for the Hermes driver: the GC's
// own method (read from the GC on 127.0.0.1:4000), its oven set to 75 °C, serialized the way the
// driver reads its method blob. Run from 011_BrimerelGCMSTorrerixHermesDriver/bin/Debug/net48 (see README):
//   csharp -r:Brimerel.GCMS.Common.dll -r:Brimerel.GCMS.Hermes.Inst.Params.dll -r:Brimerel.GCMS.Torrerix.Driver.dll ../../../example/hermes-method.csx
// The driver verb hands the file over with "blob Brimerel.TraceII.Method hermes-method.blob".
using System.IO;
using System.Net;
using Brimerel.GCMS.Data.PhysicalQuantity;
using Brimerel.GCMS.Hermes;
using Brimerel.GCMS.Hermes.Inst;
using Brimerel.GCMS.Torrerix.Driver;

var gc = new HermesGC();
gc.Connect(IPAddress.Loopback, Args.Length > 0 ? int.Parse(Args[0]) : 4000, TimeSpan.FromSeconds(2));
HermesMethod method;
bool ok = gc.GetMethod(out method);
gc.Disconnect();
if (ok)
{
	method.Oven.Ramps[0].FinalValue = Temperature.FromCelsius(75);
	File.WriteAllBytes("hermes-method.blob", InstrumentSettings<HermesMethod>.Serialize(method));
}
Console.WriteLine(ok ? "hermes-method.blob written" : "The GC sent no method");
