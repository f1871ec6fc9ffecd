// Stand-in for the Torrerix data import host: creates the import plug-in of an assembly, lets it
// group the chosen files (PreImport), imports each group into a folder of the data tree and prints
// the sequences it returns, with the messages the plug-in reports on the way.
// A plug-in that imports several data items (SupportsMultiDataItemImport) is run the way the
// framework runs it: its task is created, its page is shown in a window, UpdateTask is called on OK
// and MultipleImport imports into the folder; each sequence made is printed.
// Usage: TorrerixHost import <plug-in assembly> <file or folder>...
//        TorrerixHost import <plug-in assembly> [<control>=<value> | <button>]...
// For the page, each argument is done on the page in its order, as a user would: a text box takes the
// value, a combo box selects the item shown as the value, a checked list box checks the items shown
// as the comma-separated values (and unchecks the others), a check box takes true or false, and a
// button name alone clicks it; OK is then pressed. Without arguments the window waits for the user.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Brimerel.DataImport.Utilities;
using Mivotor.Torrerix.Data;

namespace TorrerixHost
{
    public static class ImportVerb
    {
        public static int Run(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: TorrerixHost import <plug-in assembly> <file or folder>... | [<control>=<value> | <button>]...");
                return 2;
            }
            string pluginPath = Path.GetFullPath(args[0]);
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                string candidate = Path.Combine(Path.GetDirectoryName(pluginPath), new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(candidate) ? Assembly.LoadFrom(candidate) : null;
            };
            Type pluginType = Assembly.LoadFrom(pluginPath).GetTypes()
                .FirstOrDefault(t => !t.IsAbstract && typeof(ImportPluginBase).IsAssignableFrom(t));
            if (pluginType == null)
            {
                Console.Error.WriteLine("No import plug-in in " + args[0]);
                return 2;
            }
            ImportPluginBase plugin = (ImportPluginBase)Activator.CreateInstance(pluginType, true);
            if (plugin.SupportsMultiDataItemImport)
            {
                return TaskImport.Run(plugin, args.Skip(1).ToList());
            }
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: TorrerixHost import <plug-in assembly> <file or folder>...");
                return 2;
            }
            List<FileInfo> files = new List<FileInfo>();
            foreach (string source in args.Skip(1))
            {
                if (Directory.Exists(source))
                {
                    files.AddRange(new DirectoryInfo(source).GetFiles().OrderBy(f => f.Name, StringComparer.Ordinal));
                }
                else
                {
                    files.Add(new FileInfo(source));
                }
            }
            Console.WriteLine("Plug-in " + pluginType.FullName + " (grouping: " + plugin.SupportsGrouping + ", multi-file: " + plugin.SupportsMultiFileImport + ")");
            ImportHelper.ImportEvent += (sender, e) => Console.WriteLine("  [" + e.Kind + "] " + e.Message);
            DataFolder parent = new DataFolder("Imported data");
            int failed = 0;
            foreach (KeyValuePair<string, IEnumerable<FileInfo>> group in plugin.PreImport(files).ToList())
            {
                Console.WriteLine("Group " + group.Key + ":");
                foreach (FileInfo file in group.Value)
                {
                    Console.WriteLine("  " + file.Name);
                }
                IEnumerable<FileInfo> groupFiles = plugin.SupportsMultiFileImport ? group.Value : group.Value.Take(1);
                IDataItem item = plugin.ImportFiles(groupFiles.Select(f => f.FullName).ToList(), parent, out bool requiresLock);
                if (item is ISequence sequence)
                {
                    PrintSequence(sequence, requiresLock);
                    plugin.PostImport(sequence.Url);
                }
                else
                {
                    Console.WriteLine("Nothing imported.");
                    failed++;
                }
            }
            return failed == 0 ? 0 : 1;
        }

        internal static void PrintSequence(ISequence sequence, bool requiresLock)
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            Console.WriteLine("Sequence '" + sequence.Name + "' in '" + sequence.Parent?.Name + "': " + sequence.Injections.Count + " injection(s), imported " + sequence.Imported + ", locked " + requiresLock);
            for (int i = 0; i < sequence.Injections.Count; i++)
            {
                IInjection injection = sequence.Injections[i];
                Console.WriteLine(string.Format(c, "  {0}. '{1}' position {2}, type {3}, injected {4}", i + 1, injection.Name, injection.Position, injection.Type.Value.HasValue ? ((InjectionType)injection.Type.Value.Value).ToString() : "",
                    injection.InjectTime.Value.HasValue ? injection.InjectTime.Value.Value.ToString("yyyy-MM-dd HH:mm:ss zzz", c) : "(none)"));
                foreach (ISignal signal in injection.Signals)
                {
                    Console.WriteLine(signal.Values.Length == 0 ? "     signal '" + signal.Name + "': no points" : string.Format(c,
                        "     signal '{0}': {1} points, {2:0.###}-{3:0.###} min, {4:0.###}-{5:0.###} {6}", signal.Name, signal.Values.Length,
                        signal.Times.First(), signal.Times.Last(), signal.Values.Min(), signal.Values.Max(), signal.Unit));
                }
                foreach (ImportedPeak peak in injection.Peaks)
                {
                    Console.WriteLine(string.Format(c, "     peak '{0}' on '{1}' at {2:0.###} min: area {3:0.###}, height {4:0.###}, amount {5:0.###}",
                        peak.Name, peak.Channel, peak.RetentionTime, peak.Area, peak.Height, peak.Amount));
                }
                foreach (SpectralField field in (injection as Injection)?.SpectralFields ?? new List<SpectralField>())
                {
                    Console.WriteLine(string.Format(c, "     spectral field '{0}': {1} spectra of {2} points", field.Metadata?.Name, field.Spectra.Count, field.Spectra.Sum(sp => sp.Value.Count)));
                }
                string values = string.Join(", ", injection.CustomFieldValues.Where(v => !string.IsNullOrEmpty(v.ToString())).Select(v => v.CustomField.ShortName + "=" + v));
                if (values.Length > 0)
                {
                    Console.WriteLine("     custom fields: " + values);
                }
                if (injection.ProcessingMethod != null)
                {
                    Console.WriteLine("     processing method '" + injection.ProcessingMethod.Name + "'");
                }
            }
            foreach (IProcessingMethod method in sequence.ProcessingMethods)
            {
                Console.WriteLine("  Processing method '" + method.Name + "' components: " +
                    string.Join(", ", method.Components.Select(co => string.Format(c, "{0} ({1:0.###} min)", ((IPeakIdentification)co).Name.Value, co.RetentionTime.Value))));
                if (method.PeakGroups.Count > 0 || method.SmartDetection.SmartDetectionSettings.Count > 0 || method.AtlasDetection.AtlasDetectionSettings.Count > 0)
                {
                    Console.WriteLine("    peak groups: " + string.Join(", ", method.PeakGroups.Select(g => g.Name.Value)) + "; smart detection: " +
                        string.Join(", ", method.SmartDetection.SmartDetectionSettings.Select(d => string.Format(c, "{0} {1:0.###} at {2:0.###} min", d.ParameterName, d.ParameterValue.Value, d.RetentionTime.Value))) +
                        "; detection settings: " + string.Join(", ", method.AtlasDetection.AtlasDetectionSettings.Select(d => string.Format(c, "{0} {1:0.###} at {2:0.###} min", d.ParameterName, d.ParameterValue.Value, d.RetentionTime.Value))));
                }
            }
            foreach (IAssociatedFile file in sequence.AssociatedFiles)
            {
                Console.WriteLine(string.Format(c, "  Attached file '{0}' ({1} bytes): {2}", file.Name, file.Content.Length, file.Comment));
            }
        }
    }
}
