using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    /// <summary>
    /// Pairs a provider with a count of callbacks currently using it. RemoveLink drops the entry
    /// only when this count is zero. It starts at 0 because AddLink does not count as a use.
    /// </summary>
    class ReferenceCountedFormulaValueProvider
    {
        public ReferenceCountedFormulaValueProvider(IFormulaValueProvider _managed)
	    {
            FormulaValueProvider = _managed;
            mlRefCount = 0;
	    }

        /// <summary>
        /// The increments and decrements are not atomic on their own. Every caller in this file
        /// holds the mapLinks lock around them.
        /// </summary>
        public int Lock()
        { 
            return ++mlRefCount; 
        }
        
        public int Unlock()
        { 
            return --mlRefCount; 
        }

        public IFormulaValueProvider FormulaValueProvider { get; set; }
        
        public int ReferenceCount
        {
            get
            {
                return mlRefCount;
            }
        }

        private int mlRefCount;
    }


    public class FormulaValueProviderLink
    {
        /// <summary>
        /// Increments the use count before returning, so RemoveLink cannot drop the provider while
        /// a callback is running. Each call that returns a provider must be followed by
        /// UnlockManaged.
        /// </summary>
        private static IFormulaValueProvider GetManaged( IntPtr _unmanaged )
        {
            IFormulaValueProvider managed = null;

            // Implicit nulls.
            managed = null;

            lock( mapLinks )
            {
                if( mapLinks.ContainsKey( _unmanaged ) )
                {
                    mapLinks[_unmanaged].Lock();
                    managed = mapLinks[_unmanaged].FormulaValueProvider;
                }
            }

            return managed;
        }

        /// <summary>
        /// Returns the new count, or -1 when the handle is not mapped.
        /// </summary>
        private static int UnlockManaged( IntPtr _unmanaged )
        {
            int lRefCount = -1;

            lock (mapLinks)
            {
                if (mapLinks.ContainsKey(_unmanaged))
                {
                    lRefCount = mapLinks[_unmanaged].Unlock();
                }
            }

            return lRefCount;
        }   

        /// <summary>
        /// A handle that is already mapped keeps its first provider, and the new one is silently
        /// ignored. To replace a provider, remove the link first.
        /// </summary>
        public static void AddLink( IntPtr _unmanaged, IFormulaValueProvider _managed )
        {
            try
            {
                // Enter the critical section.
                System.Threading.Monitor.Enter( mapLinks );

                if( false == mapLinks.ContainsKey( _unmanaged ) )
                {
                    mapLinks.Add( _unmanaged, new ReferenceCountedFormulaValueProvider( _managed ) );
                }
            }
            finally
            {
                // Leave the critical section.
                System.Threading.Monitor.Exit( mapLinks );
            }
        }

        /// <summary>
        /// Blocks until no callback holds the provider, then unmaps it. An unmapped handle returns
        /// at once. If a callback never returns, this keeps waiting.
        /// </summary>
        public static void RemoveLink( IntPtr _unmanaged )
        {
            int lRefCount = 0;

            do
            {
                try
                {
                    // Enter the critical section.
                    System.Threading.Monitor.Enter( mapLinks );

                    if( mapLinks.ContainsKey( _unmanaged ) )
                    {
                        // The entry is removed only in the same locked pass that saw a zero count.
                        // A GetManaged call therefore cannot slip in between the check and the
                        // removal.
                        lRefCount = mapLinks[_unmanaged].ReferenceCount;

                        if( 0 == lRefCount )
                        {
                            mapLinks.Remove( _unmanaged );
                        }
                    }
                    else
                    {
                        // Implicitly done - not mapped.
                        lRefCount = 0;
                    }
                }
                finally
                {
                    // Leave the critical section.
                    System.Threading.Monitor.Exit( mapLinks );
                }

                // The wait happens outside the lock so that running callbacks can reach
                // UnlockManaged and bring the count down. The count is then checked again every
                // 500 ms.
                if( 0 != lRefCount )
                {
                    // Sleep for 500ms as this function doesn't 
                    // do anything on timeout and we need to take 
                    // the loop while out of the critical section.
                    Tracer.Info( String.Format( "Managed link reference count is {0} - waiting for zero", lRefCount ) );
                    System.Threading.Thread.Sleep( 500 );
                }
            } while( lRefCount != 0 );
        }

        /// <summary>
        /// Callbacks all follow the same pattern: look up and lock the provider, call it, then
        /// unlock in finally. The unlock runs even if the provider throws, and the exception still
        /// propagates to the caller.
        /// </summary>
        public static IntPtr GetSampleId( IntPtr _unmanaged )
        {
            IFormulaValueProvider managed = null;
            IntPtr sampleId;
            string sampleIdString = null;

            // Implicit nulls.
            sampleId = IntPtr.Zero;

            try
            {
                // Get the managed class based upon the link.
                managed = GetManaged( _unmanaged );

                // If valid.
                if( null != managed  )
                {
                    // Call the managed function.
                    sampleIdString = managed.GetSampleId();
                    // Allocated with AllocHGlobal, so the receiver owns the buffer and must free
                    // it. A null string from the provider yields IntPtr.Zero, the same value
                    // returned for an unmapped handle.
                    sampleId = Marshal.StringToHGlobalAuto( sampleIdString );
                }
            }
            finally
            {
                // Unlock the managed reference.
                if( null != managed ) UnlockManaged( _unmanaged );
            }

            return sampleId;
        }

        public static IntPtr GetVariableValue( IntPtr _unmanaged, String _variableName )
        {
            IFormulaValueProvider managed = null;
            IntPtr value;
            string valueString = null;

            // Implicit nulls.
            value = IntPtr.Zero;

            try
            {
                // Get the managed class based upon the link.
                managed = GetManaged( _unmanaged );

                // If valid.
                if( null != managed  )
                {
                    // Call the managed function.
                    valueString = managed.GetVariableValue( _variableName );
                    // The receiver must free the buffer. IntPtr.Zero means either a null value or
                    // an unmapped handle.
                    value = Marshal.StringToHGlobalAuto( valueString );
                }
            }
            finally
            {
                // Unlock the managed reference.
                if( null != managed ) UnlockManaged( _unmanaged );
            }

            return value;
        }

        public static IntPtr GetINIFileValue(IntPtr _unmanaged, String _iniFileName, String _iniFileSection, String _iniFileField)
        {
            IFormulaValueProvider managed = null;
            IntPtr value;
            string valueString = null;

            // Implicit nulls.
            value = IntPtr.Zero;

            try
            {
                // Get the managed class based upon the link.
                managed = GetManaged( _unmanaged );

                // If valid.
                if( null != managed  )
                {
                    // Call the managed function.
                    valueString = managed.GetINIFileValue( 
                        _iniFileName, _iniFileSection, _iniFileField );
                    // The receiver must free the buffer. IntPtr.Zero means either a null value or
                    // an unmapped handle.
                    value = Marshal.StringToHGlobalAuto( valueString );
                }
            }
            finally
            {
                // Unlock the managed reference.
                if( null != managed ) UnlockManaged( _unmanaged );
            }

            return value;
        }

        /// <summary>
        /// Marshalled as a single byte rather than the default four-byte Win32 BOOL. Returns false
        /// for an unmapped handle.
        /// </summary>
        [return: MarshalAs( UnmanagedType.U1 )]
        public static bool IsOptionInstalled( IntPtr _unmanaged, String _option )
        {
            IFormulaValueProvider managed = null;
            bool isInstalled = false;

            try
            {
                // Get the managed class based upon the link.
                managed = GetManaged( _unmanaged );

                // If valid.
                if( null != managed  )
                {
                    // Call the managed function.
                    isInstalled = managed.IsOptionInstalled( _option );
                }
            }
            finally
            {
                // Unlock the managed reference.
                if( null != managed ) UnlockManaged( _unmanaged );
            }

            return isInstalled;
        }

        public static IntPtr QueryUser( IntPtr _unmanaged, string _caption, string _prompt, string _buttons, string _fields )
        {
            IFormulaValueProvider managed = null;
            IntPtr value;
            string valueString = null;

            // Implicit nulls.
            value = IntPtr.Zero;

            try
            {
                // Traced before the lookup, so the entry is logged even when the handle is
                // unmapped.
                Tracer.Info( "QueryUser" );

                // Get the managed class based upon the link.
                managed = GetManaged( _unmanaged );

                // If valid.
                if( null != managed  )
                {
                    // Call the managed function.
                    valueString = managed.QueryUser( _caption, _prompt, _buttons, _fields );
                    // The receiver must free the buffer. IntPtr.Zero means either a null answer or
                    // an unmapped handle.
                    value = Marshal.StringToHGlobalAuto( valueString );
                }
            }
            finally
            {
                // Unlock the managed reference.
                if( null != managed ) UnlockManaged( _unmanaged );
            }

            return value;
        }

        public static IntPtr FindVial( IntPtr _unmanaged, String _container, String _index )
        {
            IFormulaValueProvider managed = null;
            IntPtr value;
            string valueString = null;

            // Implicit nulls.
            value = IntPtr.Zero;

            try
            {
                // Get the managed class based upon the link.
                managed = GetManaged( _unmanaged );

                // If valid.
                if( null != managed  )
                {
                    // Call the managed function.
                    valueString = managed.FindVial( _container, _index );
                    // The receiver must free the buffer. IntPtr.Zero means either a null result or
                    // an unmapped handle.
                    value = Marshal.StringToHGlobalAuto( valueString );
                }
            }
            finally
            {
                // Unlock the managed reference.
                if( null != managed ) UnlockManaged( _unmanaged );
            }

            return value;
        }

        /// <summary>
        /// Void callbacks do nothing for an unmapped handle, so the native side gets no indication
        /// that the call was dropped.
        /// </summary>
        public static void ApplyState( IntPtr _unmanaged, String _state )
        {
            IFormulaValueProvider managed = null;

            try
            {
                // Get the managed class based upon the link.
                managed = GetManaged( _unmanaged );

                // If valid.
                if( null != managed  )
                {
                    // Call the managed function.
                    managed.ApplyState( _state );
                }
            }
            finally
            {
                // Unlock the managed reference.
                if( null != managed ) UnlockManaged( _unmanaged );
            }
        }

        public static void JumpToState( IntPtr _unmanaged, String _state )
        {
            IFormulaValueProvider managed = null;

            try
            {
                // Get the managed class based upon the link.
                managed = GetManaged( _unmanaged );

                // If valid.
                if( null != managed  )
                {
                    // Call the managed function.
                    managed.JumpToState( _state );
                }
            }
            finally
            {
                // Unlock the managed reference.
                if( null != managed ) UnlockManaged( _unmanaged );
            }
        }

        public static void AuditMessage( IntPtr _unmanaged, String _message )
        {
            IFormulaValueProvider managed = null;

            try
            {
                // Get the managed class based upon the link.
                managed = GetManaged( _unmanaged );

                // If valid.
                if( null != managed  )
                {
                    // Call the managed function.
                    managed.AuditMessage( _message );
                }
            }
            finally
            {
                // Unlock the managed reference.
                if( null != managed ) UnlockManaged( _unmanaged );
            }
        }

        public static void TagCommands( IntPtr _unmanaged, String _tagCommands )
        {
            IFormulaValueProvider managed = null;

            try
            {
                // Get the managed class based upon the link.
                managed = GetManaged( _unmanaged );

                // If valid.
                if( null != managed  )
                {
                    // Call the managed function.
                    managed.TagCommands( _tagCommands );
                }
            }
            finally
            {
                // Unlock the managed reference.
                if( null != managed ) UnlockManaged( _unmanaged );
            }
        }

        public static void SetVariable( IntPtr _unmanaged, String _variableName, String _variableValue )
        {
            IFormulaValueProvider managed = null;

            try
            {
                // Get the managed class based upon the link.
                managed = GetManaged( _unmanaged );

                // If valid.
                if( null != managed  )
                {
                    // Call the managed function.
                    managed.SetVariable( _variableName, _variableValue );
                }
            }
            finally
            {
                // Unlock the managed reference.
                if( null != managed ) UnlockManaged( _unmanaged );
            }
        }

        public static void RestartSample( IntPtr _unmanaged )
        {
            IFormulaValueProvider managed = null;

            try
            {
                // Get the managed class based upon the link.
                managed = GetManaged( _unmanaged );

                // If valid.
                if( null != managed  )
                {
                    // Call the managed function.
                    managed.RestartSample();
                }
            }
            finally
            {
                // Unlock the managed reference.
                if( null != managed ) UnlockManaged( _unmanaged );
            }
        }

        public static void NextSample( IntPtr _unmanaged, String _error )
        {
            IFormulaValueProvider managed = null;

            try
            {
                // Get the managed class based upon the link.
                managed = GetManaged( _unmanaged );

                // If valid.
                if( null != managed  )
                {
                    // Call the managed function.
                    managed.NextSample( _error );
                }
            }
            finally
            {
                // Unlock the managed reference.
                if( null != managed ) UnlockManaged( _unmanaged );
            }
        }
        
        public static void NextState(IntPtr _unmanaged)
        {
            IFormulaValueProvider managed = null;
            
            try
            {
                // Get the managed class based upon the link.
                managed = GetManaged( _unmanaged );

                // If valid.
                if( null != managed  )
                {
                    // Call the managed function.
                    managed.NextState();
                }
            }
            finally
            {
                // Unlock the managed reference.
                if( null != managed ) UnlockManaged(_unmanaged);
            }
        }

        public static void PauseSample( IntPtr _unmanaged, String _error )
        {
            IFormulaValueProvider managed = null;

            try
            {
                // Get the managed class based upon the link.
                managed = GetManaged( _unmanaged );

                // If valid.
                if( null != managed  )
                {
                    // Call the managed function.
                    managed.PauseSample( _error );
                }
            }
            finally
            {
                // Unlock the managed reference.
                if( null != managed ) UnlockManaged( _unmanaged );
            }
        }

        public static void Warning( IntPtr _unmanaged, String _error )
        {
            IFormulaValueProvider managed = null;

            try
            {
                // Get the managed class based upon the link.
                managed = GetManaged( _unmanaged );

                // If valid.
                if( null != managed  )
                {
                    // Call the managed function.
                    managed.Warning( _error );
                }
            }
            finally
            {
                // Unlock the managed reference.
                if( null != managed ) UnlockManaged( _unmanaged );
            }
        }

        public static void EndSequence( IntPtr _unmanaged, String _error )
        {
            IFormulaValueProvider managed = null;

            try
            {
                // Get the managed class based upon the link.
                managed = GetManaged( _unmanaged );

                // If valid.
                if( null != managed  )
                {
                    // Call the managed function.
                    managed.EndSequence( _error );
                }
            }
            finally
            {
                // Unlock the managed reference.
                if( null != managed ) UnlockManaged( _unmanaged );
            }
        }

        /// <summary>
        /// Shared by the whole process and keyed by the native object's pointer. It also serves as
        /// the lock object for every count change, lookup, add and remove.
        /// </summary>
        private static Dictionary<IntPtr, ReferenceCountedFormulaValueProvider> mapLinks
			= new Dictionary<IntPtr, ReferenceCountedFormulaValueProvider>();
    }
}
