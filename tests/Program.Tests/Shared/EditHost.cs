using System;
using System.IO;

namespace Program.Tests.Shared
{
    /// <summary>Runs the host's edit verb on a plug-in and one of the host's symbols files, as from the command line.</summary>
    internal static class EditHost
    {
        /// <summary>The exit code; output gets what the verb printed.</summary>
        public static int Run(Type plugIn, string symbols, out string output, params string[] options)
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Symbols", symbols);
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); !File.Exists(file) && dir != null; dir = dir.Parent)
                file = File.Exists(Path.Combine(dir.FullName, "stubs", "TorrerixHost", "Symbols", symbols)) ? Path.Combine(dir.FullName, "stubs", "TorrerixHost", "Symbols", symbols) : file;
            var args = new string[options.Length + 2];
            args[0] = plugIn.Assembly.Location;
            args[1] = file;
            options.CopyTo(args, 2);
            TextWriter console = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                // On a thread of its own: the timer with which the batch answers message boxes ends with it.
                int code = 0;
                var thread = new System.Threading.Thread(() => code = TorrerixHost.EditVerb.Run(args));
                thread.SetApartmentState(System.Threading.ApartmentState.STA);
                thread.Start();
                thread.Join();
                return code;
            }
            finally
            {
                Console.SetOut(console);
                output = writer.ToString();
            }
        }
    }
}
