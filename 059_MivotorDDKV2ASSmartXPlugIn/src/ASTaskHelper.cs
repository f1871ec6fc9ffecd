/*
 * Shared step builders for the startup and shutdown tasks. Each helper checks its three arguments
 * for null, finds a child symbol of the device, creates a step through args.Method and appends it
 * to the given time step. Because of this, the order of calls decides the order of the steps.
 */
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using System;

namespace Mivotor.DDK.V2.AS.SmartXPlugIn
{
    internal static class ASTaskHelper
    {
        /// <summary>
        /// Adds a Wait command on the SampleReady property of the device
        /// </summary>
        /// <param name="args"></param>
        public static void AddWaitSampleReadyCommand(SmartXCreateStepsArgs args, ITimeStep timeStep, ISymbol deviceSymbol)
        {
            // Each argument is checked before use; a null throws ArgumentNullException naming that
            // argument.
            if (args == null)
            {
                throw new ArgumentNullException("args");
            }

            if (timeStep == null)
            {
                throw new ArgumentNullException("timeStep");
            }

            if (deviceSymbol == null)
            {
                throw new ArgumentNullException("deviceSymbol");
            }

            // The generic Wait command comes from the method's symbol table; its parameter list is
            // set to the SampleReady property's path, which ties the wait to that property.
            INumericProperty gradientComp = deviceSymbol.Child("SampleReady") as INumericProperty;
            ICommand commandSymbol = args.Method.SymbolTable.Child("Wait") as ICommand;
            ICommandStep commandStep = args.Method.CreateStep(commandSymbol) as ICommandStep;
            commandStep.ParameterListExpression.Parse(gradientComp.Path, false);
            // Appended at the end, after any steps already in this time step.
            timeStep.SymbolSteps.Add(commandStep);
        }

        //waitForTemperature command is set to false by default
        public static void AddWaitForTemperatureCommand(SmartXCreateStepsArgs args, ITimeStep timeStep, ISymbol DeviceSymbol)
        {
            if (args == null)
            {
                throw new ArgumentNullException("args");
            }

            if (timeStep == null)
            {
                throw new ArgumentNullException("timeStep");
            }

            if (DeviceSymbol == null)
            {
                throw new ArgumentNullException("DeviceSymbol");
            }

            INumericProperty waitForTemp = DeviceSymbol.Child("WaitForTemperature") as INumericProperty;
            IPropertyStep waitForTemperature = args.Method.CreateStep(waitForTemp) as IPropertyStep;
            // The step writes False to WaitForTemperature, parsed with the number option.
            waitForTemperature.ValueExpression.Parse("False", ExpressionParseOptions.AsNumber);
            timeStep.SymbolSteps.Add(waitForTemperature);
        }
        
        public static void AddCycleTimeCommand(SmartXCreateStepsArgs args, ITimeStep timeStep, ISymbol DeviceSymbol)
        {
            if (args == null)
            {
                throw new ArgumentNullException("args");
            }

            if (timeStep == null)
            {
                throw new ArgumentNullException("timeStep");
            }

            if (DeviceSymbol == null)
            {
                throw new ArgumentNullException("DeviceSymbol");
            }

            INumericProperty waitForTemp = DeviceSymbol.Child("CycleTime") as INumericProperty;
            IPropertyStep cycleTime = args.Method.CreateStep(waitForTemp) as IPropertyStep;
            // Sets CycleTime to 0; both callers add this step right after AcquireExclusiveAccess
            // in the same time step.
            cycleTime.ValueExpression.Parse("0", ExpressionParseOptions.AsNumber);
            timeStep.SymbolSteps.Add(cycleTime);
        }
    }
}
