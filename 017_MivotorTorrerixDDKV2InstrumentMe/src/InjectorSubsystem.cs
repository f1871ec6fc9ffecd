/*
 * Wraps a CO injector subsystem. The constructor builds one DDK collection over its injector
 * devices and one over its ready-for-inject devices. Each collection receives a factory method
 * that wraps a CO device in the matching DDK class using this subsystem's EditMethod. The
 * properties return those same collection instances on every read.
 */
using CoSymbol = Mivotor.Torrerix.Common.Symbols.Interfaces.ISymbol;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    class InjectorSubsystem : IInjectorSubsystem
    {
        #region Constructor

        public InjectorSubsystem(EditMethod editMethod,
            Torrerix.InstrumentMethod.Interfaces.IInjectorSubsystem coInjectorSubsystem)
        {
            // m_EditMethod is assigned before the collections are built because both factory
            // methods read it whenever a collection creates a wrapper.
            m_EditMethod = editMethod;
            m_CoInjectorSubsystem = coInjectorSubsystem;
            m_InjectorDeviceCollection = new InjectorDeviceCollection(
                m_EditMethod, 
                m_CoInjectorSubsystem.InjectorDevices,
                InjectorDeviceFactory);
            m_ReadyForInjectDeviceCollection = new ReadyForInjectDeviceCollection(
                m_EditMethod,
                m_CoInjectorSubsystem.ReadyForInjectDevices,
                ReadyForInjectDeviceFactory);
        }

        #endregion
        #region IInjectorSubsystem Implementation

        /// <summary>
        /// Passed to InjectorDeviceCollection as its object factory; it returns a new wrapper on
        /// each call.
        /// </summary>
        private IInjectorDevice InjectorDeviceFactory(Torrerix.InstrumentMethod.Interfaces.IInjectorDevice syncObject)
        {
            return new InjectorDevice(m_EditMethod, syncObject);
        }

        private IReadyForInjectDevice ReadyForInjectDeviceFactory(Torrerix.InstrumentMethod.Interfaces.IReadyForInjectDevice syncObject)
        {
            return new ReadyForInjectDevice(m_EditMethod, syncObject);
        }

        public IInjectorDeviceCollection InjectorDevices 
        {
            get
            {
                return m_InjectorDeviceCollection;
            }
        }

        public IReadyForInjectDeviceCollection ReadyForInjectDevices
        {
            get
            {
                return m_ReadyForInjectDeviceCollection;
            }
        }
        #endregion

        #region Private Data Members

        private EditMethod m_EditMethod;
        private Torrerix.InstrumentMethod.Interfaces.IInjectorSubsystem m_CoInjectorSubsystem;
        private InjectorDeviceCollection m_InjectorDeviceCollection;
        private ReadyForInjectDeviceCollection m_ReadyForInjectDeviceCollection;

        #endregion

    }
}
