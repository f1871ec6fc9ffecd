/*
 * Wraps a host property step node for the editor, pairing the property symbol with a typed value
 * object and a value expression built from the same node. The value is created through the node in
 * define form only in standard edit mode. Writable combines the property's own write flag with
 * connection and device-session state, and disposal releases the value object.
 */
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
	internal class PropertyStep : SymbolStep, IPropertyStep
	{
		private SymbolValue m_SymbolValue;
		private ValueExpression m_Expression;
        private EditMethod m_EditMethod;
		internal PropertyStep(EditMethod editMethod, ISymbolStepNode node) :
			base(editMethod, node)
		{
            m_EditMethod = editMethod;
            // StandardMode maps to true and every other mode to false, which selects how
            // CreateSymbolValue builds the host value.
            bool asDefine = editMethod.Mode == EditMode.StandardMode ? true : false;
            Common.Symbols.Interfaces.ISymbolValue coSymbolValue = (CoNode as InstrumentMethod.Interfaces.IPropertyStepNode).CreateSymbolValue(asDefine);
			// Only string and numeric properties get a value object; any other symbol type leaves
			// m_SymbolValue null, which OnDispose tolerates but AllowPropertyNullValue does not.
			if (Symbol is IStringProperty)
			{
				m_SymbolValue = new StringSymbolValue( coSymbolValue as Common.Symbols.Interfaces.IStringSymbolValue, Symbol );
			}
			if (Symbol is INumericProperty)
			{
				m_SymbolValue = new NumericSymbolValue(coSymbolValue as Common.Symbols.Interfaces.INumericSymbolValue, Symbol);
			}
            var plugInStepNode = node as IPropertyStepNode;
            InstrumentMethod.Interfaces.IValueExpression coExpression = plugInStepNode.ValueExpression;
            m_Expression = new ValueExpression(m_EditMethod, coExpression);
        }

		#region IPropertyStep Members
        /// <summary>
        /// Returns the value for this step
        /// </summary>
        public ISymbolValue SymbolValue
        {
            get { return m_SymbolValue; }
        }

		#endregion

        public bool Writable
        {
            get
            {
                // All three must hold: e.g. a writeable, connected property still reports false
                // while no device view session is open.
                return ( Symbol as IProperty ).Writeable && Connected && EditMethod.IsDeviceViewSessionOpen;
            }
        }

        public bool AllowPropertyNullValue
        {
            get { return m_SymbolValue.AllowNullValue; }
            set { m_SymbolValue.AllowNullValue = value; }
        }

        /// <summary>
        /// Retrieves the value expression for this step
        /// </summary>
        public IValueExpression ValueExpression
        {
            get { return m_Expression; }
        }

        public override string ToString()
		{
            // Shows the expression text with no format options rather than the raw symbol value.
            return $"Name={Symbol.Name}, Value={ValueExpression.Format(ExpressionFormatOptions.None)}";
		}

        protected override void OnDispose()
		{
            if (m_SymbolValue != null)
            {
                m_SymbolValue.Dispose();
            }
        }
	}
}
