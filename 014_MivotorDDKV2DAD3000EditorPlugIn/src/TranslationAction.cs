/*
 * Holds one method transfer step, chosen by a TranslationActionTypes value, and applies it to an
 * edit method. The constructors only store the type and any parameters, symbols and page they are
 * given. Execute switches on the type and runs one of two edits. One edit multiplies every
 * ResponseTime value by 2.2. The other deletes Data_Collection_Rate, ResponseTime and PeakWidth
 * steps outside the InstrumentSetup stage. A type with no case changes nothing and still reports
 * success.
 */
using System.Linq;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.DAD3000.EditorPlugIn
{

    public class TranslationAction : IMethodTransferAction
    {

        public TranslationActionTypes ActionType { get; private set; }

        /// <summary>
        ///     parameter for the action
        /// </summary>
        public string[] Parameters { get; private set; }

        /// <summary>
        /// symbol of the old symbol, that is to be replaced
        /// </summary>
        public ISymbol SourceSymbol { get; private set; }

        /// <summary>
        /// symbol of the new symbol, that replaces
        /// </summary>
        public ISymbol TargetSymbol { get; private set; }

        /// <summary>
        /// IMethodTransferPage, from which the TranslationAction was called
        /// </summary>
        public IMethodTransferPage MethodTransferPage { get; private set; }

        ///<summary>
        /// Constructs a translation action with detailed information.
        ///</summary>
        internal TranslationAction(TranslationActionTypes type)
        {
            // Each overload sets only the members it receives; the rest stay null.
            ActionType = type;
            Parameters = null;
        }

        internal TranslationAction(TranslationActionTypes type, string[] parameter)
        {
            ActionType = type;
            Parameters = parameter;
        }

        internal TranslationAction(TranslationActionTypes type, string[] parameter, ISymbol targetSymbol)
        {
            ActionType = type;
            Parameters = parameter;
            TargetSymbol = targetSymbol;
        }

        internal TranslationAction(TranslationActionTypes type, string[] parameter, ISymbol sourceSymbol, ISymbol targetSymbol)
        {
            ActionType = type;
            Parameters = parameter;
            SourceSymbol = sourceSymbol;
            TargetSymbol = targetSymbol;
        }

        internal TranslationAction(TranslationActionTypes type, string[] parameter, ISymbol sourceSymbol, ISymbol targetSymbol, IMethodTransferPage page)
        {
            ActionType = type;
            Parameters = parameter;
            SourceSymbol = sourceSymbol;
            TargetSymbol = targetSymbol;
            MethodTransferPage = page;
        }

        ///<summary>
        /// Description.
        ///</summary>
        public string Description
        {
            get
            {
                string result = string.Empty;
                switch (ActionType)
                {

                    case TranslationActionTypes.CorrectResponseTimeByFactor22:
                        result = string.Empty;
                        break;

                    case TranslationActionTypes.RemoveDcrTcPwAfterInstrumentSetupStage:
                        result = string.Empty;
                        break;
                }
                return result;
            }
        }

        ///<summary>
        /// Executes the action on the edit method.
        ///</summary>
        internal bool Execute(IEditMethod editMethod)
        {
            // Starts as true, so a type without a case returns true untouched.
            bool result = true;
            switch (ActionType)
            {


                case TranslationActionTypes.CorrectResponseTimeByFactor22:
                    result = CorrectResponseTime(editMethod);
                    break;

                case TranslationActionTypes.RemoveDcrTcPwAfterInstrumentSetupStage:
                    result = RemoveDcrTcPwAfterInstrumentSetupStage(editMethod);
                    break;
               

            }
            return result;
        }
        
        private bool RemoveDcrTcPwAfterInstrumentSetupStage(IEditMethod editMethod)
        {
            // For each of the three symbol names in turn, steps in the InstrumentSetup stage are
            // kept and steps in any other stage are removed.
            var symStepsDataCollectionRate = MethodTranslationHelper.GetSymbolSteps(editMethod, "Data_Collection_Rate");
            var symStepsResponseTime = MethodTranslationHelper.GetSymbolSteps(editMethod, "ResponseTime");
            var symStepsPeakWidth = MethodTranslationHelper.GetSymbolSteps(editMethod, "PeakWidth");

            foreach (var symStep in symStepsDataCollectionRate)
            {
                if (symStep.TimeStep.Stage.Name != "InstrumentSetup")
                {// not in instrument setup --> remove it
                    symStep.Remove();
                }
            }

            foreach (var symStep in symStepsResponseTime)
            {
                if (symStep.TimeStep.Stage.Name != "InstrumentSetup")
                {// not in instrument setup --> remove it
                    symStep.Remove();
                }
            }
            foreach (var symStep in symStepsPeakWidth)
            {
                if (symStep.TimeStep.Stage.Name != "InstrumentSetup")
                {// not in instrument setup --> remove it
                    symStep.Remove();
                }
            }
            
            // Reports success even when no step was removed.
            return true;
        }

        private bool CorrectResponseTime(IEditMethod editMethod)
        {
            var symSteps = MethodTranslationHelper.GetSymbolSteps(editMethod, "ResponseTime");
            foreach (var symStep in symSteps)
            {
                var value = MethodTranslationHelper.ExtractDoubleValue(symStep);
                // A step whose value cannot be read as a number (null) is left unchanged.
                if (value != null)
                {
                    // Example: a ResponseTime of 0.5 becomes 1.1. Every step is changed in place,
                    // so running the action twice multiplies by 2.2 again.
                    MethodTranslationHelper.SetDoubleValue(symStep, (value * 2.2));
                }
            }
            return true;
        }
    }
}
