// Stand-in for the Torrerix instrument server ("driver" verb): loads a DDK driver, gives it its
// configuration and the DDK, connects it, prints its symbol table and runs the commands given on
// the command line (one per argument) or on standard input (one per line):
//   set Device.Property=value[; …]  get Device.Property       cmd Device.Command [Name=value …]
//   acqon Channel / acqoff Channel wait seconds              broadcast Name
//   preflight [ready] step; step…  run step; step…           batchpreflight
//   symbols   data   connect   disconnect                    (# starts a comment)
//   ramp Device.Property start end minutes                   sendreceive <xml query>
//   batchpreflight step; step… | step; step…                 (one method per sample)
//   samplerun step; step…  (run of a sample: checked before it runs, "@minutes" before a step gives its time;
//                           the sample ends, SampleEnd, with the session)
//   instrument file  (the instrument's other devices, answered to RequestPropertyValue)
//   blob Key file  (a driver's data the instrument method holds, e.g. its method, for the next preflight or run;
//                   a blob of a Key there already replaces it)
//   xmlrequest <xml>  (another program's XML service request to the driver)
// A step is "Device.Property=value" or "Device.Command [Name=value …]". Property changes, audit
// messages and, at the end, the data points each channel received are printed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.DDK.Implementation;
using Mivotor.Torrerix.Symbols;

namespace TorrerixHost
{
    public static class DriverVerb
    {
        private static readonly object s_console = new object();

        public static int Run(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: TorrerixHost driver <driver assembly> <configuration file> [command …]");
                return 2;
            }
            // "assembly#DriverID" picks one of several driver classes of an assembly
            string[] assemblyAndId = args[0].Split('#');
            Assembly assembly = Assembly.LoadFrom(Path.GetFullPath(assemblyAndId[0]));
            Type driverType = assembly.GetTypes().FirstOrDefault(t => !t.IsAbstract && typeof(IDriver).IsAssignableFrom(t)
                && t.GetCustomAttributes(typeof(DriverIDAttribute), false).Cast<DriverIDAttribute>().Any(
                    a => assemblyAndId.Length < 2 || a.DriverID == assemblyAndId[1]));
            if (driverType == null)
            {
                Console.Error.WriteLine("No [DriverID] IDriver class in " + args[0]);
                return 2;
            }
            string driverId = ((DriverIDAttribute)driverType.GetCustomAttributes(typeof(DriverIDAttribute), false)[0]).DriverID;

            IDriver driver = (IDriver)Activator.CreateInstance(driverType);
            Ddk ddk = new Ddk(driver);
            ddk.AuditMessageAdded += entry => Print("audit " + entry);
            ddk.SpectrumSaved += spectrum => Print(spectrum.ToString());
            ddk.DiagnosticsRecorded += record => Print("diagnostics " + record);
            Print("Driver " + driverId + " (" + driverType.FullName + ")");
            try
            {
                ddk.InitDriver(File.ReadAllText(args[1]));
            }
            catch (Exception ex)
            {
                // a configuration file that cannot be read or that the driver's Init refuses
                Print("error: " + ex.Message);
                return 1;
            }
            Print("Symbol table:");
            lock (s_console)
            {
                ddk.WriteSymbolTable(Console.Out);
            }
            ddk.PropertyChanged += (property, oldText) => Print("  " + property.Path + " = " + property.ValueText);

            Print("Connect");
            ddk.ConnectDriver();
            // the server gives the driver a moment to run its start-up sequence
            Thread.Sleep(1500);

            IEnumerable<string> commands = args.Length > 2 ? args.Skip(2) : ReadLines(Console.In);
            int failures = 0;
            string lastLine = null;
            foreach (string line in commands.Select(c => c.Trim()).Where(c => c.Length > 0 && !c.StartsWith("#")))
            {
                lastLine = line;
                Print("> " + line);
                string error;
                try
                {
                    error = Execute(ddk, line);
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                }
                if (error != null)
                {
                    Print("error: " + error);
                    failures++;
                }
            }

            // a sample's run ends with the session
            if (ddk.SampleRun)
            {
                Print("Sample end");
                ddk.Broadcast(Broadcast.SampleEnd);
            }
            // a script that ends with "data" has printed them already
            if (!string.Equals(lastLine, "data", StringComparison.OrdinalIgnoreCase))
            {
                PrintData(ddk);
            }
            Print("Disconnect");
            ddk.ExitDriver();
            return failures == 0 ? 0 : 1;
        }

