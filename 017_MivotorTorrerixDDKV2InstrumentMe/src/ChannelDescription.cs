/*
 * Wraps a host channel description for DDK callers. Symbol and the on and off commands are
 * resolved again through EditMethod.GetSymbol on every read, so they follow the host's current
 * values. CreateChannelEditor records each DDK editor it builds in a map keyed by the host editor.
 * GetChannelEditor later uses that map to return the same DDK object for the host's current
 * editor. The host's OnChannelEditorCreated event is re-raised with this wrapper as the sender.
 */
using System;
using System.Collections.Generic;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using IHost_ChannelDescription = Mivotor.Torrerix.InstrumentMethod.Interfaces.IChannelDescription;
using IHost_ChannelEditor = Mivotor.Torrerix.InstrumentMethod.Interfaces.IChannelEditor;
using IHost_EditorComponent = Mivotor.Torrerix.InstrumentMethod.Interfaces.IEditorComponent;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    class ChannelDescription : IChannelDescription, IChannelDescriptionExtensions
    {
        private IHost_ChannelDescription m_CoChannel;

        /// <summary>
        /// Holds only editors created through this instance, so a host editor made any other way is
        /// not found here.
        /// </summary>
        private Dictionary<IHost_ChannelEditor, IChannelEditor> m_ChannelEditorMap;

        private ComponentFactory m_ComponentFactory;

        public ChannelDescription(ComponentFactory componentFactory, IHost_ChannelDescription coChannel)
        {
            m_ChannelEditorMap = new Dictionary<IHost_ChannelEditor, IChannelEditor>();
            m_CoChannel = coChannel;
            m_ComponentFactory = componentFactory;

            m_CoChannel.OnChannelEditorCreated += OnCoChannelEditorCreated;
        }

        internal IHost_ChannelDescription CoChannelDescription
        { get { return m_CoChannel; } }

        #region IChannelDescription Members

        /// <summary>
        /// Null when the host has no off command or the resolved symbol is not a command; the same
        /// holds for AcquisitionOnCommand.
        /// </summary>
        public ICommand AcquisitionOffCommand
        {
            get { return m_ComponentFactory.EditMethod.GetSymbol(m_CoChannel.AcquisitionOffCommand) as ICommand; }
        }

        public ICommand AcquisitionOnCommand
        {
            get { return m_ComponentFactory.EditMethod.GetSymbol(m_CoChannel.AcquisitionOnCommand) as ICommand; }
        }

        public ISymbol Symbol
        {
            get { return m_ComponentFactory.EditMethod.GetSymbol(m_CoChannel.Symbol); }
        }

        public String Name
        {
            get { return m_CoChannel.Name; }
        }
        /// <summary>
        /// Reads and writes go straight to the host's InitialActivated and are not cached here.
        /// </summary>
        public bool InitiallyActivated
        {
            get { return m_CoChannel.InitialActivated; }
            set { m_CoChannel.InitialActivated = value; }
        }

        public IChannelEditor CreateChannelEditor(IEditorComponent component)
        {
            // Checked up front; a non-null component that is not an EditorComponent still throws
            // NullReferenceException on the next line.
            if (component == null)
                throw new ArgumentNullException("component");

            IHost_EditorComponent coComponent = (component as EditorComponent).CoComponent;

            IHost_ChannelEditor coEditor = m_CoChannel.CreateChannelEditor(coComponent);
            // Passing this makes the new editor's ChannelDescription this wrapper.
            var editor = new ChannelEditor(m_ComponentFactory, coEditor, this);

            // Dictionary.Add throws ArgumentException if the host returns a host editor that is
            // already in the map.
            m_ChannelEditorMap.Add(coEditor, editor);

            return editor;
        }

        public IChannelEditor GetChannelEditor()
        {
            IHost_ChannelEditor editor = m_CoChannel.GetChannelEditor();

            // Returns null when the host has no editor or its editor was not created by this
            // instance.
            if (editor != null)
            {
                IChannelEditor ddkEditor;
                if (m_ChannelEditorMap.TryGetValue(editor, out ddkEditor))
                    return ddkEditor;
            }
            return null;
        }

        #endregion

        #region IChannelDescriptionExtensions Members

        public event EventHandler OnChannelEditorCreated;

        #endregion

        /// <summary>
        /// Re-raised with this as the sender and EventArgs.Empty, whatever arguments the host sent.
        /// </summary>
        private void OnCoChannelEditorCreated(object sender, EventArgs e)
        {
            if (OnChannelEditorCreated != null)
                OnChannelEditorCreated(this, EventArgs.Empty);
        }
    }
}
