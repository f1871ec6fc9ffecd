/*
 * Top-level DDK view of a host chromatography system. The constructor wraps the data acquisition,
 * injector and pump subsystems once, so the getters always return the same instances. Data
 * acquisition receives the whole component factory, while the injector and pump subsystems receive
 * only its EditMethod.
 */
using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using IHost_ChromatographySystem = Mivotor.Torrerix.InstrumentMethod.Interfaces.IChromatographySystem;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    class ChromatographySystem : IChromatographySystem
    {
        private IHost_ChromatographySystem m_CoSystem;
        private DataAcquisition m_DataAcquisition;
        private InjectorSubsystem m_InjectorSubsystem;
        private ComponentFactory m_ComponentFactory;
        private PumpSubsystem m_PumpSubsystem;

        internal ChromatographySystem(ComponentFactory factory, IHost_ChromatographySystem coSystem)
        {
            m_CoSystem = coSystem;
            m_ComponentFactory = factory;

            // Building this also builds the detector and auxiliary channel collections inside
            // DataAcquisition.
            m_DataAcquisition = new DataAcquisition(m_ComponentFactory, m_CoSystem.DataAcquisition);
            m_InjectorSubsystem = new InjectorSubsystem(m_ComponentFactory.EditMethod, m_CoSystem.InjectorSubsystem);
            m_PumpSubsystem = new PumpSubsystem(m_ComponentFactory.EditMethod, m_CoSystem.PumpSubsystem);
        }


        #region IChromatographySystem Members

        public IDataAcquisition DataAcquisition
        {
            get { return m_DataAcquisition; }
        }

        public IInjectorSubsystem InjectorSubsystem
        {
            get { return m_InjectorSubsystem; }
        }

        public IPumpSubsystem PumpSubsystem
        {
            get { return m_PumpSubsystem; }
        }

        #endregion
    }
}
