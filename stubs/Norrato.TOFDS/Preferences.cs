// Stands in for the TOFDS host application's preference store: settings, paths, language,
// number formatting, unit conversion and the registry of processing modules, all held in
// memory for the running process.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Norrato.TOFDS.GlobalObject;

namespace Norrato.TOFDS
{
    /// <summary>
    /// The application's preferences.
    /// </summary>
    public static partial class Preferences
    {
        private static readonly Dictionary<string, string> m_global = new Dictionary<string, string>();
        private static readonly Dictionary<string, MethodDefinition[]> m_fileMethods = new Dictionary<string, MethodDefinition[]>(StringComparer.OrdinalIgnoreCase);
        private static string m_appDataFolder = Path.Combine(Path.GetTempPath(), "TOFDS");

        /// <summary>Folder of the user's application data (palettes, expressions…).</summary>
        public static string AppDataFolder
        {
            get { return m_appDataFolder; }
            set { m_appDataFolder = value; }
        }

        /// <summary>
        /// Path of a file or sub-folder in the application data folder. The folder, and a
        /// sub-folder (a name without extension), are created.
        /// </summary>
        public static string AppDataPath(string fileName)
        {
            string path = Path.Combine(m_appDataFolder, fileName);
            Directory.CreateDirectory(string.IsNullOrEmpty(Path.GetExtension(fileName)) ? path : m_appDataFolder);
            return path;
        }

        /// <summary>Folders the application runs from (ApplicationFolder when it is set).</summary>
        public static string[] AppBasePath
        {
            get { return new string[] { string.IsNullOrEmpty(ApplicationFolder) ? AppDomain.CurrentDomain.BaseDirectory : ApplicationFolder }; }
        }

        public static ApplicationFlavour AppFlavour = ApplicationFlavour.Standard;

        /// <summary>Class name of the only instrument type installed, or empty.</summary>
        public static string SingleInstrumentTypeName = string.Empty;

        /// <summary>Whether the installed data system can show GCxGC heatmaps.</summary>
        public static bool SupportsHeatmap = true;

        public static string Language = "En";

        /// <summary>Result display types, first the default.</summary>
        public static Type[] DisplayTypes = new Type[] { typeof(object) };

        /// <summary>
        /// The 48 colours offered in colour pickers, in order: twelve hues at four lightnesses.
        /// </summary>
        public static Color[] OrderOfColours = new Color[]
        {
            Color.FromArgb(121, 6, 6), Color.FromArgb(121, 64, 6), Color.FromArgb(121, 121, 6), Color.FromArgb(64, 121, 6), Color.FromArgb(6, 121, 6), Color.FromArgb(6, 121, 64),
            Color.FromArgb(6, 121, 121), Color.FromArgb(6, 64, 121), Color.FromArgb(6, 6, 121), Color.FromArgb(64, 6, 121), Color.FromArgb(121, 6, 121), Color.FromArgb(121, 6, 64),
            Color.FromArgb(218, 11, 11), Color.FromArgb(218, 115, 11), Color.FromArgb(218, 218, 11), Color.FromArgb(115, 218, 11), Color.FromArgb(11, 218, 11), Color.FromArgb(11, 218, 115),
            Color.FromArgb(11, 218, 218), Color.FromArgb(11, 115, 218), Color.FromArgb(11, 11, 218), Color.FromArgb(115, 11, 218), Color.FromArgb(218, 11, 218), Color.FromArgb(218, 11, 115),
            Color.FromArgb(246, 85, 85), Color.FromArgb(246, 166, 85), Color.FromArgb(246, 246, 85), Color.FromArgb(166, 246, 85), Color.FromArgb(85, 246, 85), Color.FromArgb(85, 246, 166),
            Color.FromArgb(85, 246, 246), Color.FromArgb(85, 166, 246), Color.FromArgb(85, 85, 246), Color.FromArgb(166, 85, 246), Color.FromArgb(246, 85, 246), Color.FromArgb(246, 85, 166),
            Color.FromArgb(251, 182, 182), Color.FromArgb(251, 217, 182), Color.FromArgb(251, 251, 182), Color.FromArgb(217, 251, 182), Color.FromArgb(182, 251, 182), Color.FromArgb(182, 251, 217),
            Color.FromArgb(182, 251, 251), Color.FromArgb(182, 217, 251), Color.FromArgb(182, 182, 251), Color.FromArgb(217, 182, 251), Color.FromArgb(251, 182, 251), Color.FromArgb(251, 182, 217)
        };

        private static string Key(Enum item)
        {
            return item.GetType().Name + "." + item.ToString();
        }

        /// <summary>A global setting's text; empty when it was never set.</summary>
        public static string GlobalSetting(Enum item)
        {
            return GlobalSetting(Key(item));
        }

        public static string GlobalSetting(string key)
        {
            string value;
            lock (m_global)
                return m_global.TryGetValue(key, out value) ? value : string.Empty;
        }

