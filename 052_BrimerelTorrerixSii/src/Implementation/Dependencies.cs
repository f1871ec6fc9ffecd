/*
 * Supplies collaborators: one instrument callback, created on first request and then reused; the
 * scope manager from SiiCtrl; and a CmSdkProxy.
 */
using Brimerel.Torrerix.Sii.Interfaces;
using Brimerel.Torrerix.Sii.Utilities;

namespace Brimerel.Torrerix.Sii.Implementation
{
    internal class Dependencies : IDependencies
    {
        private ISiiInstrumentCallback m_SiiInstrumentCallback = null;


        #region IDependencies members

        public ISiiInstrumentCallback GetInstrumentCallback()
        {
            if (m_SiiInstrumentCallback == null)
                m_SiiInstrumentCallback = new InstrumentCallback();

            return m_SiiInstrumentCallback;
        }

        public ISdkScopeManager GetSdkScopeManager()
        {
            return SiiCtrl.GetSdkScopeManager();
        }

        public ICmSdkProxy GetCmSdkProxy()
        {
            // Each call builds a new proxy, so separate callers never share one.
            return new CmSdkProxy();
        }
        #endregion
    }
}
