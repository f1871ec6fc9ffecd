/*
 * Extends editor plug-in info with method transfer information, creating the DDK wrapper lazily
 * and disposing it along with this object.
 */
using System;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    internal class TransferPlugInInfo : EditorPlugInInfo, ITransferPlugInInfo, IDisposable
    {
        private IMethodTransferInfo m_MethodTransferInfo;

        internal TransferPlugInInfo(EditorRuntime runtime, IEditorPlugInInfo editorPlugInInfo)
            : base(runtime, editorPlugInInfo)
        { }


        #region ITransferPlugInInfo Members

        /// <summary cref="ITransferPlugInInfo.MethodTransferInfo" />
        public IMethodTransferInfo MethodTransferInfo
        {
            get
            {
                // Created on the first read that finds host transfer info, using this plug-in's
                // symbol and the runtime's edit method, and cached after that. While the host has
                // none, each read returns null and checks again on the next read.
                if (m_MethodTransferInfo == null && m_CoEditorPlugInInfo != null && m_CoEditorPlugInInfo.MethodTransferInfo != null)
                    m_MethodTransferInfo = new DDK.V2.InstrumentMethodEditor.Implementation.MethodTransfer.MethodTransferInfo(
                        m_CoEditorPlugInInfo.MethodTransferInfo, this.Symbol, m_EditorRuntime.EditMethod);

                return m_MethodTransferInfo;
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary cref="IDisposable.Dispose" />
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only a wrapper this class created is disposed, and the is check also covers the case
            // where none was ever created. The method is virtual so subclasses can add their own
            // cleanup.
            if (disposing && m_MethodTransferInfo is DDK.V2.InstrumentMethodEditor.Implementation.MethodTransfer.MethodTransferInfo)
                (m_MethodTransferInfo as DDK.V2.InstrumentMethodEditor.Implementation.MethodTransfer.MethodTransferInfo).Dispose();
        }

        #endregion
    }
}
