// Stands in for the TOFDS host application's preferences that instrument plug-ins read: the
// shared-object host, the registry keys of the company and the application (Mono's registry,
// under the current user), window positions and configuration settings kept for the running
// process, the instrument types installed, the installation folder and the application's lock
// switches.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Norrato.TOFDS
{
    public static partial class Preferences
    {
        private static readonly Dictionary<string, Rectangle> m_windowPositions = new Dictionary<string, Rectangle>();
        private static readonly Dictionary<string, string> m_configSettings = new Dictionary<string, string>();

        /// <summary>Host of the shared instrument objects; this machine.</summary>
        public static string SharedObjectIP = "localhost";

        /// <summary>The instrument classes installed in the application.</summary>
        public static Type[] InstrumentTypes = new Type[0];

        /// <summary>True when the administrator has locked the engineering settings.</summary>
        public static bool GlobalEngineeringLock = false;

        /// <summary>True to stop the application checking whether instruments are offline.</summary>
        public static bool DisableOfflineCheck = false;

        public static Icon ApplicationIcon = SystemIcons.Application;

        /// <summary>The company's registry key (under the current user), created when missing.</summary>
        public static RegistryKey NorratoRegistryKey
        {
            get { return OpenKey(@"Software\Norrato International"); }
        }

        /// <summary>The application's registry key (under the current user), created when missing.</summary>
        public static RegistryKey AppRegistryKey
        {
            get { return OpenKey(@"Software\Norrato International\TOFDS"); }
        }

        private static RegistryKey OpenKey(string path)
        {
            try
            {
                return Registry.CurrentUser.CreateSubKey(path);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The folder the application is installed in, where plug-ins find their data files;
        /// null for the folder of each plug-in's own assembly.
        /// </summary>
        public static string ApplicationFolder = null;

        /// <summary>The file of an assembly, as installed in the application folder.</summary>
        public static string AssemblyLocation(Assembly assembly)
        {
            if (!string.IsNullOrEmpty(ApplicationFolder))
                return System.IO.Path.Combine(ApplicationFolder, System.IO.Path.GetFileName(assembly.Location));
            return assembly.Location;
        }

        /// <summary>Puts a window where it was last saved under its name.</summary>
        public static void PositionWindow(Form form, string name)
        {
            Rectangle bounds;
            lock (m_windowPositions)
            {
                if (!m_windowPositions.TryGetValue(name, out bounds))
                    return;
            }
            form.StartPosition = FormStartPosition.Manual;
            form.Bounds = bounds;
        }

        public static void SaveWindowPosition(Form form, string name)
        {
            lock (m_windowPositions)
                m_windowPositions[name] = form.WindowState == FormWindowState.Normal ? form.Bounds : form.RestoreBounds;
        }

        /// <summary>A configuration setting of the user; empty when never saved.</summary>
        public static string LoadConfigSetting(string key)
        {
            string value;
            lock (m_configSettings)
                return m_configSettings.TryGetValue(key, out value) ? value : string.Empty;
        }

        public static void SaveConfigSetting(string key, string value)
        {
            lock (m_configSettings)
                m_configSettings[key] = value;
        }
    }
}
