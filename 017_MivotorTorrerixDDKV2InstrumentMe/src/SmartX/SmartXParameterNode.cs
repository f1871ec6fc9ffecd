/*
 * Presents a host parameter node through the DDK parameter-node interface; all value behaviour
 * comes from the SmartXValueNode base class.
 */
using Mivotor.Torrerix.InstrumentMethod.Interfaces.SmartX;
using DDKSymbols = Mivotor.Torrerix.DDK.V2.Symbols.Client;
using CoDataTypes = Mivotor.Torrerix.Common.DataTypes;
using SmartXInstrumentControlInterface = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
using SmartXCoInterface = Mivotor.Torrerix.InstrumentMethod.Interfaces.SmartX;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.SmartX
{
    internal class SmartXParameterNode : SmartXValueNode, SmartXInstrumentControlInterface.ISmartXParameterNode, SmartXInstrumentControlInterface.ISmartXValueNode, SmartXInstrumentControlInterface.ISmartXSettingsNode
    {
        /// <summary>
        /// Declared with new, so it hides any inherited member named m_CoNode; it holds the same
        /// host node passed to the base constructor.
        /// </summary>
        private new SmartXCoInterface.SmartXValueNode m_CoNode;

        public SmartXParameterNode(SmartXSettings settings, SmartXCoInterface.SmartXParameterNode coNode)
            : base(settings, coNode)
        {
            m_CoNode = coNode;
        }
    }
}
