// Stand-in for the Torrerix Smart Startup/Shutdown host ("TorrerixHost smartx"): loads the SmartX
// plug-in of a driver the way the host does (017's SmartXRuntime, Initialize, LoadPlugIn, the plug-in's
// Initialize), applies the settings given, prints the settings trees of Smart Startup, Shutdown and
// Standby, then creates the three methods and prints their stages and steps.
//
//   smartx <plug-in assembly> <symbols.xml> [--driver ID] [Type/Node/…=Value]... [-]
//   ("-" reads more settings from standard input, one a line; "#" starts a comment)
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.SmartX;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Mivotor.Torrerix.InstrumentMethod.Interfaces.SmartX;

namespace TorrerixHost
{
    public static class SmartXVerb
    {
        private const string Usage = "usage: TorrerixHost smartx <plug-in assembly> <symbols.xml> [--driver ID] [Startup|Shutdown|Standby/<node>/…=<value>]... [-]";

        public static int Run(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            string wantedDriverId = null;
            var settings = new List<string>();
            for (int i = 2; i < args.Length; i++)
            {
                if (args[i] == "--driver" && i + 1 < args.Length)
                    wantedDriverId = args[++i];
                else if (args[i] == "-")
                    settings.AddRange(ReadStandardInput());
                else
                    settings.Add(args[i]);
            }
            try
            {
                HostSymbolTable symbols = HostSymbolTable.Load(args[1]);
                Assembly assembly = Assembly.LoadFrom(args[0]);
                Type plugInType;
                string driverId;
                if (!FindPlugIn(assembly, symbols, wantedDriverId, out plugInType, out driverId))
                {
                    Console.Error.WriteLine("No SmartX plug-in of {0} serves a driver of {1}.", args[0], args[1]);
                    return 1;
                }
                var session = new SmartXSession(new SmartXRuntime(), symbols);
                session.LoadPlugIn(plugInType.FullName + ", " + assembly.Location, driverId);
                Console.WriteLine("Loaded {0} for driver {1}.", plugInType.FullName, driverId);
                foreach (string setting in settings)
                {
                    session.SetSetting(setting);
                    Console.WriteLine("Set {0}", setting);
                }
                Console.WriteLine();
                var types = new[] { SmartXType.Startup, SmartXType.Shutdown, SmartXType.Standby };
                foreach (SmartXType type in types)
                    Console.WriteLine(session.PrintSettings(type));
                int errors = 0;
                foreach (SmartXType type in types)
                {
                    SmartXMethodResult result = session.CreateMethod(type);
                    errors += result.Errors.Count;
                    Console.WriteLine("Smart " + type + ": " + SmartXSession.PrintMethod(result));
                }
                return errors == 0 ? 0 : 1;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("smartx: " + (ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex).Message);
                return 1;
            }
        }

        private static IEnumerable<string> ReadStandardInput()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                int comment = line.IndexOf('#');
                line = (comment < 0 ? line : line.Substring(0, comment)).Trim();
                if (line.Length > 0)
                    yield return line;
            }
        }

        /// <summary>The plug-in class: a SmartX plug-in marked with a DriverID the symbol table has a device for.</summary>
        private static bool FindPlugIn(Assembly assembly, HostSymbolTable symbols, string wantedDriverId, out Type plugInType, out string driverId)
        {
            foreach (Type type in assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract))
            {
                if (!typeof(Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.IInitSmartXPlugIn).IsAssignableFrom(type))
                    continue;
                foreach (var attribute in type.GetCustomAttributes(typeof(Mivotor.Torrerix.DDK.V2.Driver.DriverIDAttribute), false).Cast<Mivotor.Torrerix.DDK.V2.Driver.DriverIDAttribute>())
                {
                    if ((wantedDriverId == null || wantedDriverId == attribute.DriverID) && symbols.FindDevice(attribute.DriverID) != null)
                    {
                        plugInType = type;
                        driverId = attribute.DriverID;
                        return true;
                    }
                }
            }
            plugInType = null;
            driverId = null;
            return false;
        }
    }
}
