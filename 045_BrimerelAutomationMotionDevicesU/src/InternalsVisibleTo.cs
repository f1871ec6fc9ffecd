using System.Runtime.CompilerServices;

// ActionExecutor is internal; the tests run its scripts directly.
[assembly: InternalsVisibleTo("Program.Tests")]
