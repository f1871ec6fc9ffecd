using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Brimerel.Torrerix.Adapt.Signature
{
    /// <summary>
    /// The static constructor hooks AssemblyResolve once per AppDomain. Instances only remove that
    /// hook when disposed.
    /// </summary>
    internal class AssemblyResolver : IDisposable
    {
        internal static string TorrerixBinPath { get; }

        static AssemblyResolver()
        {
            TorrerixBinPath = GetTorrerixBinPath();
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
        }

        #region Construction and Finalization

        internal AssemblyResolver()
        {
        }
        #endregion

        #region Fields

        /// <summary>
        /// Returns the parent of the folder that holds this assembly, with a trailing separator.
        /// For example, "D:\App\Plugins\Adapt.dll" gives "D:\App\Plugins\..\".
        /// </summary>
        private static string GetTorrerixBinPath() =>
            Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) +
            $"{Path.DirectorySeparatorChar}..{Path.DirectorySeparatorChar}";

        private readonly object m_LockObject = new object();
        private bool m_Disposed;

        #endregion Fields

        private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                if (string.IsNullOrEmpty(TorrerixBinPath)) { return null; }

                string assemblyName = $"{args.Name.Split(',')[0]}";

                var assemblyPath = Path.Combine(TorrerixBinPath, assemblyName + ".dll");
                return File.Exists(assemblyPath)
                        ? Assembly.LoadFrom(assemblyPath)
                        : null;
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
            }

            return null;
        }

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
            // Repeated calls are harmless. The finalizer path only marks the instance as disposed.
            if (m_Disposed)
            {
                return;
            }

            // The handler is static, so disposing any one resolver stops resolution for every
            // instance.
            if (disposing)
            {
                // Dispose of managed resources only
                AppDomain.CurrentDomain.AssemblyResolve -= OnAssemblyResolve;
            }

            m_Disposed = true;
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="AssemblyResolver"/>class.
        /// </summary>
        ~AssemblyResolver()
        {
            Dispose(false);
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
    }
}
