/*
 * Adapts a host parameter list expression to the DDK interface, forwarding error text, validity,
 * formatting and parsing to the host object it was built with. On each call the DDK boolean for
 * localized input becomes a host parse option. Validation results are rebuilt from the host
 * message alone.
 */
using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using Mivotor.Torrerix.Common.Symbols.Expressions;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    internal class ParameterListExpression : IParameterListExpression
    {
        private Torrerix.InstrumentMethod.Interfaces.IParameterListExpression m_CoExpression;

        public ParameterListExpression(Torrerix.InstrumentMethod.Interfaces.IParameterListExpression coExpression)
        {
            m_CoExpression = coExpression;
        }

        #region IParameterListExpression Members

        /// <summary cref="IParameterListExpression.ErrorMessage" />
        public string ErrorMessage
        {
            get { return m_CoExpression.ErrorMessage; }
        }

        /// <summary cref="IParameterListExpression.Format" />
        public string Format(bool localized)
        {
            return m_CoExpression.Format(localized);
        }

        /// <summary cref="IParameterListExpression.IsValid" />
        public bool IsValid
        {
            get { return m_CoExpression.IsValid; }
        }

        /// <summary cref="IParameterListExpression.Parse" />
        public void Parse(string expression, bool localized)
        {
            // True selects Localized and false selects English; Validate repeats the same mapping.
            ParameterListParseOptions options = localized ? ParameterListParseOptions.Localized : ParameterListParseOptions.English;
            m_CoExpression.Parse(expression, options);
        }

        /// <summary cref="IParameterListExpression.Validate" />
        public ExpressionValidationResult Validate(string expression, bool localized)
        {
            ParameterListParseOptions options = localized ? ParameterListParseOptions.Localized : ParameterListParseOptions.English;
            // Only the message of the host validation result is carried into the DDK result; no
            // other part of it is kept.
            return new ExpressionValidationResult(this.m_CoExpression.Validate(expression, options).Message);
        }

        #endregion
    }
}
