/*
 * Records one numeric step assignment (stage name, time, symbol path and value) so it can later be
 * found and deleted from an edited method. The constructor copies these values out of the step and
 * formats a description for the user. Execute walks stages, time steps and symbol steps, and
 * removes the first step that matches all four.
 */
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.VFLD.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.VFLD.EditorPlugIn.MethodTransfer
{
  internal class RemoveStepTransaction : IMethodTransferAction
    {
        internal RemoveStepTransaction(ISymbolStep step, INumericProperty symbol)
        {
            m_stageName = step.TimeStep.Stage.Name;
            m_time = step.TimeStep.Time;
            m_symbolPath = symbol.Path;
            if (step is IPropertyStep propStep)
            {
                // m_value stays null if the step holds no numeric value, and the description stays
                // null unless the step's symbol is numeric.
                if (propStep.SymbolValue is INumericSymbolValue nsv)
                    m_value = nsv.Value;
                if (propStep.Symbol is INumericProperty nump)
                {
                    var fnfi = new NumericFormatInfo { UseUnits = true };
                    var fvalue = nump.DataType.ToString(m_value, fnfi);
                    m_description = string.Format(Resources.RemoveInvalidAssignment, nump.Path, fvalue, m_time);
                }
            }
        }

        public string Description => m_description;

        internal bool Execute(IEditMethod editMethod)
        {
            foreach (IStage stage in editMethod.Stages)
            {
                if (stage.Name == m_stageName)
                {
                    foreach (ITimeStep step in stage.TimeSteps)
                    {
                        if (step.Time == m_time)
                        { 
                            foreach (var stp in step.SymbolSteps)
                            {
                                if (stp.Symbol.Path == m_symbolPath && MethodTranslationFld.ExtractDoubleValue(stp) == m_value)
                                {
                                    // Returning right after the removal means the loop over
                                    // SymbolSteps never goes on after that collection has changed.
                                    stp.Remove();
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            // False means no step matched on stage, time, path and value, for example because it
            // was already removed.
            return false;
        }

        private readonly string m_stageName;
        private readonly MethodTime m_time;
        private readonly string m_symbolPath;
        private readonly double? m_value;
        private readonly string m_description;
    }
}
