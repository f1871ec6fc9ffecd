using System.Runtime.CompilerServices;

// The SII logs into its own log4net repository, which SiiCtrl configures from Brimerel.Torrerix.Sii.config.
[assembly: log4net.Config.Repository("Brimerel.Torrerix.Sii")]

[assembly: InternalsVisibleTo("Program.Tests")]
