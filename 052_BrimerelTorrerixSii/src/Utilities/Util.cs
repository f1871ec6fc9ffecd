using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using log4net;
using Mivotor.Torrerix.Instruments.Server;
using Brimerel.Torrerix.Sii.Interfaces;

namespace Brimerel.Torrerix.Sii.Utilities
{
    /// <summary>
    /// Helpers shared by the SII classes: the SDK proxy, the take-control retry around instrument actions,
    /// the log4net context of the instrument a call works for, host names and the window calls used to
    /// bring the configuration program forward.
    /// </summary>
    internal static class Util
    {
        private const string ContextStackName = "NDC";
        private const string InstrumentPropertyName = "instrument";

        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(Util));

        /// <summary>
        /// The proxy to the static CmSdk entry points, installed by SiiCtrl.
        /// </summary>
        internal static ICmSdkProxy CmSdkProxy { get; set; }

        /// <summary>
        /// Runs the action. When the instrument reports that this client has no control, control is taken
        /// over and the action runs again, up to maxRetries times; after that the fault is thrown.
        /// </summary>
        internal static T InstrumentActionWithTakeControlRetries<T>(Func<T> action, IWcfInstrument wcfInstrument, int maxRetries)
        {
            int retry = 0;
            while (true)
            {
                try
                {
                    return action();
                }
                catch (FaultException<ControlMissingFault> e)
                {
                    if (retry >= maxRetries)
                    {
                        s_Logger.ErrorFormat("Control could not be taken after {0} retries.", maxRetries);
                        throw;
                    }
                    retry++;
                    s_Logger.WarnFormat("Control is missing ({0}). Taking control, retry {1} of {2}.", e.Message, retry, maxRetries);
                    wcfInstrument.TakeOverControl();
                }
            }
        }

        /// <summary>
        /// Names the instrument a call works for in the log4net context stack. Each push needs its pop.
        /// </summary>
        internal static void PushLog4NetContext(InstrumentConfiguration config)
        {
            ThreadContext.Stacks[ContextStackName].Push(ContextName(config));
        }

        internal static void PopLog4NetContext()
        {
            ThreadContext.Stacks[ContextStackName].Pop();
        }

        /// <summary>
        /// Names the instrument a worker thread works for, for the whole thread.
        /// </summary>
        internal static void SetLog4NetThreadContext(InstrumentConfiguration config)
        {
            ThreadContext.Properties[InstrumentPropertyName] = ContextName(config);
        }

        private static string ContextName(InstrumentConfiguration config)
        {
            return config == null ? "SII" : $"{config.InstrumentServer}/{config.InstrumentName}";
        }

        /// <summary>
        /// The host name of an instrument server: an empty name, ".", "localhost" or a loopback address
        /// mean this machine.
        /// </summary>
        internal static string GetHostName(string server)
        {
            IPAddress address;
            if (string.IsNullOrEmpty(server) || server == "." || string.Equals(server, "localhost", StringComparison.OrdinalIgnoreCase)
                || (IPAddress.TryParse(server, out address) && IPAddress.IsLoopback(address)))
            {
                return Dns.GetHostName();
            }
            return server;
        }

        /// <summary>
        /// True when the first caller outside this assembly and the framework was built for debugging.
        /// </summary>
        internal static bool IsCalledByDebugAssembly()
        {
            Assembly own = typeof(Util).Assembly;
            foreach (StackFrame frame in new StackTrace().GetFrames() ?? new StackFrame[0])
            {
                Assembly assembly = frame.GetMethod()?.DeclaringType?.Assembly;
                if (assembly == null || assembly == own || assembly.GlobalAssemblyCache)
                {
                    continue;
                }
                var debuggable = assembly.GetCustomAttributes(typeof(DebuggableAttribute), false).OfType<DebuggableAttribute>().FirstOrDefault();
                return debuggable != null && debuggable.IsJITOptimizerDisabled;
            }
            return false;
        }

        private static bool IsWindows => Environment.OSVersion.Platform == PlatformID.Win32NT;

        // The window calls exist on Windows only; elsewhere there is no window to bring forward.
        internal static bool ShowWindow(IntPtr hWnd, int nCmdShow)
        {
            return IsWindows && NativeShowWindow(hWnd, nCmdShow);
        }

        internal static IntPtr GetForegroundWindow()
        {
            return IsWindows ? NativeGetForegroundWindow() : IntPtr.Zero;
        }

        internal static bool SetForegroundWindow(IntPtr hWnd)
        {
            return IsWindows && NativeSetForegroundWindow(hWnd);
        }

        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        private static extern bool NativeShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
        private static extern IntPtr NativeGetForegroundWindow();

        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern bool NativeSetForegroundWindow(IntPtr hWnd);
    }
}
