// Stand-in for the Torrerix host programs (instrument-method editor, Smart Startup, instrument
// server, server configuration, data import). Each verb lives in its own TorrerixHost.<Verb>
// assembly as a static class TorrerixHost.<Verb>Verb with "public static int Run(string[] args)".
using System;
using System.Linq;
using System.Reflection;

namespace TorrerixHost
{
    internal static class Program
    {
        private static readonly string[] Verbs = { "Edit", "SmartX", "Transfer", "Driver", "Config", "Import" };

        [STAThread]
        private static int Main(string[] args)
        {
            string verb = args.Length > 0 ? Verbs.FirstOrDefault(v => string.Equals(v, args[0], StringComparison.OrdinalIgnoreCase)) : null;
            if (verb == null)
            {
                Console.Error.WriteLine("usage: TorrerixHost <" + string.Join("|", Verbs).ToLowerInvariant() + "> <plug-in assembly> [arguments…]");
                return 2;
            }
            Type type;
            try
            {
                type = Assembly.Load("TorrerixHost." + verb).GetType("TorrerixHost." + verb + "Verb", true);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("The verb '" + args[0] + "' is not part of this build: " + ex.Message);
                return 2;
            }
            return (int)type.GetMethod("Run", BindingFlags.Public | BindingFlags.Static).Invoke(null, new object[] { args.Skip(1).ToArray() });
        }
    }
}
