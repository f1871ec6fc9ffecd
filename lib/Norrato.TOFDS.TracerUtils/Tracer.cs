using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace Norrato.TOFDS.TracerUtils
{
    /// <summary>
    /// Writes the application's diagnostics to the trace listeners.
    /// </summary>
    public static class Tracer
    {
        public static void Info(string message)
        {
            Trace.WriteLine(message, "Info");
        }

        public static void Info(object message)
        {
            Trace.WriteLine(message, "Info");
        }

        public static void InfoFormat(string format, params object[] args)
        {
            Info(string.Format(format, args));
        }

        public static void Warning(string message)
        {
            Trace.WriteLine(message, "Warning");
        }

        /// <summary>Marks the entry to the calling method (its name, from the stack).</summary>
        public static void FunctionPrologue()
        {
            Trace.WriteLine(CallerName() + " >", "Function");
        }

        /// <summary>Marks the exit from the calling method.</summary>
        public static void FunctionEpilogue()
        {
            Trace.WriteLine(CallerName() + " <", "Function");
        }

        private static string CallerName()
        {
            System.Reflection.MethodBase method = new StackFrame(2, false).GetMethod();
            return method == null ? "?" : method.DeclaringType.Name + "." + method.Name;
        }

        public static void Exception(Exception ex)
        {
            Exception(ex, true, false);
        }

        /// <summary>
        /// Writes an exception; with bStack the stack trace too. bShow is accepted for the
        /// callers that ask for it; nothing is shown to the user from here.
        /// </summary>
        public static void Exception(Exception ex, bool bStack, bool bShow)
        {
            if (ex == null)
                return;
            Trace.WriteLine(ex.GetType().Name + ": " + ex.Message + (bStack ? Environment.NewLine + ex.StackTrace : ""), "Exception");
        }
    }

    /// <summary>
    /// Sets control properties from any thread.
    /// </summary>
    public static class ControlExtension
    {
        public static void SetControlTopProperty(Control control, int top)
        {
            if (control.InvokeRequired)
                control.Invoke(new Action(() => control.Top = top));
            else
                control.Top = top;
        }

        public static void SetControlWidthProperty(Control control, int width)
        {
            if (control.InvokeRequired)
                control.Invoke(new Action(() => control.Width = width));
            else
                control.Width = width;
        }
    }
}
