// Stands in for the tray application that hosts the ADAPT signature library: loads it, prints each
// signature update, answers declaration requests and drives the connector stand-in's instruments
// with commands read from standard input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Brimerel.Torrerix.Adapt.Signature.Library;
using Brimerel.Torrerix.Adapt.Signature.Library.Models;
using Brimerel.Torrerix.Ardia.InstrumentAccess.Connector.Implementations;

namespace AdaptTray
{
    public static class Program
    {
        private const string Usage =
@"AdaptTray [-v] [instruments.xml]   (-v: log to the console)   commands on standard input, one a line:
  set <instrument> <symbol> <value>                  e.g. set LC1 Pump.Pressure 130
  log <instrument> <type> <resourceId> <device> <message...>
  declare <instrument> [rootModule]
  wait <seconds>
  quit";

        public static int Main(string[] args)
        {
            if (args.Length > 0 && args[0] == "-v")
            {
                log4net.Config.BasicConfigurator.Configure();
                args = args.Skip(1).ToArray();
            }
            if (args.Length > 0)
            {
                if (args[0] == "-h" || args[0] == "--help")
                {
                    Console.WriteLine(Usage);
                    return 0;
                }
                TorrerixAccess.InstrumentsFile = System.IO.Path.GetFullPath(args[0]);
            }

            using (var signature = AdaptSignatureLibrary.LoadIAdaptSignature())
            {
                signature.SignatureUpdates += (sender, e) =>
                {
                    foreach (var update in e.SerializedSignaturePacketsWithId)
                    {
                        Console.WriteLine($"== signature update {update.InstrumentName}/{update.RootModuleName}");
                        Console.WriteLine(update.Signature);
                    }
                };

                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length == 0 || words[0].StartsWith("#"))
                    {
                        continue;
                    }
                    try
                    {
                        if (words[0] == "quit")
                        {
                            break;
                        }
                        Run(signature, words);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("error: " + ex.Message);
                    }
                }
            }
            return 0;
        }

        private static void Run(Brimerel.Torrerix.Adapt.Signature.Library.Interfaces.IAdaptSignature signature, string[] words)
        {
            switch (words[0])
            {
                case "set":
                    Instrument(words[1]).SetSymbolValue(words[2], words[3]);
                    break;
                case "log":
                    Instrument(words[1]).AddLogItem(string.Join(" ", words.Skip(5)), words[2], words[3], words[4]);
                    break;
                case "declare":
                    var request = new DeclarationSignatureRootModuleRequest { RequestId = Guid.NewGuid().ToString("N"), InstrumentName = words[1], RootModuleName = words.Length > 2 ? words[2] : null };
                    foreach (var reply in signature.GetDeclarationSignaturePerRootModule(new List<DeclarationSignatureRootModuleRequest> { request }) ?? new List<DeclarationSignatureRootModuleReply>())
                    {
                        Console.WriteLine($"== declaration reply {reply.InstrumentName}/{reply.RootModuleName}");
                        Console.WriteLine(reply.Signature ?? "(none)");
                    }
                    break;
                case "wait":
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture)));
                    break;
                default:
                    Console.WriteLine(Usage);
                    break;
            }
        }

        private static CmInstrument Instrument(string name)
        {
            return new TorrerixAccess().TorrerixImplementation?.LocalInstruments?.OfType<CmInstrument>().FirstOrDefault(i => i.Name == name)
                ?? throw new ArgumentException("No instrument " + name);
        }
    }
}
