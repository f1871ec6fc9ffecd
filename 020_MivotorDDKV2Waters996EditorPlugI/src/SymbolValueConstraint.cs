/*
 * Pairs a predicate over a list of symbol values plus a hint object with the message shown when it
 * fails. The checker calls CheckConstraint, and on false it puts ErrorMessage on each value it
 * passed in.
 */
using System;
using System.Collections.Generic;

using Mivotor.Torrerix.DDK.V2.Symbols;

namespace Mivotor.DDK.V2.Waters996.EditorPlugIn
{
    public class SymbolValueConstraint
    {
        Func<IList<ISymbolValue>, object, bool> m_Condition;
        string m_ErrorMessage;

        public SymbolValueConstraint(Func<IList<ISymbolValue>, object, bool> condition, string errorMessage)
        {
            // A null condition is rejected here, and the setter rejects a null or empty message,
            // so an instance always holds both.
            if (condition == null)
            {
                throw new ArgumentNullException("condition");
            }
            m_Condition = condition;

            ErrorMessage = errorMessage;
        }

        public string ErrorMessage
        {
            get
            {
                return m_ErrorMessage;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("value");
                }
                m_ErrorMessage = value;
            }
        }

        /// <summary>
        /// Virtual so that subclasses can replace the stored predicate, as the numeric constraint
        /// does.
        /// </summary>
        public virtual bool CheckConstraint(IList<ISymbolValue> funcParams, object hint)
        {
            return m_Condition(funcParams, hint);
        }
    }
}
