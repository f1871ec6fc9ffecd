[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Program.Tests")]
