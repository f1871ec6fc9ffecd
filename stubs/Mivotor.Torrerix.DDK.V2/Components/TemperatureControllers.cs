// Stand-in for the DDK V2 MinMaxDeviationController: keeps a temperature's lower limit, nominal value
// and upper limit in order (a nominal outside the limits is refused) and the allowed deviation from
// the nominal value (ready delta) within the span of the limits.
using System.Globalization;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components
{
    public class MinMaxDeviationController
    {
        public MinMaxDeviationController(IEditorComponent component, ISymbol symbol, PropertyStepController lowerLimit, PropertyStepController upperLimit,
            PropertyStepController nominal, PropertyStepController maxDeviation)
        {
            Symbol = symbol;
            Limits = new MinMaxNominalController(component, symbol, lowerLimit, upperLimit, nominal);
            maxDeviation.ValueValidating += (s, e) =>
            {
                double? lower = lowerLimit.CurrentValue, upper = upperLimit.CurrentValue;
                if (lower.HasValue && upper.HasValue && e.Value > upper.Value - lower.Value)
                    e.ErrorMessage = string.Format(CultureInfo.CurrentCulture, "The deviation {0} is wider than the span of the limits ({1} - {2}).",
                        maxDeviation.Format(e.Value), lowerLimit.Format(lower.Value), upperLimit.Format(upper.Value));
            };
        }

        public ISymbol Symbol { get; private set; }
        public MinMaxNominalController Limits { get; private set; }
    }
}
