/*
 * Mirrors the host's channel descriptions as DDK descriptions through the SynchronizedCollection
 * base and its object factory. Each Add unwraps the DDK symbol, and optionally the on and off
 * commands, to host objects. It then asks the host collection to create a description and passes
 * the result to the host-typed Add, which returns the DDK counterpart.
 */
using System;
using System.Collections.Generic;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation;
using IHost_Symbol = Mivotor.Torrerix.Common.Symbols.Interfaces.ISymbol;
using IHost_Command = Mivotor.Torrerix.Common.Symbols.Interfaces.ICommand;
using IHost_ChannelDescription = Mivotor.Torrerix.InstrumentMethod.Interfaces.IChannelDescription;
using IHost_ChannelCollection = Mivotor.Torrerix.InstrumentMethod.Interfaces.IChannelCollection;
using ISymbol = Mivotor.Torrerix.DDK.V2.Symbols.Client.ISymbol;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;


namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    class ChannelCollection : SynchronizedCollection<IHost_ChannelDescription, IChannelDescription>, IChannelCollection
    {
        /// <summary>
        /// Typed as the host collection so that CreateChannelDescription is reachable.
        /// </summary>
        private IHost_ChannelCollection m_CoChannelCollection;

        public ChannelCollection(IHost_ChannelCollection coChannelCollection, ObjectFactory<IHost_ChannelDescription, IChannelDescription> objectFactory)
            : base(coChannelCollection, objectFactory)
        {
            m_CoChannelCollection = coChannelCollection;
        }


        #region IChannelCollection Members

        public IChannelDescription Add(ISymbol symbol, ICommand acquisitionOnCommand, ICommand acquisitionOffCommand)
        {
            // A null or non-Symbol argument throws NullReferenceException at these casts.
            IHost_Symbol coSymbol = (symbol as Symbol).CoSymbol;
            // A command whose co-symbol is not a host command is passed on as null.
            IHost_Command coCommandOn = (acquisitionOnCommand as Symbol).CoSymbol as IHost_Command;
            IHost_Command coCommandOff = (acquisitionOffCommand as Symbol).CoSymbol as IHost_Command;

            IHost_ChannelDescription coChannel = m_CoChannelCollection.CreateChannelDescription(coSymbol, coCommandOn, coCommandOff);

            return Add(coChannel);
        }

        /// <summary>
        /// Only the device symbol is passed, so the host chooses any on and off commands.
        /// </summary>
        public IChannelDescription Add(ISymbol deviceSymbol)
        {
            IHost_Symbol coSymbol = (deviceSymbol as Symbol).CoSymbol;
            IHost_ChannelDescription coChannel = m_CoChannelCollection.CreateChannelDescription(coSymbol);

            return Add(coChannel);
        }

        public void AddChannelsOfDevice(ISymbol deviceSymbol, AuditLevel minimumAuditLevel)
        {
            // Checked before enumeration so that a null device gives ArgumentNullException rather
            // than NullReferenceException.
            if (deviceSymbol == null)
                throw new ArgumentNullException("deviceSymbol");

            // Only Channel children with an audit level at or above the minimum are added. If no
            // child matches, the collection is unchanged.
            foreach (ISymbol childSymbol in deviceSymbol.ChildrenOfType(SymbolType.Channel))
            {
                // Inclusive test: a child at exactly the minimum audit level is added.
                if (childSymbol.AuditLevel >= minimumAuditLevel)
                    Add(childSymbol);
            }
        }

        #endregion
    }

}