        public static double GlobalSettingDbl(Enum item)
        {
            double d;
            return double.TryParse(GlobalSetting(item), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0.0;
        }

        public static void UpdateGlobalSetting(Enum item, string value)
        {
            UpdateGlobalSetting(Key(item), value);
        }

        public static void UpdateGlobalSetting(string key, string value)
        {
            lock (m_global)
                m_global[key] = value;
        }

        /// <summary>
        /// A number with the significant figures the display needs: whole numbers without
        /// decimals, others with up to four decimals.
        /// </summary>
        public static string GetFormattedNumber(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
                return value.ToString(CultureInfo.CurrentCulture);
            if (Math.Abs(value) >= 1e7 || (value != 0 && Math.Abs(value) < 1e-4))
                return value.ToString("0.###E+0", CultureInfo.CurrentCulture);
            return value.ToString("0.####", CultureInfo.CurrentCulture);
        }

        /// <summary>A number with a fixed count of decimals.</summary>
        public static string GetFormattedNumber(double value, int decimals)
        {
            return value.ToString("F" + Math.Max(0, decimals), CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Converts a value between units; to Mass it becomes a percentage of max.
        /// </summary>
        public static double ConvertUnits(double value, Units from, Units to, double max)
        {
            if (from == to)
                return value;
            if (to == Units.Mass)
                return max == 0 ? 0 : value * 100.0 / max;
            if (from == Units.Seconds && to == Units.Minutes)
                return value / 60.0;
            if (from == Units.Minutes && to == Units.Seconds)
                return value * 60.0;
            return value;
        }

        /// <summary>A new thread, in the background, with a name for the diagnostics.</summary>
        public static Thread AllocateThread(ThreadStart start, string name = null)
        {
            return new Thread(start) { IsBackground = true, Name = name };
        }

        public static Thread AllocateThread(ParameterizedThreadStart start, string name = null)
        {
            return new Thread(start) { IsBackground = true, Name = name };
        }

        /// <summary>A new temporary file name with the given extension.</summary>
        public static string TempSuffixedFileName(string extension)
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + "." + extension);
        }

        /// <summary>
        /// Copies each array to unmanaged memory, for the native heatmap renderer; the caller
        /// frees each with Marshal.FreeHGlobal.
        /// </summary>
        public static IntPtr[] MapArrayOfArrays(int[][] arrays)
        {
            IntPtr[] ptrs = new IntPtr[arrays.Length];
            for (int i = 0; i < arrays.Length; i++)
            {
                ptrs[i] = Marshal.AllocHGlobal(arrays[i].Length * sizeof(int));
                Marshal.Copy(arrays[i], 0, ptrs[i], arrays[i].Length);
            }
            return ptrs;
        }

        /// <summary>Offers a processing method for files with an extension.</summary>
        public static void RegisterFileMethod(string extension, params MethodDefinition[] methods)
        {
            m_fileMethods[extension] = methods;
        }

        public static MethodDefinition[] OpenFileMethod(string filePath)
        {
            MethodDefinition[] methods;
            return m_fileMethods.TryGetValue(Path.GetExtension(filePath), out methods) ? methods : new MethodDefinition[0];
        }

        public static bool CanOpenFile(string filePath)
        {
            return m_fileMethods.ContainsKey(Path.GetExtension(filePath));
        }

        /// <summary>
        /// Opens the application's registry key (under the current user) and hands it to the
        /// action; null where there is no registry.
        /// </summary>
        public static void AccessAppRegistryKey(string subKey, Action<RegistryKey> action)
        {
            RegistryKey key = null;
            try
            {
                key = Registry.CurrentUser.OpenSubKey(@"Software\Norrato International\TOFDS\" + subKey);
            }
            catch (Exception)
            {
                key = null;
            }
            try
            {
                action(key);
            }
            finally
            {
                if (key != null)
                    key.Close();
            }
        }

        /// <summary>Shows a status on a status label: its text and colour.</summary>
        public static void UpdateInstrumentStatusControl(Control control, DPAStatus status, string category)
        {
            control.Text = status.ToString();
            switch (status)
            {
                case DPAStatus.Ready:
                case DPAStatus.Idle:
                    control.BackColor = Color.LightGreen;
                    break;
                case DPAStatus.Running:
                case DPAStatus.Busy:
                    control.BackColor = Color.LightSkyBlue;
                    break;
                case DPAStatus.Error:
                    control.BackColor = Color.Salmon;
                    break;
                default:
                    control.BackColor = Color.Khaki;
                    break;
            }
        }

        /// <summary>
        /// The static members of a processing module class (e.g. "Norrato.TOFDS.DPA.Calibration"),
        /// found among the loaded assemblies, called by name.
        /// </summary>
        public static dynamic GetStaticElement(string className)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(className, false);
                if (type != null)
                    return new StaticElement(type);
            }
            throw new TypeLoadException(className + " is not loaded");
        }

        private class StaticElement : DynamicObject
        {
            private readonly Type m_type;

            public StaticElement(Type type)
            {
                m_type = type;
            }

            public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
            {
                result = m_type.InvokeMember(binder.Name, BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Static, null, null, args);
                return true;
            }

            public override bool TryGetMember(GetMemberBinder binder, out object result)
            {
                result = m_type.InvokeMember(binder.Name, BindingFlags.GetProperty | BindingFlags.GetField | BindingFlags.Public | BindingFlags.Static, null, null, null);
                return true;
            }
        }
    }
}
