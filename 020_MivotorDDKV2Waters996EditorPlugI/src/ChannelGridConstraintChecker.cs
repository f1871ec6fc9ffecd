using System.Collections.Generic;

using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.Symbols;

namespace Mivotor.DDK.V2.Waters996.EditorPlugIn
{
    /// <summary>
    /// Checks the constraints over the values of one channel row of the channel grid. The values
    /// are taken from the grid by property name; a channel without the property contributes null,
    /// which makes every constraint using it count as passed.
    /// </summary>
    public class ChannelGridConstraintChecker : SymbolValueConstraintChecker
    {
        private readonly ChannelGridControl m_Grid;
        private readonly int m_Row;

        public ChannelGridConstraintChecker(ChannelGridControl grid, int row)
        {
            m_Grid = grid;
            m_Row = row;
        }

        /// <summary>
        /// Appends the row's values of the given properties, in that order, and rechecks all
        /// constraints whenever one of them is validated.
        /// </summary>
        public void AddSymbolValues(IEnumerable<string> propertyNames)
        {
            foreach (string propertyName in propertyNames)
            {
                ISymbolValue symbolValue = m_Grid.GetSymbolValue(propertyName, m_Row);
                m_SymbolValues.Add(symbolValue);
                if (symbolValue != null)
                {
                    symbolValue.OnValidation += SymbolValue_OnValidation;
                }
            }
        }
    }
}
