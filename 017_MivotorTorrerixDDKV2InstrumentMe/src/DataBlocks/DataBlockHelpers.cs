/*
 * Converts between two parallel plug-in data block id types and wraps a host-side plug-in data
 * object behind the DDK plug-in data interface. DataBlockHelpers copies driver id, symbol name and
 * data type id from one id type to the other, passing null through. PlugInData subscribes to the
 * wrapped object's two formatting events at construction. It forwards each to its own subscribers
 * with DDK argument types, then copies the formatted result and error back into the host
 * arguments. The data block wrapper is built on first access, and Dispose detaches the handlers
 * added in the constructor.
 */
using System;
using System.Linq;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.DataBlocks;
using DDKPlugInDataBlockId = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.DataBlocks.PlugInDataBlockId;
using CoPlugInDataBlockId = Mivotor.Torrerix.InstrumentMethod.Interfaces.DataBlocks.PlugInDataBlockId;
using DDKPlugInDataBlocks = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.DataBlocks.PlugInDataBlocks;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.DataBlocks
{
    internal class DataBlockHelpers
    {
        /// <summary>
        /// A null host id yields null; otherwise a new DDK id is built from the same three values.
        /// </summary>
        public static DDKPlugInDataBlockId DDKIdFromCmId(CoPlugInDataBlockId cmId)
        {
            if ( null == cmId )
            {
                return null;
            }

            return new DDKPlugInDataBlockId(cmId.DriverId, cmId.SymbolName, cmId.DataTypeId);
        }

        /// <summary>
        /// Mirror of DDKIdFromCmId: null stays null, and the three values are copied unchanged.
        /// </summary>
        public static CoPlugInDataBlockId CmIdFromDDKId(DDKPlugInDataBlockId ddkId)
        {
            if ( null == ddkId )
            {
                return null;
            }

            return new CoPlugInDataBlockId(ddkId.DriverId, ddkId.SymbolName, ddkId.DataTypeId);
        }

     
    }
    
    /// <summary>
    /// Implementation of <see cref="IPlugInData"/>.
    /// Wraps the CM specific <see cref="Torrerix.InstrumentMethod.Interfaces.DataBlocks.IPlugInData"/>.
    /// </summary>
    internal class PlugInData : IPlugInData, IDisposable
    {
        #region Member variables

        /// <summary>
        /// Must not be null, because the constructor subscribes to its events straight away and
        /// Dispose unsubscribes from it without a null check.
        /// </summary>
        private readonly Torrerix.InstrumentMethod.Interfaces.DataBlocks.IPlugInData m_CoEditorPlugInData;
        /// <summary>
        /// Stays null until PlugInDataBlocks is first read, then holds that wrapper for the
        /// object's lifetime.
        /// </summary>
        private IPlugInDataBlocks m_DataBlocks;
        private bool m_IsDisposed;
        /// <summary>
        /// Serialises adding and removing handlers on the two private backing events.
        /// </summary>
        private readonly object m_ObjectLock = new object();

        #endregion

        #region Constructor/destructor

        public PlugInData(Torrerix.InstrumentMethod.Interfaces.DataBlocks.IPlugInData editorPlugInData)
        {
            // Handling event forwards
            m_CoEditorPlugInData = editorPlugInData;
            m_CoEditorPlugInData.OnProvideFormattedData += CoEditorPlugInDataOnOnProvideFormattedData;
            m_CoEditorPlugInData.OnProvideLegacyFormattedData += CoEditorPlugInInfoOnOnProvideLegacyFormattedData;
            m_IsDisposed = false;
        }

        #endregion

        #region Implementation of IPlugInData

        /// <summary>
        /// Get an interface to access all data blocks.
        /// </summary>
        public IPlugInDataBlocks PlugInDataBlocks
        {
            get
            {
                // The wrapper is created once and cached. If the wrapped object's block collection
                // is null, null is handed to the wrapper through the null-conditional access.
                if ( null == m_DataBlocks )
                {
                    // Create wrapper for internal data blocks.
                    m_DataBlocks = new PlugInDataBlocks(m_CoEditorPlugInData?.PlugInDataBlocks);
                }

                return m_DataBlocks;
            }
        }

        public event EventHandler<ProvideFormattedDataEventArgs> OnProvideFormattedData
        {
            add
            {
                // Handlers are kept only while a wrapped object is present; otherwise the add is
                // ignored.
                if ( null != m_CoEditorPlugInData )
                {
                    lock ( m_ObjectLock)
                    {
                        m_OnProvideFormattedData += value;
                    }
                }
            }

            remove
            {
                if ( null != m_CoEditorPlugInData )
                {
                    lock ( m_ObjectLock)
                    {
                        m_OnProvideFormattedData -= value;
                    }
                }
            }
        }

        public event EventHandler<ProvideLegacyFormattedDataEventArgs> OnProvideLegacyFormattedData
        {
            add
            {
                if ( null != m_CoEditorPlugInData )
                {
                    lock ( m_ObjectLock)
                    {
                        m_OnProvideLegacyFormattedData += value;
                    }
                }
            }

            remove
            {
                if ( null != m_CoEditorPlugInData )
                {
                    lock ( m_ObjectLock)
                    {
                        m_OnProvideLegacyFormattedData -= value;
                    }
                }
            }
        }

        /// <summary>
        /// Backing delegates that the two forwarding handlers invoke when the host raises its
        /// events.
        /// </summary>
        private event EventHandler<ProvideFormattedDataEventArgs> m_OnProvideFormattedData;
        private event EventHandler<ProvideLegacyFormattedDataEventArgs> m_OnProvideLegacyFormattedData;

        #endregion

        #region Private methods

        private void CoEditorPlugInDataOnOnProvideFormattedData(object sender, Torrerix.InstrumentMethod.Interfaces.DataBlocks.ProvideFormattedDataEventArgs coArgs)
        {
            // With no DDK subscribers the host arguments are left unchanged, so no formatted data
            // or error is set.
            if ( null != m_OnProvideFormattedData )
            {
                // The host block id is rebuilt as a DDK id from its driver id, symbol name and
                // data type id.
                var localArgs = new ProvideFormattedDataEventArgs(
                    new PlugInDataBlockId(coArgs.BinaryDataBlockId.DriverId, coArgs.BinaryDataBlockId.SymbolName, coArgs.BinaryDataBlockId.DataTypeId),
                    coArgs.BinaryData
                    );

                m_OnProvideFormattedData(this, localArgs);

                // Runs after all handlers, so the host receives whatever values the last handler
                // left in localArgs.
                coArgs.SetFormattedData(localArgs.FormattedXmlData, localArgs.TypeShortDisplayName, localArgs.TypeLongDisplayName);
                coArgs.Error = localArgs.Error;
            }
        }

        /// <summary>
        /// Legacy path: handlers see only the data type id and binary data, not the driver id or
        /// symbol name.
        /// </summary>
        private void CoEditorPlugInInfoOnOnProvideLegacyFormattedData(object sender, Torrerix.InstrumentMethod.Interfaces.DataBlocks.ProvideFormattedDataEventArgs coArgs)
        {
            if (null != m_OnProvideLegacyFormattedData)
            {
                var localArgs = new ProvideLegacyFormattedDataEventArgs(
                    coArgs.BinaryDataBlockId.DataTypeId,
                    coArgs.BinaryData
                    );

                m_OnProvideLegacyFormattedData(this, localArgs);

                // The returned formatted id is qualified with the driver id and a dot, e.g. driver
                // id "Pump" and FormattedDataId "Flow" give "Pump.Flow".
                coArgs.SetFormattedData(
                    coArgs.BinaryDataBlockId.DriverId + @"." + localArgs.FormattedDataId,
                    localArgs.FormattedXmlData, localArgs.TypeShortDisplayName, localArgs.TypeLongDisplayName);
                
                coArgs.Error = localArgs.Error;
            }
        }

        #endregion Private methods

        #region IDisposable Members
        /// <summary>
        /// Releases used resources
        /// </summary>
        /// <filterpriority>2</filterpriority>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases used resources
        /// </summary>
        /// <param name="disposing">true if resources should be disposed.</param>
        protected virtual void Dispose(bool disposing)
        {
            // m_IsDisposed turns repeated calls into no-ops. A call with disposing false does
            // nothing, since the only cleanup is detaching managed event handlers.
            if (disposing && !m_IsDisposed)
            {
                // Unregister from all CoEvents
                m_CoEditorPlugInData.OnProvideFormattedData -= this.CoEditorPlugInDataOnOnProvideFormattedData;
                m_CoEditorPlugInData.OnProvideLegacyFormattedData -= this.CoEditorPlugInInfoOnOnProvideLegacyFormattedData;
                m_IsDisposed = true;
            }
        }
        #endregion
    }
}
