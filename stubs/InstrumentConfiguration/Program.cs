// Stands in for the host's instrument configuration program: it records each start with its arguments in
// InstrumentConfiguration.log in its working folder, then stays open until it is closed (at most two minutes).
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace TorrerixStandIns.InstrumentConfiguration
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string line = $"{DateTime.Now:O} pid {Process.GetCurrentProcess().Id} started with: {string.Join(" ", args)}";
            File.AppendAllText(Path.Combine(Environment.CurrentDirectory, "InstrumentConfiguration.log"), line + Environment.NewLine);
            Console.WriteLine(line);
            Thread.Sleep(TimeSpan.FromMinutes(2));
            return 0;
        }
    }
}
