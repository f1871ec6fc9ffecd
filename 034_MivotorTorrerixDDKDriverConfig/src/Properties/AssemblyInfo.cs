using System.Runtime.CompilerServices;

// ReportGenerator is internal and the dialog that calls it is not part of this folder.
[assembly: InternalsVisibleTo("Program.Tests")]
