/*
 * Exposes a host property node through the DDK property-node interface. The property symbol is
 * translated between the host and DDK symbol forms with the shared symbol factory. The two Use
 * flags are passed straight through, and the host node's ReadFromMethod event is re-raised to DDK
 * subscribers, whose Handled result is copied back.
 */
using Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation;
using DDKSymbols = Mivotor.Torrerix.DDK.V2.Symbols.Client;
using CoSymbols = Mivotor.Torrerix.Common.Symbols.Interfaces;
using SmartXInstrumentControlInterface = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
using SmartXCoInterface = Mivotor.Torrerix.InstrumentMethod.Interfaces.SmartX;
using System;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.SmartX
{
    internal class SmartXPropertyNode : SmartXValueNode, SmartXInstrumentControlInterface.ISmartXPropertyNode, SmartXInstrumentControlInterface.ISmartXValueNode, SmartXInstrumentControlInterface.ISmartXSettingsNode
    {
        private SmartXCoInterface.SmartXPropertyNode m_CoNode;
        private SymbolFactory m_SymbolFactory;

        public DDKSymbols.IProperty Property
        {
            get
            {
                // Maps the host property to its DDK symbol; the result is null if the mapped
                // symbol is not a DDK property.
                return m_SymbolFactory.GetSymbol(m_CoNode.Property) as DDKSymbols.IProperty;
            }

            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                // The DDK symbol is unwrapped to its host symbol, which is what the host node
                // stores.
                var symbol = value as Symbol;
                m_CoNode.Property = symbol.CoSymbol as CoSymbols.IProperty;
            }
        }

        public bool UseMethodValue
        {
            get
            {
                return m_CoNode.UseMethodValue;
            }

            set
            {
                m_CoNode.UseMethodValue = value;
            }
        }

        public bool UseOnlineValue
        {
            get
            {
                return m_CoNode.UseOnlineValue;
            }

            set
            {
                m_CoNode.UseOnlineValue = value;
            }
        }
        public event EventHandler<SmartXInstrumentControlInterface.SmartXUpdateValueArgs> ReadFromMethod;

        public SmartXPropertyNode(SmartXSettings settings, SmartXCoInterface.SmartXPropertyNode coNode, SymbolFactory symbolFactory)
              : base (settings, coNode)
        {
            m_CoNode = coNode;
            m_SymbolFactory = symbolFactory;

            // Forwards the host node's event; the subscription keeps this wrapper reachable from
            // the host node.
            m_CoNode.ReadFromMethod += CoNode_ReadFromMethod;
        }

        private void CoNode_ReadFromMethod(object sender, SmartXCoInterface.SmartXUpdateValueArgs e)
        {
            // With no DDK subscribers, the host event arguments are left unchanged.
            if (ReadFromMethod != null)
            {
                // DDK subscribers get fresh arguments; only their Handled flag is copied back to
                // the host event.
                var args = new SmartXInstrumentControlInterface.SmartXUpdateValueArgs();
                ReadFromMethod(this, args);
                e.Handled = args.Handled;
            }
        }

        public override string ToString()
        {
            return m_CoNode.ToString();
        }
    }
}
