/*
 * Wraps instrument access and a signature manager behind IAdaptSignature. The constructor gets the
 * access implementation, builds a signature provider on it, then builds a manager on that
 * provider; the declaration-signature query delegates to that manager. Dispose releases the
 * provider, manager, access object and implementation in that order and nulls each field, so a
 * second Dispose does nothing and later queries return null.
 */
using log4net;
using System;
using System.Collections.Generic;
using Brimerel.AdaptSemantics.SHACL.Validator;
using Brimerel.Torrerix.Ardia.InstrumentAccess.Connector.Implementations;
using Brimerel.Torrerix.Ardia.InstrumentAccess.Connector.Interfaces;
using Brimerel.Torrerix.Adapt.Signature.Library.Interfaces;
using Brimerel.Torrerix.Adapt.Signature.Library.Models;
using Brimerel.Torrerix.Adapt.Signature.Models;
using Brimerel.Torrerix.Adapt.Signature.SignatureProvider;

namespace Brimerel.Torrerix.Adapt.Signature
{
    /// <summary>
    /// Connects the instrument access layer to the signature manager. If TorrerixAccess provides
    /// no implementation, the provider and manager stay null.
    /// </summary>
    internal class AdaptSignature : IAdaptSignature, IDisposable
    {
        private static readonly ILog s_Log = LogManager.GetLogger("Adapt.Signature");

        private ITorrerixAccessImplementation m_CmAccessImpl;
        private TorrerixAccess m_CmAccess;
        private Models.SignatureProvider m_SignatureProvider;
        private ISignatureManager m_SignatureManager;

        internal AdaptSignature()
        {
            s_Log.Info("AdaptSignature enter");

            m_CmAccess = new TorrerixAccess();
            m_CmAccessImpl = m_CmAccess.TorrerixImplementation;
            if (m_CmAccessImpl is null)
            {
                s_Log.Info("AdaptSignature leave (m_CmAccessImpl == null)");
                return;
            }

            m_SignatureProvider = new Models.SignatureProvider(m_CmAccessImpl);
            // The manager gets this instance as well as the provider, so it holds a reference back
            // to the object that owns the SignatureUpdates event.
            m_SignatureManager = new SignatureManager(m_SignatureProvider, this);            
            s_Log.Info("AdaptSignature leave");
        }

        public void Dispose()
        {
            m_SignatureProvider?.Dispose();
            m_SignatureProvider = null;

            m_SignatureManager?.Dispose();
            m_SignatureManager = null;

            m_CmAccess?.Dispose();
            m_CmAccess = null;

            m_CmAccessImpl?.Dispose();
            m_CmAccessImpl = null;

            s_Log.Info("Shutting down AdaptSignature");
        }

        public event EventHandler<SerializedSignatureEventArgs> SignatureUpdates;

        /// <summary>
        /// Raises SignatureUpdates with this instance as sender; with no subscribers the
        /// null-conditional call does nothing.
        /// </summary>
        internal virtual void OnSignatureUpdates(SerializedSignatureEventArgs e)
        {
            SignatureUpdates?.Invoke(this, e);
        }

        /// <summary>
        /// Returns the manager's replies when TryGetDeclarationSignaturePerRootModule succeeds.
        /// Null means either no manager was built or the attempt failed; on failure a non-empty
        /// error text is logged first.
        /// </summary>
        IList<DeclarationSignatureRootModuleReply> IAdaptSignature.GetDeclarationSignaturePerRootModule(
            IList<DeclarationSignatureRootModuleRequest> declarationSignatureRequests)
        {
            s_Log.Debug("GetDeclarationSignaturePerRootModule enter");
            if (m_SignatureManager == null)
            {
                s_Log.Debug("GetDeclarationSignaturePerRootModule leave (m_SignatureManager == null)");
                return null;
            }
            if (m_SignatureManager.TryGetDeclarationSignaturePerRootModule(
                declarationSignatureRequests,
                out IList<DeclarationSignatureRootModuleReply> declarationSignature, out string error))
            {
                s_Log.Debug("GetDeclarationSignaturePerRootModule leave");
                return declarationSignature;
            }
            if (!string.IsNullOrEmpty(error))
            {
                s_Log.Error(error);
            }
            s_Log.Debug("GetDeclarationSignaturePerRootModule leave");
            return null;
        }
    }
}
