/*
 * Adapts a predicate over doubles into a symbol-value constraint. The checker's virtual call
 * reaches the override directly. StaticCheckFunction, stored as the base predicate, forwards to
 * the override only when the hint is such a constraint and otherwise passes. The override reads
 * each value as an INumericSymbolValue, and a missing number lets the constraint pass.
 */
using Mivotor.Torrerix.DDK.V2.Symbols;
using System;
using System.Collections.Generic;

namespace Mivotor.DDK.V2.Waters996.EditorPlugIn
{
    public class SymbolValueNumericConstraint : SymbolValueConstraint
    {
        Func<IList<double>, object, bool> m_NumericCondition;

        internal static bool StaticCheckFunction(IList<ISymbolValue> funcParams, object hint)
        {
            if (hint is SymbolValueNumericConstraint)
                return (hint as SymbolValueNumericConstraint).CheckConstraint(funcParams, hint);
            return true;
        }

        public SymbolValueNumericConstraint(Func<IList<double>, object, bool> condition, string errorMessage)
            : base(StaticCheckFunction, errorMessage)
        {
            m_NumericCondition = condition;
        }

        public override bool CheckConstraint(IList<ISymbolValue> funcParams, object hint)
        {
            bool constraintFulfilled = true;

            // The doubles keep the order of funcParams, so index 0 is the first used value.
            List<double> numericValues = new List<double>();

            foreach (ISymbolValue funcParam in funcParams)
            {
                INumericSymbolValue numericParam = funcParam as INumericSymbolValue;
                if (!numericParam.Value.HasValue || !numericParam.Value.HasValue)
                {
                    constraintFulfilled = false;
                    break;
                }
                numericValues.Add(numericParam.Value.Value);
            }

            // Example: values 5 and empty give true without calling the predicate; 3 and 7 with
            // BinaryFirstLower give true, and 7 and 3 give false.
            return !constraintFulfilled || m_NumericCondition(numericValues, hint);
        }

        /// <summary>
        /// These helpers read only the first two values and ignore the hint; with fewer than two
        /// values the list indexer throws.
        /// </summary>
        public static bool BinaryFirstLower(IList<double> values, object hint)
        {
            return values[0] < values[1];
        }

        public static bool BinaryFirstLowerEqual(IList<double> values, object hint)
        {
            return values[0] <= values[1];
        }

        public static bool BinaryFirstNotLower(IList<double> values, object hint)
        {
            return values[0] >= values[1];
        }
    }
}