        private static string Execute(Ddk ddk, string line)
        {
            int space = line.IndexOf(' ');
            string verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            string[] words = rest.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            switch (verb)
            {
                case "set":
                    return ddk.WriteProperties(Steps(rest));
                case "get":
                {
                    PropertyBase property = ddk.FindProperty(rest);
                    if (property == null)
                    {
                        return "no property " + rest;
                    }
                    Print("  " + property.Path + " = " + property.ValueText);
                    return null;
                }
                case "cmd":
                    return words.Length == 0 ? "cmd needs Device.Command" : ddk.RunCommand(words[0], words.Skip(1));
                case "acqon":
                    return ddk.RunCommand(rest + ".AcqOn", new string[0]);
                case "acqoff":
                    return ddk.RunCommand(rest + ".AcqOff", new string[0]);
                case "wait":
                    Thread.Sleep((int)(double.Parse(rest, CultureInfo.InvariantCulture) * 1000));
                    return null;
                case "broadcast":
                    ddk.Broadcast((Broadcast)Enum.Parse(typeof(Broadcast), rest, true));
                    return null;
                case "preflight":
                {
                    bool ready = words.Length > 0 && words[0].Equals("ready", StringComparison.OrdinalIgnoreCase);
                    int before = ddk.AuditTrail.Count;
                    string error;
                    // a plain preflight checks the method (semantic check), "ready" is the ready check
                    if (ddk.Preflight(ready, Steps(ready ? rest.Substring(5) : rest), out error, !ready) == null)
                    {
                        return error;
                    }
                    Print("preflight: " + (ddk.AuditTrail.Count - before) + " message(s)");
                    return null;
                }
                case "run":
                    return ddk.Run(Steps(rest));
                case "samplerun":
                    // a run of a sample of a sequence (checked before it runs, as the server does)
                    ddk.SampleRun = true;
                    return ddk.Run(Steps(rest));
                case "batchpreflight":
                {
                    // samples separated by '|', each a method of steps
                    List<IRunContext> samples = new List<IRunContext>();
                    foreach (string sample in rest.Split('|').Where(t => t.Trim().Length > 0))
                    {
                        string error;
                        RunContext runContext = ddk.Preflight(false, Steps(sample), out error);
                        if (runContext == null)
                        {
                            return error;
                        }
                        samples.Add(runContext);
                    }
                    int before = ddk.AuditTrail.Count;
                    ddk.BatchPreflight(samples);
                    Print("batch preflight: " + (ddk.AuditTrail.Count - before) + " message(s)");
                    return null;
                }
                case "ramp":
                    return words.Length != 4 ? "ramp needs Device.Property start end minutes" : ddk.WriteRamp(words[0],
                        double.Parse(words[1], CultureInfo.InvariantCulture), double.Parse(words[2], CultureInfo.InvariantCulture),
                        double.Parse(words[3], CultureInfo.InvariantCulture));
                case "sendreceive":
                    Print("  " + ddk.SendReceive(rest));
                    return null;
                case "blob":
                    // the driver's data stored with the instrument method (the method editor wrote it)
                    if (words.Length != 2)
                    {
                        return "blob needs Key file";
                    }
                    // a blob of a key the method holds already replaces it (once the file is read)
                    BlobFE blob = new BlobFE(words[0], File.ReadAllBytes(words[1]));
                    ddk.MethodBlobs.Remove(ddk.MethodBlobs.FirstOrDefault(b => b.Key() == words[0]));
                    ddk.MethodBlobs.Add(blob);
                    return null;
                case "xmlrequest":
                    // the driver's answer: data-contract XML, empty when done, none when it failed
                    Print("  " + (ddk.GenericXmlRequest(rest) ?? "(no answer)"));
                    return null;
                case "instrument":
                    // the other devices of the instrument, as RequestPropertyValue answers them
                    ddk.LoadInstrumentFile(rest);
                    return null;
                case "symbols":
                    lock (s_console)
                    {
                        ddk.WriteSymbolTable(Console.Out);
                    }
                    return null;
                case "data":
                    PrintData(ddk);
                    return null;
                case "connect":
                    ddk.ConnectDriver();
                    return null;
                case "disconnect":
                    ddk.DisconnectDriver();
                    return null;
                default:
                    return "unknown command '" + verb + "'";
            }
        }

        private static IEnumerable<string> Steps(string text)
        {
            return text.Split(';').Select(s => s.Trim()).Where(s => s.Length > 0);
        }

        private static void PrintData(Ddk ddk)
        {
            foreach (Channel channel in ddk.Devices.OfType<Channel>())
            {
                IList<KeyValuePair<double, double>> last = channel.LastPoints(3);
                string unit = string.IsNullOrEmpty(channel.SignalType.Unit) ? "" : " " + channel.SignalType.Unit;
                Print("data " + channel.Name + ": " + channel.DataCount + " point(s)" + (last.Count == 0 ? "" : ", last: " +
                    string.Join("; ", last.Select(p => p.Key.ToString("0.00", CultureInfo.InvariantCulture) + " s " +
                        p.Value.ToString("G6", CultureInfo.InvariantCulture) + unit))));
            }
        }

        private static IEnumerable<string> ReadLines(TextReader reader)
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                yield return line;
            }
        }

        private static void Print(string text)
        {
            lock (s_console)
            {
                Console.WriteLine(text);
            }
        }
    }
}
