/*
 * Wraps a host channel editor. The constructor builds one AcquisitionStepEditor each for the
 * acquisition-on and acquisition-off steps and subscribes to the host's ActivatedChanging and
 * ActivatedChanged events. Those events are re-raised with this wrapper as the sender. Name and
 * Activated pass through to the host, and Component is resolved through the component factory on
 * first read and then cached.
 */
using System;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation;
using IHost_ChannelEditor = Mivotor.Torrerix.InstrumentMethod.Interfaces.IChannelEditor;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    class ChannelEditor : IChannelEditor
    {
        private IHost_ChannelEditor m_CoChannelEditor;
        /// <summary>
        /// Supplied by the creator; ChannelDescription.CreateChannelDescription passes itself.
        /// </summary>
        private IChannelDescription m_ChannelDescription;
        private IEditorComponent m_Component;
        private AcquisitionStepEditor m_AcqOnStepEditor;
        private AcquisitionStepEditor m_AcqOffStepEditor;
        private ComponentFactory m_ComponentFactory;

        public ChannelEditor(ComponentFactory componentFactory, IHost_ChannelEditor coChannelEditor, IChannelDescription channelDescription)
        {
            m_ComponentFactory = componentFactory;
            m_CoChannelEditor = coChannelEditor;
            m_ChannelDescription = channelDescription;

            // Built once here, so AcquisitionOnEditor and AcquisitionOffEditor return the same
            // objects on every read.
            m_AcqOnStepEditor = new AcquisitionStepEditor(componentFactory, coChannelEditor.AcquisitionOnEditor);
            m_AcqOffStepEditor = new AcquisitionStepEditor(componentFactory, coChannelEditor.AcquisitionOffEditor);

            m_CoChannelEditor.ActivatedChanged += CoChannelEditor_ActivatedChanged;
            m_CoChannelEditor.ActivatedChanging += CoChannelEditor_ActivatedChanging;
        }

        private void CoChannelEditor_ActivatedChanged(object sender, EventArgs e)
        {
            if (ActivatedChanged != null)
                ActivatedChanged(this, EventArgs.Empty);
        }

        private void CoChannelEditor_ActivatedChanging(object sender, EventArgs e)
        {
            if (ActivatedChanging != null)
                ActivatedChanging(this, EventArgs.Empty);
        }

        #region IChannelEditor Members

        public String Name
        {
            get { return m_CoChannelEditor.Name; }
        }

        public IAcquisitionStepEditor AcquisitionOnEditor
        {
            get { return m_AcqOnStepEditor; }
        }

        public IAcquisitionStepEditor AcquisitionOffEditor
        {
            get { return m_AcqOffStepEditor; }
        }

        public bool Activated
        {
            get { return m_CoChannelEditor.Activated; }
            // The value is written to the host only; any activation events come back through the
            // subscribed handlers.
            set { m_CoChannelEditor.Activated = value; }
        }


        public event EventHandler<EventArgs> ActivatedChanged;
        public event EventHandler<EventArgs> ActivatedChanging;

        public IEditorComponent Component
        {
            get
            {
                // The result is cached only once it is non-null, so a null from the factory is
                // retried on the next read.
                if (m_Component == null)
                    m_Component = m_ComponentFactory.GetComponent(m_CoChannelEditor.Component);

                return m_Component;
            }
        }

        public IChannelDescription ChannelDescription
        {
            get { return m_ChannelDescription; }
        }
        #endregion
    }
}
