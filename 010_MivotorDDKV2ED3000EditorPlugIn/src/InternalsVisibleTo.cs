using System.Runtime.CompilerServices;

// The tests drive the waveform editor and its helper, which the plug-in keeps internal.
[assembly: InternalsVisibleTo("Program.Tests")]
