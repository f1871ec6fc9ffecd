/*
 * Exposes a host device node through the DDK device-node interface: category and driver ID are
 * read from the host node, its symbol is mapped through the settings' symbol factory, and FindNode
 * searches the subtree below it for a settings node. No state is kept besides the wrapped host
 * node.
 */
using System.Linq;
using DDKSymbols = Mivotor.Torrerix.DDK.V2.Symbols.Client;
using SmartXInstrumentControlInterface = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.SmartX
{
    internal class SmartXDeviceNode : SmartXSettingsNode, SmartXInstrumentControlInterface.ISmartXDeviceNode, SmartXInstrumentControlInterface.ISmartXSettingsNode
    {
        private Mivotor.Torrerix.InstrumentMethod.Interfaces.SmartX.SmartXDeviceNode m_CoNode;
        public SmartXInstrumentControlInterface.DeviceCategory DeviceCategory
        {
            get
            {
                return EnumMappings.GetDDKDeviceCategory(m_CoNode.DeviceCategory);
            }
        }

        public string DriverID
        {
            get
            {
                return m_CoNode.DriverID;
            }
        }

        public SmartXInstrumentControlInterface.ISmartXSettingsNode FindNode(SmartXInstrumentControlInterface.SettingsID id)
        {
            // Searches this device node's tree depth-first and takes the first host node whose
            // SettingsID equals the ID's UniquePath.
            var node = m_CoNode
                .GetDepthFirstTreeEnumerable()
                .FirstOrDefault(coNode => coNode.SettingsID == id.UniquePath);

            // Only category nodes are wrapped, each time in a new wrapper object; a match of any
            // other kind, or no match, returns null.
            if (node is Mivotor.Torrerix.InstrumentMethod.Interfaces.SmartX.SmartXCategoryNode)
                return new SmartXCategoryNode(Settings, node as Mivotor.Torrerix.InstrumentMethod.Interfaces.SmartX.SmartXCategoryNode);

            return null;
        }

        public DDKSymbols.ISymbol DeviceSymbol
        {
            get
            {
                // Converts the host device symbol into its DDK symbol each time the property is
                // read.
                return Settings.SymbolFactory.GetSymbol(m_CoNode.DeviceSymbol);
            }
        }

        public SmartXDeviceNode(SmartXSettings settings, Mivotor.Torrerix.InstrumentMethod.Interfaces.SmartX.SmartXDeviceNode coNode)
             : base (settings, coNode)
        {
            m_CoNode = coNode;
        }

        public override string ToString()
        {
            return m_CoNode.ToString();
        }
    }
}
