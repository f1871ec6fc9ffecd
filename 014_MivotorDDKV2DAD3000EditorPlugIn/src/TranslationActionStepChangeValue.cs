/*
 * Records one numeric change to a method step so it can be described now and applied later. The
 * constructor captures where the step is: stage name, time step time, symbol path, and which
 * matching occurrence in that time step. It also stores the new value and renders before and after
 * text while the source step is at hand. Execute later walks whichever edit method it is given to
 * the step at that position and writes the value there.
 */
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.DAD3000.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.DAD3000.EditorPlugIn
{
    public class TranslationActionStepChangeValue : IMethodTransferAction
    {
        private readonly string m_StageName;
        private readonly MethodTime m_Time;
        internal readonly string SymbolPath;
        /// <summary>
        /// Zero-based index among the symbol steps with SymbolPath inside one time step; 0 means
        /// the first match.
        /// </summary>
        private readonly int m_NumOccurrenceInTimeStep;
        public readonly double? Value;
        private readonly string m_Description;
        private readonly string m_Description2;

        public readonly INumericProperty Symbol;

        /// <summary>
        /// The stage, time and old-value text come from step, while the path and new value come
        /// from symbol and numericValueToSet, so Execute matches steps by symbol's path.
        /// </summary>
        internal TranslationActionStepChangeValue(ISymbolStep step, INumericProperty symbol, double? numericValueToSet, int numOccurrenceInTimeStep)
        {
            m_StageName = step.TimeStep.Stage.Name;
            m_Time = step.TimeStep.Time;
            SymbolPath = symbol.Path;
            Symbol = symbol;
            Value = numericValueToSet;
            m_NumOccurrenceInTimeStep = numOccurrenceInTimeStep;
            var numericProperty = step.Symbol as INumericProperty;
            var numericValue = MethodTranslationHelper.ExtractDoubleValue(step);

            m_Description = PropertyAndValueToString(numericProperty, numericValue);
            m_Description2 = PropertyAndValueToString(Symbol, Value);
        }

        public string Description
        {
            get
            {
                // The format placeholders receive the time, the old "'path' value" text and the
                // new one.
                return string.Format(Resources.TranslateAssignment, m_Time, m_Description, m_Description2);
            }
        }

        /// <summary>
        /// Returns true only when it changed a value. The occurrence counter restarts for each time
        /// step and counts only steps whose path matches. Example: with m_NumOccurrenceInTimeStep
        /// 1, the second matching step at m_Time in the named stage is set. If that step already
        /// holds Value, or no such step exists, nothing changes and the result is false.
        /// </summary>
        internal bool Execute(IEditMethod editMethod)
        {
            //go through all stages and find the stage with the name m_StageName
            foreach (IStage stage in editMethod.Stages)
            {
                if (stage.Name == m_StageName)
                {
                    //go through all timesteps and find the timestep with the time m_Time
                    foreach (ITimeStep timeStep in stage.TimeSteps)
                    {
                        int occurrences = 0;
                        if (timeStep.Time == m_Time)
                        {
                            //go through all symbolsteps and find fitting
                            foreach (ISymbolStep symStep in timeStep.SymbolSteps)
                            {
                                if (symStep.Symbol.Path == SymbolPath)
                                {
                                    if (occurrences == m_NumOccurrenceInTimeStep)
                                    {
                                        var numericValue = MethodTranslationHelper.ExtractDoubleValue(symStep);
                                        //if the value is not the same, then we need to change it
                                        if (numericValue != Value)
                                        {
                                            MethodTranslationHelper.SetDoubleValue(symStep, Value);
                                            return true;
                                        }
                                    }
                                    occurrences++;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        private string PropertyAndValueToString(INumericProperty numericProperty, double? value)
        {
            // Units are included and the property's data type formats the value, so the result is
            // the quoted path followed by the formatted value.
            NumericFormatInfo formatInfo = new NumericFormatInfo();
            formatInfo.UseUnits = true;
            string valueStr = numericProperty.DataType.ToString(value, formatInfo);
            return "'" + numericProperty.Path + "' " + valueStr;
        }
    }
}
