// Stand-in for the Torrerix server configuration program: "TorrerixHost config <plug-in assembly>
// [configuration file] [--debug]". Like the program, it finds the driver's configuration plug-in
// (the class marked [DriverID] that implements IConfigurationPlugin), gives it the configuration,
// opens its dialog with the driver at hand, and on OK prints the returned configuration and report.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK;

namespace TorrerixHost
{
    public static class ConfigVerb
    {
        public static int Run(string[] args)
        {
            bool debugMode = args.Contains("--debug");
            int driverOption = Array.IndexOf(args, "--driver");
            string driverAssembly = driverOption >= 0 && driverOption + 1 < args.Length ? args[driverOption + 1] : null;
            string[] files = args.Where((a, i) => a != "--debug" && a != "--accept" && (driverOption < 0 || (i != driverOption && i != driverOption + 1))).ToArray();
            if (args.Contains("--accept"))
            {
                DriverExchange.AcceptDialogs();
            }
            if (files.Length < 1 || files.Length > 2)
            {
                Console.Error.WriteLine("usage: TorrerixHost config <plug-in assembly> [configuration file] [--debug] [--driver <driver assembly>] [--accept]");
                return 2;
            }

            string assemblyPath = Path.GetFullPath(files[0]);
            Type pluginType = FindPlugIn(Assembly.LoadFrom(assemblyPath));
            if (pluginType == null)
            {
                Console.Error.WriteLine("No class marked [DriverID] implements IConfigurationPlugin in " + assemblyPath);
                return 1;
            }
            // A plug-in may serve several drivers; the dialog is opened for the first one it names.
            string[] driverIDs = pluginType.GetCustomAttributes<DriverIDAttribute>().Select(a => a.DriverID).ToArray();
            string driverID = driverIDs[0];
            Console.WriteLine("Driver ID: " + string.Join(", ", driverIDs) + " (" + pluginType.FullName + ")");
            PrintIcon(pluginType, Path.GetDirectoryName(assemblyPath));

            IConfigurationPlugin plugin = (IConfigurationPlugin)Activator.CreateInstance(pluginType);
            try
            {
                string original;
                if (files.Length == 2)
                {
                    try
                    {
                        original = File.ReadAllText(files[1]);
                        plugin.Configuration = original;
                    }
                    catch (Exception ex)
                    {
                        // a file that cannot be read or that the plug-in refuses
                        Console.Error.WriteLine("error: " + ex.Message);
                        return 1;
                    }
                }
                else
                {
                    // No file: the plug-in's own default, if it has one.
                    try
                    {
                        original = plugin.Configuration;
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine("The plug-in has no default configuration (" + ex.GetType().Name + "); give a configuration file.");
                        return 1;
                    }
                }

                ConfigDriverExchange exchange = driverAssembly == null ? new ConfigDriverExchange(driverID, debugMode, null)
                    : new DriverExchange(driverID, debugMode, null, driverAssembly, original);
                if (!plugin.ShowConfigurationDialog(exchange))
                {
                    Console.WriteLine("Cancelled: the configuration is unchanged.");
                    return 0;
                }
                Console.WriteLine("Configuration:");
                Console.WriteLine(plugin.Configuration);
                Console.WriteLine("Configuration report:");
                Console.WriteLine(plugin.ConfigurationReport);
                IConfigurationDescriptors descriptors = plugin as IConfigurationDescriptors;
                if (descriptors != null)
                {
                    Console.WriteLine("Connect info: " + descriptors.ConnectInfo);
                }
                return 0;
            }
            finally
            {
                (plugin as IDisposable)?.Dispose();
            }
        }

        /// <summary>The configuration plug-in class of a driver assembly, as the program looks it up.</summary>
        public static Type FindPlugIn(Assembly assembly)
        {
            return assembly.GetTypes().FirstOrDefault(t => !t.IsAbstract
                && typeof(IConfigurationPlugin).IsAssignableFrom(t)
                && t.IsDefined(typeof(DriverIDAttribute), false));
        }

        // The program shows the plug-in's custom icon in its driver list; here it is loaded and described.
        private static void PrintIcon(Type pluginType, string directory)
        {
            CustomIconAttribute icon = pluginType.GetCustomAttribute<CustomIconAttribute>();
            if (icon == null)
            {
                return;
            }
            string path = Path.Combine(directory, icon.IconName);
            if (!File.Exists(path))
            {
                Console.WriteLine("Icon: " + icon.IconName + " (not found beside the plug-in)");
                return;
            }
            using (Bitmap bitmap = new Bitmap(path))
            {
                Console.WriteLine("Icon: " + icon.IconName + " (" + bitmap.Width + "x" + bitmap.Height + ")");
            }
        }
    }
}
