/*
 * Wraps a host value expression for the DDK interface. Reads pass straight through, while Parse
 * and the setters of ValueAsConstantDouble and ValueAsConstantString catch any exception from the
 * host object and throw an ExpressionException instead, with the same message and the original as
 * inner exception, so callers need to catch only that one type.
 */
using Co = Mivotor.Torrerix.InstrumentMethod.Interfaces;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    internal class ValueExpression : IValueExpression
    {
        public ValueExpression(EditMethod editMethod, Co.IValueExpression coValueExpression)
		{
			m_EditMethod = editMethod;
            m_CoValueExpression = coValueExpression;
		}

		#region IValueExpression Members

        public string ErrorMessage
        {
            get { return m_CoValueExpression.ErrorMessage; }
        }

        public string Format(ExpressionFormatOptions options)
        {
            return m_CoValueExpression.Format(options);
        }

        public bool IsValid
        {
            get { return m_CoValueExpression.IsValid; }
        }

        public void Parse(string expression, ExpressionParseOptions options)
        {
            try
            {
                m_CoValueExpression.Parse(expression, options);
            }
            catch (System.Exception e)
            {
                throw new ExpressionException(e.Message, e);
            }
        }

		public ExpressionValidationResult Validate(string expression, ExpressionParseOptions options)
		{
		    // Validate does not throw for a bad expression: the host returns an exception object
		    // or null, only its message is kept, and a null message means the expression passed.
		    Mivotor.Torrerix.Common.Symbols.Expressions.ExpressionException exp = m_CoValueExpression.Validate(expression, options);
		    return new ExpressionValidationResult(exp == null ? null : exp.Message);
		}

        public double? ValueAsConstantDouble
        {
            // The getter is not wrapped, so any exception raised while reading the host value
            // reaches callers unchanged.
            get { return m_CoValueExpression.ValueAsConstantDouble; }
            set {
                try
                {
                    m_CoValueExpression.ValueAsConstantDouble = value;
                }
                catch(System.Exception e)
                {
                    throw new ExpressionException(e.Message, e);
                }
            }
        }

        public string ValueAsConstantString
        {
            get { return m_CoValueExpression.ValueAsConstantString; }
            set {
                try
                {
                    m_CoValueExpression.ValueAsConstantString = value;
                }
                catch (System.Exception e)
                {
                    throw new ExpressionException(e.Message, e);
                }
            }
        }
        #endregion

        #region constructor parameters
        private Co.IValueExpression m_CoValueExpression;
        private EditMethod m_EditMethod;
        #endregion
    }
}
