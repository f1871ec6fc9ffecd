/*
 * Holds the DDK view of one host auxiliary channel. The caller supplies the channel description
 * already wrapped, and the host's editor component is converted once at construction through the
 * component factory.
 */
using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using IHost_AuxiliaryChannel = Mivotor.Torrerix.InstrumentMethod.Interfaces.IAuxiliaryChannel;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    class AuxiliaryChannel : IAuxiliaryChannel
    {
        private IHost_AuxiliaryChannel m_CoChannel;

        /// <summary>
        /// DataAcquisition.AuxiliaryChannelFactory builds this from the host channel's own
        /// description before calling the constructor.
        /// </summary>
        private IChannelDescription m_ChannelDescription;
        private IEditorComponent m_ChannelComponent;

        public AuxiliaryChannel(ComponentFactory componentFactory, IHost_AuxiliaryChannel coChannel, IChannelDescription channelDescription)
        {
            m_CoChannel = coChannel;
            m_ChannelDescription = channelDescription;

            // A host channel without a component gives a null ChannelComponent, and the factory is
            // never called with null.
            if (coChannel.ChannelComponent != null)
                m_ChannelComponent = componentFactory.GetComponent(coChannel.ChannelComponent);
            else
                m_ChannelComponent = null;
        }


        #region IAuxiliaryChannel Members

        public IEditorComponent ChannelComponent
        {
            get { return m_ChannelComponent; }
        }

        public IChannelDescription ChannelDescription
        {
            get { return m_ChannelDescription; }
        }


        #endregion
    }
}
