using log4net;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Timers;

namespace Brimerel.Torrerix.Adapt.Signature
{
    /// <summary>
    /// Watches for created files in a directory
    /// </summary>
    internal class DirectoryWatcher : IDisposable
    {
        #region Types

        /// <summary>
        /// Flag values combine bitwise, so All is 1|2|4|8 = 15. MonitoredEvents acts only on the
        /// Created bit.
        /// </summary>
        [Flags]
        internal enum EventTypes
        {
            None = 0,
            Changed = 1,
            Deleted = 2,
            Renamed = 4,
            Created = 8,
            All = Changed | Deleted | Renamed | Created
        }

        #endregion


        #region Fields

        private static readonly ILog s_Log = LogManager.GetLogger("Adapt.Signature");

        private readonly object m_LockObject = new object();
        private bool m_Disposed;
        #endregion

        #region Construction and Finalization
        internal string DirectoryName { get; }

        private readonly FileSystemWatcher m_Watcher = new FileSystemWatcher();
        /// <summary>
        /// One-second debounce interval. AutoReset is turned off in the constructor, so each burst
        /// of events produces a single Elapsed.
        /// </summary>
        private readonly System.Timers.Timer m_Timer = new System.Timers.Timer(1000);

        /// <summary>
        /// Constructor
        /// This constructor is called to initialize everything, just before Watcher starts monitoring
        /// </summary>
        /// <param name="directoryName">The File directory to be watched</param>
        /// <param name="eventTypes">The event to monitor</param>
        internal DirectoryWatcher(string directoryName, EventTypes eventTypes = EventTypes.All)
        {
            // A null or empty name throws. A directory that cannot be created is only logged; the
            // watcher is then left unconfigured and DirectoryName stays null.
            if (string.IsNullOrEmpty(directoryName))
            {
                s_Log.Error(nameof(directoryName));
                throw new ArgumentNullException(nameof(directoryName));
            }

            try
            {
                // This does nothing if the directory already exists. It ensures the path exists
                // before FileSystemWatcher.Path is assigned, which throws for a missing directory.
                _ = Directory.CreateDirectory(directoryName);
            }
            catch (Exception e)
            {
                s_Log.Error(e);
                return;
            }

            // Initialization
            DirectoryName = directoryName;
            m_Timer.AutoReset = false;
            m_Timer.Elapsed += OnTimerElapsed;

            // Setting up the Watcher
            m_Watcher.Path = DirectoryName;
            m_Watcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName;
            m_Watcher.Filter = "*.*";
            // Set through the property so the Created handler is attached before events are
            // enabled.
            MonitoredEvents = eventTypes;

            // Begin watching.
            m_Watcher.EnableRaisingEvents = true;
        }

        #endregion

        #region Events

        internal event EventHandler DirectoryChanged;
        #endregion

        #region Implementation

        internal EventTypes MonitoredEvents
        {
            get => m_MonitoredEvents;
            set
            {
                // The handler is attached or detached only when the value changes, so assigning
                // the same value twice never subscribes twice. The field starts as None.
                if (value != m_MonitoredEvents)
                {
                    m_MonitoredEvents = value;

                    if ((m_MonitoredEvents & EventTypes.Created) == EventTypes.Created)
                    {
                        m_Watcher.Created += OnFileChanged;
                    }
                    else
                    {
                        m_Watcher.Created -= OnFileChanged;
                    }
                }
            }
        }
        private EventTypes m_MonitoredEvents;

        /// <summary>
        /// Occurs when the content in the current directory is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void OnFileChanged(object sender, FileSystemEventArgs eventArgs)
        {
            // Stop followed by Start restarts the countdown, so a stream of created files
            // collapses into one Elapsed about 1 s after the last file.
            m_Timer.Stop();
            m_Timer.Start();
        }

        /// <summary>
        /// DirectoryChanged is raised about 61 s after the last created file (1 s debounce plus the
        /// 60 s delay). It is raised on a thread-pool thread, not the watcher's thread.
        /// </summary>
        private async void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            s_Log.Debug("The directory content of '" + DirectoryName + "' has changed.");
            // Because monitored directory (~.asy file dir) was not triggered instantly after all files have been copied to the target directory, need delay monitoring UUID XML files
            await Task.Delay(60000).ContinueWith(_ => { DirectoryChanged?.Invoke(this, EventArgs.Empty); });
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Gets a value indicating whether the object is disposed. 
        /// </summary>
        protected bool Disposed
        {
            get
            {
                // CodeContracts cannot understand the the lock object allows us to
                // read the disposed state without any race condition.
                lock (m_LockObject)
                {
                    return m_Disposed;
                }
            }
        }

        /// <summary>
        /// Called to preform object specific tasks when disposing and finalizing.
        /// </summary>
        /// <param name="disposing">
        /// Is <c>true</c> if we are in the IDisposable and <c>false</c>
        ///  if we are in the Finalizer.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the disposing path releases anything; the finalizer path does nothing.
            if (disposing)
            {
                // Dispose of managed resources only
                m_Watcher.Dispose();
                m_Timer.Elapsed -= OnTimerElapsed;
                m_Timer.Dispose();
            }
        }

        /// <summary>
        /// Checks whether the object is disposed and throws an 
        /// <see cref="ObjectDisposedException"/> if it is.
        /// </summary>
        protected void CheckDisposed()
        {
            if (Disposed)
            {
                throw new ObjectDisposedException(ToString());
            }
        }

        /// <summary>
        /// IDisposable implementation.
        /// </summary>
        public void Dispose()
        {
            // The lock and the flag ensure Dispose(true) runs once, even when callers race.
            lock (m_LockObject)
            {
                if (!m_Disposed)
                {
                    Dispose(true);
                    m_Disposed = true;
                    // use this in the derived class.
                    GC.SuppressFinalize(this);
                }
            }
        }

        #endregion IDisposable Members

        /// <summary>
        /// Finalizes an instance of the <see cref="DirectoryWatcher"/>class.
        /// </summary>
        ~DirectoryWatcher()
        {
            Dispose(false);
        }
    }
}
