using System.IO;
using System.Diagnostics;


namespace Brimerel.Vanquish.VWD
{
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Text;
using Mivotor.Torrerix.DDK;

    /// <summary>
    ///     Helper to maintain a single file for Debug Output.
    ///     First file will be created at Driver Startup, all following instances will not recreate the file.
    /// </summary>
    internal class TracerSingleton
    {
        /// <summary>
        /// The Singleton Instance
        /// </summary>
        private static TracerSingleton s_Instance;

        /// <summary>
        ///  For Debugging Purpose
        /// </summary>
        private StreamWriter m_debugFile;

        /// <summary>
        /// Private constructor to avoid direct instantiation of the TracerSingleton object
        /// </summary>
        private TracerSingleton()
        {
        }


        /// <summary>
        /// The TracerSingleton instance.
        /// </summary>
        public static TracerSingleton Instance
        {
            get
            {
                // The instance is created lazily on first access and kept for the life of the
                // process.
                if (s_Instance == null)
                {
                    s_Instance = new TracerSingleton();
                }

                return s_Instance;
            }
        }

        /// <summary>
        /// Gets or sets the logger.
        /// </summary>
        /// <value>
        /// The logger.
        /// </value>
        internal ILogger Logger { get; set; }

        /// <summary>
        /// Lock Object for Access to Dump File.
        /// </summary>
        private readonly object m_Key = new object();

        /// <summary>
        /// Lock Object for Trace Dump File.
        /// </summary>
        private readonly object m_DumpFileLock = new object();

        /// <summary>
        /// Create the Dump File.
        /// </summary>
        /// <param name="dumpFileName"> Dump File Name. </param>
        /// <param name="addTimeStampPostFix"> if set to <c>true</c> [add time stamp post fix]. </param>
        internal void CreateDumpFile(string dumpFileName, bool addTimeStampPostFix)
        {
            // Make Method Thread safe
            lock (this.m_Key)
            {
                // A later call while a file is open keeps the existing file, so only the first
                // caller's name and time stamp apply.
                if (this.m_debugFile != null)
                {
                    return;
                }

                try
                {
                    // A null or empty name falls back to "VVWD".
                    string debugFileName = string.IsNullOrEmpty(dumpFileName) ? "VVWD" : dumpFileName;
                    string dateString = string.Empty;

                    if (addTimeStampPostFix)
                    {
                        // The shape is "__<yyyy MM dd>___<long time>_<milliseconds, three
                        // digits>". The long time and date separators depend on the current
                        // culture, so ':', '.' and '/' are replaced to get a valid file name.
                        dateString = "__" + DateTime.Now.ToString("yyyy MM dd") + "___" + DateTime.Now.ToLongTimeString() + "_" + DateTime.Now.Millisecond.ToString("D3");

                        dateString = dateString.Replace(":", "_");
                        dateString = dateString.Replace(".", "_");
                        dateString = dateString.Replace("/", "_");
                    }

                    string fileName = debugFileName + dateString + ".log";

                    // Write dump file to the log folder.
                    var commonPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    // If the common data folder cannot be resolved, the bare file name is used,
                    // relative to the current working directory.
                    if (!string.IsNullOrEmpty(commonPath))
                    {
                        commonPath = Path.Combine(commonPath, @"Mivotor\Torrerix\Log");
                        fileName = Path.Combine(commonPath, fileName);
                    }

                    // FileMode.Create overwrites an existing file. Without the time stamp postfix,
                    // each start replaces the previous log.
                    var fs = File.Open(fileName, FileMode.Create);
                    this.m_debugFile = new StreamWriter(fs);
                    this.m_debugFile.WriteLine("======================================================================");
                    this.m_debugFile.WriteLine("Driver created at " + DateTime.Now + " " + DateTime.Now.Millisecond.ToString("D3"));
                    this.m_debugFile.WriteLine(string.Empty);
                }
                catch (Exception)
                {
                    // On failure the writer stays null so a later call can retry. The exception
                    // still reaches the caller.
                    this.m_debugFile = null;
                    throw;
                }
            }            
        }

        /// <summary>
        /// Close the dump file.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "False positive.")]
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", Justification = "False positive.")]
        internal void CloseDumpFile()
        {
            // Make Method Thread safe
            lock (this.m_Key)
            {
                // A second call does nothing, and CreateDumpFile can open a new file afterwards.
                if (this.m_debugFile != null)
                {
                    this.m_debugFile.Flush();
                    this.m_debugFile.Close();
                    this.m_debugFile = null;
                }
            }            
        }

        #region Dump Incoming and Outgoing Messages to Command Line 
        /// <summary>
        /// Dumps with time stamp the specified line.
        /// </summary>
        /// <param name="line">The line.</param>
        /// <param name="args">The arguments.</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "No problem")]        
        public void DumpWithTime(string line, params object[] args)
        {
            try
            {
                lock (this.m_Key)
                {
                    // A format string whose placeholders do not match the arguments throws here,
                    // and the catch below drops the line.
                    string message = string.Format(line, args);

                    // The logger receives the plain message, while the file gets the time-stamped
                    // line.
                    if (this.Logger != null)
                    {
                        this.Logger.LogMessage(LogLevel.Normal, string.Empty, message);
                    }

                    StringBuilder str = new StringBuilder();
                    // The round-trip "o" format with local kind includes the UTC offset and seven
                    // fractional-second digits.
                    DateTime currentDateTime = new DateTime(DateTime.Now.Ticks, DateTimeKind.Local);
                    str.Append(currentDateTime.ToString("o"));
                    str.Append("\t");
                    str.Append(message);


                    // Until CreateDumpFile has succeeded, lines go only to the logger.
                    if (this.m_debugFile != null)
                    {
                        lock (this.m_DumpFileLock)
                        {
                            this.m_debugFile.WriteLine(str.ToString());
                        }
                    }
                }
            }
            catch (Exception)
            {
                // We Intentionally want to catch general exception here to ensure that the driver does not crash because the dump could not be written.
            }
        }
        #endregion Dump In/Out Objects to Command Line 
    }
}
