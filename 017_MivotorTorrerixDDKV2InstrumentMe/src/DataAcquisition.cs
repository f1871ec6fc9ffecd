/*
 * DDK view of the host's data acquisition. The constructor builds a detector collection and an
 * auxiliary channel collection over the host's Detectors and Channels. Each collection gets an
 * ObjectFactory delegate here that wraps a host item in its DDK type. The CreateChannelDescription
 * overloads unwrap DDK symbols and commands to host objects, optionally with a time range
 * converted by TypeConversionHelper. They have the host create the description and return a fresh
 * ChannelDescription wrapper, which is not added to either collection here.
 */
using Mivotor.Torrerix.Common;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;

using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation;

using IHost_Symbol = Mivotor.Torrerix.Common.Symbols.Interfaces.ISymbol;
using IHost_Command = Mivotor.Torrerix.Common.Symbols.Interfaces.ICommand;
using IHost_DataAcquisition = Mivotor.Torrerix.InstrumentMethod.Interfaces.IDataAcquisition;
using IHost_Detector = Mivotor.Torrerix.InstrumentMethod.Interfaces.IDetector;
using IHost_AuxiliaryChannel = Mivotor.Torrerix.InstrumentMethod.Interfaces.IAuxiliaryChannel;
using IHost_ChannelDescription = Mivotor.Torrerix.InstrumentMethod.Interfaces.IChannelDescription;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    class DataAcquisition : IDataAcquisition
    {
        private IHost_DataAcquisition m_CoDataAcquisition;
        private ComponentFactory m_ComponentFactory;
        private DetectorCollection m_DetectorCollection;
        private AuxiliaryChannelCollection m_AuxiliaryChannelCollection;

        #region Construction
        public DataAcquisition(ComponentFactory componentFactory, IHost_DataAcquisition coDataAcquisition)
        {
            m_CoDataAcquisition = coDataAcquisition;
            m_ComponentFactory = componentFactory;

            // Unlike the auxiliary channel collection, the detector collection also receives the
            // component factory.
            m_DetectorCollection = new DetectorCollection(m_ComponentFactory,
                                                          m_CoDataAcquisition.Detectors,
                                                          new ObjectFactory<IHost_Detector, IDetector>(DetectorFactory));

            m_AuxiliaryChannelCollection = new AuxiliaryChannelCollection(m_CoDataAcquisition.Channels,
                                                                          new ObjectFactory<IHost_AuxiliaryChannel, IAuxiliaryChannel>(AuxiliaryChannelFactory));
        }

        /// <summary>
        /// Handed to the detector collection as its factory; each call returns a new Detector.
        /// </summary>
        IDetector DetectorFactory(IHost_Detector syncObject)
        {
            return new Detector(m_ComponentFactory, syncObject);
        }

        /// <summary>
        /// There is no cache, so two calls for the same host description give two separate
        /// wrappers, each with its own editor map and event subscription.
        /// </summary>
        IChannelDescription ChannelDescriptionFactory(IHost_ChannelDescription syncObject)
        {
            return new ChannelDescription(m_ComponentFactory, syncObject);
        }

        IAuxiliaryChannel AuxiliaryChannelFactory(IHost_AuxiliaryChannel syncObject)
        {
            // The description is wrapped first because the AuxiliaryChannel constructor takes it
            // as an argument.
            IChannelDescription ddkChannelDescription = ChannelDescriptionFactory(syncObject.ChannelDescription);
            return new AuxiliaryChannel(m_ComponentFactory, syncObject, ddkChannelDescription);
        }

        #endregion

        #region IDataAcquisition Members

        public IDetectorCollection Detectors
        {
            get { return m_DetectorCollection; }
        }

        public IAuxiliaryChannelCollection Channels
        {
            get { return m_AuxiliaryChannelCollection; }
        }

        public IChannelDescription CreateChannelDescription(ISymbol deviceSymbol, ICommand acquisitionOnCommand,
                                                            ICommand acquisitionOffCommand, MethodTimeRange range)
        {
            // A null or non-Symbol argument throws NullReferenceException at these casts, and a
            // command whose co-symbol is not a host command becomes null.
            IHost_Symbol coSymbol = (deviceSymbol as Symbol).CoSymbol;
            IHost_Command coCommandOn = (acquisitionOnCommand as Symbol).CoSymbol as IHost_Command;
            IHost_Command coCommandOff = (acquisitionOffCommand as Symbol).CoSymbol as IHost_Command;

            // Each end of the range goes through minutes: a DDK range of 1.5 to 4 minutes becomes
            // a host range built from FromMinutes(1.5) and FromMinutes(4).
            IHost_ChannelDescription coChannel =
                m_CoDataAcquisition.CreateChannelDescription(coSymbol, coCommandOn, coCommandOff,
                                                             TypeConversionHelper.GetHostMethodTimeRange(range));

            // The new wrapper is returned to the caller only and is not placed in Channels.
            return new ChannelDescription(m_ComponentFactory, coChannel);
        }

        public IChannelDescription CreateChannelDescription(ISymbol deviceSymbol, ICommand acquisitionOnCommand,
                                                            ICommand acquisitionOffCommand)
        {
            IHost_Symbol coSymbol = (deviceSymbol as Symbol).CoSymbol;
            IHost_Command coCommandOn = (acquisitionOnCommand as Symbol).CoSymbol as IHost_Command;
            IHost_Command coCommandOff = (acquisitionOffCommand as Symbol).CoSymbol as IHost_Command;

            IHost_ChannelDescription coChannel =
                m_CoDataAcquisition.CreateChannelDescription(coSymbol, coCommandOn, coCommandOff);

            return new ChannelDescription(m_ComponentFactory, coChannel);
        }

        /// <summary>
        /// Only the device symbol is passed, so the host chooses any commands.
        /// </summary>
        public IChannelDescription CreateChannelDescription(ISymbol deviceSymbol)
        {
            IHost_Symbol coSymbol = (deviceSymbol as Symbol).CoSymbol;
            IHost_ChannelDescription coChannel = m_CoDataAcquisition.CreateChannelDescription(coSymbol);

            return new ChannelDescription(m_ComponentFactory, coChannel);
        }

        #endregion
    }
}
