/*
 * Wraps a host SmartX category node on top of the shared settings-node base. Error stays null
 * until EnableErrorHandling is called, which turns on error handling in the host node and then
 * wraps that node's Error object; each further call replaces the wrapper.
 */
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation;
using Co = Mivotor.Torrerix.InstrumentMethod.Interfaces.SmartX;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.SmartX
{
    internal class SmartXCategoryNode : SmartXSettingsNode, ISmartXCategoryNode
    {
        private Co.SmartXCategoryNode m_CoNode;
		private ConstraintError m_Error;

        public SmartXCategoryNode(SmartXSettings settings, Co.SmartXCategoryNode coNode)
            : base(settings, coNode)
        {
            m_CoNode = coNode;
        }

		#region ISmartXCategoryNode Members

		public void EnableErrorHandling()
		{
			m_CoNode.EnableErrorHandling();
			m_Error = new ConstraintError(m_CoNode.Error);
		}

		public IConstraintError Error
		{
			get { return m_Error; }
		}
		#endregion
	}
}
