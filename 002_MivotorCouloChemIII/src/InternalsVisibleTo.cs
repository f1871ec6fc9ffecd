using System.Runtime.CompilerServices;

// the tests check the driver's messages against its resources
[assembly: InternalsVisibleTo("Program.Tests")]
