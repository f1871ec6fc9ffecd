// Stands in for the Hermes GC on the network: starts the simulated GC on 127.0.0.1 and keeps it
// running until standard input closes or a line "quit" is read.

using System;
using System.Globalization;

namespace HermesGCSimulator
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 4000;
			using (HermesSimulator simulator = new HermesSimulator(port))
			{
				simulator.Log = Console.Out;
				simulator.Start();
				Console.WriteLine("Hermes GC simulator listening on 127.0.0.1:{0} (\"quit\" ends it)", simulator.Port);
				string line;
				while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
				{
				}
			}
			return 0;
		}
	}
}
