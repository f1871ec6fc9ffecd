/*
 * Validates a set of symbol values against registered constraints. A value's position in add order
 * is the index that constraints name. Each added value is subscribed, so any validation event on
 * it reruns every check. Check first clears the constraint error on every value, then runs the
 * constraints in insertion order and stops at the first failure, so a run shows at most one
 * constraint's message. A failing constraint marks only the values it used.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Mivotor.Torrerix.DDK.V2.Symbols;

namespace Mivotor.DDK.V2.Waters996.EditorPlugIn
{
    public class SymbolValueConstraintChecker
    {
        /// <summary>
        /// Read by the one- and three-argument AddConstraint overloads; the two-argument overload
        /// never checks on add.
        /// </summary>
        public bool CheckOnAddConstraint { get; set; }
        protected IList<ISymbolValue> m_SymbolValues;

        public int SymbolValueCount
        {
            get
            {
                return m_SymbolValues.Count;
            }
        }

        List<ConstraintStorageItem> m_Constraints;

        /// <summary>
        /// Holds a constraint, the indexes of the values it reads (null meaning all values in add
        /// order) and the hint handed to its predicate.
        /// </summary>
        private class ConstraintStorageItem
        {
            public SymbolValueConstraint Constraint { get; private set; }

            public IEnumerable<int> UsedValues { get; private set; }

            public object Hint { get; private set; }

            public ConstraintStorageItem(SymbolValueConstraint constraint, IEnumerable<int> usedValues, object hint)
            {
                Constraint = constraint;
                UsedValues = usedValues;
                Hint = hint;
            }
        }

        public SymbolValueConstraintChecker()
        {
            m_SymbolValues = new List<ISymbolValue>();
            m_Constraints = new List<ConstraintStorageItem>();

            CheckOnAddConstraint = false;
        }

        public void AddSymbolValue(ISymbolValue symbolValue)
        {
            if (symbolValue == null)
            {
                throw new ArgumentNullException("symbolValue");
            }

            m_SymbolValues.Add(symbolValue);
            // Only ClearSymbols or Clear removes this subscription; adding the same value twice
            // subscribes it twice, so each event then runs Check twice.
            symbolValue.OnValidation += SymbolValue_OnValidation;
        }

        public void AddConstraint(SymbolValueConstraint constraint)
        {
            if (constraint == null)
            {
                throw new ArgumentNullException("constraint");
            }

            m_Constraints.Add(new ConstraintStorageItem(constraint, null, null));

            if (CheckOnAddConstraint)
            {
                // Runs the full check, resetting all errors first, unlike the three-argument
                // overload, which checks only the new constraint and leaves other errors as they
                // are.
                Check();
            }
        }

        public void AddConstraint(SymbolValueConstraint constraint, IEnumerable<int> usedValues)
        {
            if (constraint == null)
            {
                throw new ArgumentNullException("constraint");
            }

            m_Constraints.Add(new ConstraintStorageItem(constraint, usedValues, null));
        }


        public void AddConstraint(SymbolValueConstraint constraint, IEnumerable<int> usedValues, object hint)
        {
            if (constraint == null)
            {
                throw new ArgumentNullException("constraint");
            }

            ConstraintStorageItem cs = new ConstraintStorageItem(constraint, usedValues, hint);
            m_Constraints.Add(cs);

            if (CheckOnAddConstraint)
            {
                CheckConstraint(cs);
            }
        }

        public virtual void Clear()
        {
            ClearSymbols();
            m_Constraints.Clear();
        }

        public void ClearSymbols()
        {
            foreach (var symbolValue in m_SymbolValues)
            {
                if (symbolValue != null)
                {
                    // Unsubscribes before the list is emptied, so cleared values no longer trigger
                    // checks.
                    symbolValue.OnValidation -= SymbolValue_OnValidation;
                }
            }

            m_SymbolValues.Clear();
        }

        public virtual bool Check()
        {
            foreach (var symbolValue in m_SymbolValues)
            {
                // Each non-null value is cast to ISupportConstraintError, so every value added
                // must implement it.
                if (symbolValue != null)
                    (symbolValue as ISupportConstraintError).ConstraintError.ResetError();
            }

            foreach (var constraintItem in m_Constraints)
            {
                // Later constraints are not evaluated after a failure, so their errors stay
                // cleared until the earlier one passes.
                if (!CheckConstraint(constraintItem))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A validation on any single value rechecks every constraint, not only the ones that use
        /// that value.
        /// </summary>
        protected void SymbolValue_OnValidation(object sender, ValidationEventArgs e)
        {
            Check();
        }

        /// <summary>
        /// Check a single constraint.
        /// </summary>
        private bool CheckConstraint(ConstraintStorageItem constraintItem)
        {
            // An index past the end or a null value makes the constraint count as passed without
            // calling it. Example: indexes {0, 3} with three values stop at 3, nothing is marked,
            // and true is returned.
            bool success = true;
            // Without indexes, the constraint sees the live list of all values, including any null
            // entries.
            IList<ISymbolValue> usedValues = m_SymbolValues;

            if (constraintItem.UsedValues != null)
            {
                usedValues = new List<ISymbolValue>();
                foreach (var valueIndex in constraintItem.UsedValues)
                {
                    if (valueIndex >= m_SymbolValues.Count)
                    {
                        success = false;
                        break;
                    }
                    usedValues.Add(m_SymbolValues[valueIndex]);
                }
            }

            foreach (var symbolValue in usedValues)
            {
                if (symbolValue == null)
                {
                    success = false;
                    break;
                }
            }

            if (success && !constraintItem.Constraint.CheckConstraint(usedValues, constraintItem.Hint))
            {
                // Every value the constraint used gets its message, not just the one that changed.
                foreach (var symbolValue in usedValues)
                {
                    (symbolValue as ISupportConstraintError).ConstraintError.SetError(constraintItem.Constraint.ErrorMessage);
                }
                return false;
            }

            return true;
        }
    }
}
