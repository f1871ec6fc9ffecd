/*
 * Mirrors the host's auxiliary channels as DDK channels through the SynchronizedCollection base
 * and the object factory passed to it. To create a channel, the DDK symbol and component are
 * unwrapped to their host objects and the host collection's CreateChannel is called. The new host
 * channel then goes to the host-typed Add, which returns its DDK counterpart. AddChannelsOfDevice
 * does this for each Channel child of a device that passes an audit-level filter.
 */
using System;
using System.Collections.Generic;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation;
using IHost_AuxiliaryChannel = Mivotor.Torrerix.InstrumentMethod.Interfaces.IAuxiliaryChannel;
using IHost_AuxiliaryChannelCollection = Mivotor.Torrerix.InstrumentMethod.Interfaces.IAuxiliaryChannelCollection;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    class AuxiliaryChannelCollection : SynchronizedCollection<IHost_AuxiliaryChannel, IAuxiliaryChannel>, IAuxiliaryChannelCollection
    {
        /// <summary>
        /// Kept with its host collection type so that CreateChannel can be called on it.
        /// </summary>
        private IHost_AuxiliaryChannelCollection m_CoChannelCollection;

        public AuxiliaryChannelCollection(IHost_AuxiliaryChannelCollection coChannelCollection, ObjectFactory<IHost_AuxiliaryChannel, IAuxiliaryChannel> objectFactory)
            : base(coChannelCollection, objectFactory)
        {
            m_CoChannelCollection = coChannelCollection;
        }

        #region IAuxiliaryChannelCollection Members

        public IAuxiliaryChannel Add(ISymbol deviceSymbol)
        {
            // No null check here: a null deviceSymbol, or one that is not a DDK Symbol, throws
            // NullReferenceException.
            var coSymbol = (deviceSymbol as Symbol).CoSymbol;
            // Null means the host channel is created without an editor component.
            var coChannel = m_CoChannelCollection.CreateChannel(coSymbol, null);
            // Resolves to the host-typed Add rather than recursing, because coChannel is a host
            // channel and not an ISymbol.
            return Add(coChannel);
        }

        public IAuxiliaryChannel Add(ISymbol deviceSymbol, IEditorComponent component)
        {
            var coSymbol = (deviceSymbol as Symbol).CoSymbol;
            // The component must be an EditorComponent, otherwise reading CoComponent throws
            // NullReferenceException.
            var coComponent = (component as EditorComponent).CoComponent;
            var coChannel = m_CoChannelCollection.CreateChannel(coSymbol, coComponent);
            return Add(coChannel);
        }

        public void AddChannelsOfDevice(ISymbol deviceSymbol, AuditLevel minimumAuditLevel)
        {
            if (deviceSymbol == null)
                throw new ArgumentNullException("deviceSymbol");

            // Only Channel children at or above the given audit level become channels. A device
            // with no such children adds nothing.
            foreach (ISymbol childSymbol in deviceSymbol.ChildrenOfType(SymbolType.Channel))
            {
                // The comparison is inclusive: a child whose audit level equals minimumAuditLevel
                // is added.
                if (childSymbol.AuditLevel >= minimumAuditLevel)
                    Add(childSymbol);
            }
        }

        /// <summary>
        /// Uses the same filter as the overload above, but every channel it adds shares the one
        /// given component.
        /// </summary>
        public void AddChannelsOfDevice(ISymbol deviceSymbol, IEditorComponent component, AuditLevel minimumAuditLevel)
        {
            if (deviceSymbol == null)
                throw new ArgumentNullException("deviceSymbol");

            foreach (ISymbol childSymbol in deviceSymbol.ChildrenOfType(SymbolType.Channel))
            {
                if (childSymbol.AuditLevel >= minimumAuditLevel)
                    Add(childSymbol, component);
            }
        }

        #endregion
    }
}
