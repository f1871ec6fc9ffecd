using System;
using System.Globalization;
using System.Linq;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;

namespace Mivotor.DDK.V2.Helpers
{
    /// <summary>
    /// Finds and creates steps of an instrument method and compares numbers given as text.
    /// </summary>
    public static class DDKHelper
    {
        /// <summary>
        /// The first time step of the InstrumentSetup stage; the stage is created when the method has
        /// none.
        /// </summary>
        public static ITimeStep InstrumentSetupStage(IEditMethod editMethod)
        {
            if (editMethod == null)
            {
                throw new ArgumentNullException("editMethod");
            }
            return editMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.InstrumentSetup, true);
        }

        /// <summary>
        /// The step of the symbol with this path in the time step; null when there is none (or no
        /// time step).
        /// </summary>
        public static ISymbolStep FindStepInStage(string path, ITimeStep timeStep)
        {
            if (string.IsNullOrEmpty(path) || timeStep == null)
            {
                return null;
            }
            return timeStep.SymbolSteps.FirstOrDefault(step => !step.Removed && step.Symbol.Path == path);
        }

        /// <summary>
        /// The step of the command in the time step whose first parameter's value is the given text
        /// (e.g. the Wait step waiting for "Valve.Ready"); null when there is none.
        /// </summary>
        public static ISymbolStep FindStepInStage(string command, ITimeStep timeStep, string parameter)
        {
            if (string.IsNullOrEmpty(command) || timeStep == null)
            {
                return null;
            }
            return timeStep.SymbolSteps.OfType<ICommandStep>().FirstOrDefault(step => !step.Removed && step.Symbol.Path == command
                && step.Parameters.Count > 0
                && string.Equals(step.Parameters[0].ValueExpression.Format(ExpressionFormatOptions.Standard), parameter, StringComparison.Ordinal));
        }

        /// <summary>
        /// Reads a number written in the current culture (or, failing that, the invariant one).
        /// </summary>
        public static bool GetNumericValue(string text, out double value)
        {
            if (string.IsNullOrEmpty(text))
            {
                value = 0;
                return false;
            }
            return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value)
                || double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// Orders two numbers given as text by their value. A null (or a text that is no number) comes
        /// before every number; two of them are equal.
        /// </summary>
        public static int CompareNumericalStringValues(string firstValue, string secondValue)
        {
            double first, second;
            bool hasFirst = GetNumericValue(firstValue, out first);
            bool hasSecond = GetNumericValue(secondValue, out second);
            if (!hasFirst || !hasSecond)
            {
                return hasFirst.CompareTo(hasSecond);
            }
            return first.CompareTo(second);
        }
    }
}
