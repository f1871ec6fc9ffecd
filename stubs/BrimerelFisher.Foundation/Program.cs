// Stands in for the Foundation platform's Program data type (a command run before or after an
// acquisition).
using System;

namespace BrimerelFisher.Foundation.Data
{
    [Serializable]
    public class Program : ICloneable
    {
        public Program(string commandLine, bool runSynchronously)
        {
            CommandLine = commandLine;
            RunSynchronously = runSynchronously;
        }

        public string CommandLine { get; set; }

        public bool RunSynchronously { get; set; }

        public object Clone()
        {
            return new Program(CommandLine, RunSynchronously);
        }
    }
}
