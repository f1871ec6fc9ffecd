/*
 * Holds a plug-in instance together with the editor runtime and the host editor plug-in it belongs
 * to. It forwards the driver ID from the host plug-in and exposes the runtime and host plug-in to
 * other implementation classes. The symbol is resolved afresh on each read.
 */
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    internal class PlugInBase : IPlugInBase
    {
        private InstrumentMethod.Interfaces.IEditorPlugIn m_CoEditorPlugIn;
        private EditorRuntime m_Runtime;
        private object m_Instance = null;

        public PlugInBase(object instance, EditorRuntime runtime, InstrumentMethod.Interfaces.IEditorPlugIn coPlugIn)
        {
            m_Runtime = runtime;
            m_Instance = instance;
            m_CoEditorPlugIn = coPlugIn;
        }

        internal EditorRuntime Runtime
        {
            get { return m_Runtime; }
        }

        internal InstrumentMethod.Interfaces.IEditorPlugIn CoEditorPlugIn
        {
            get { return m_CoEditorPlugIn; }
        }


        #region IPlugInBase Members

        /// <summary cref="IPlugInBase.DriverID" />
        public string DriverID
        {
            get { return m_CoEditorPlugIn.DriverID; }
        }

        /// <summary cref="IPlugInBase.Symbol" />
        public ISymbol Symbol
        {
            get
            {
                // The host symbol is translated to its DDK symbol through the runtime's edit
                // method, so the result follows that edit method's current mapping and is not
                // cached here.
                Common.Symbols.Interfaces.ISymbol symbol = m_CoEditorPlugIn.Symbol;
                return m_Runtime.EditMethod.GetSymbol(symbol);
            }
        }

        /// <summary cref="IPlugInBase.Instance" />
        public object Instance
        {
            get { return m_Instance; }
        }

        #endregion
    }
}
