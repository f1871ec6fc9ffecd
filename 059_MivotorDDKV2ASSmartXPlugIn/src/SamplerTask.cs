using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using System;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Torrerix.DDK.V2.Symbols;

namespace Mivotor.DDK.V2.AS.SmartXPlugIn
{
    /// <summary>
    /// Startup counterpart of ASShutdownTask. It claims the sampler, sets cycle time and the wait
    /// flag, waits for ready, then releases the device.
    /// </summary>
    class SamplerTask: ISmartXTask
    {
        private readonly ISymbol m_DeviceSymbol;
        private readonly Func<bool> m_Enabler;        

        public SamplerTask(ISymbol deviceSymbol, Func<bool> enabler)
        {
            if (deviceSymbol == null)
            {
                throw new ArgumentNullException("deviceSymbol");
            }
            
            m_DeviceSymbol = deviceSymbol;
            m_Enabler = enabler;
        }

        public bool CanCreateSteps
        {
            get { return m_Enabler(); }
        }

        public void OnCreateSteps(SmartXCreateStepsArgs args)
        {
            //first get the method object and add device connection to method
            IEditSmartXMethod editMethod = args.Method;
            // Every step of this task goes into the first time step of its named stage.
            ITimeStep timeStep = args.Method.GetStartupStage(SmartStartupStage.PlugInDefiner).TimeSteps[0];
            editMethod.AddCommandStep(timeStep, m_DeviceSymbol.Child("AcquireExclusiveAccess") as ICommand);

            //add cycletimecommand and waitfortemperature command
            ASTaskHelper.AddCycleTimeCommand(args, timeStep, m_DeviceSymbol);
            ASTaskHelper.AddWaitForTemperatureCommand(args, timeStep, m_DeviceSymbol);

            //now we go to a further stage and add a "wait" command step for the device there
            timeStep = args.Method.GetStartupStage(SmartStartupStage.PerformPowerOnSelfTest).TimeSteps[0];
            // The ready wait sits in PerformPowerOnSelfTest, between the acquire in PlugInDefiner
            // and the release in Complete.
            ASTaskHelper.AddWaitSampleReadyCommand(args, timeStep, m_DeviceSymbol);

            //After the stages for the device settings we now free the connection in the last stage
            timeStep = args.Method.GetStartupStage(SmartStartupStage.Complete).TimeSteps[0];
            // Release goes into Complete, so the device stays claimed through all earlier startup
            // steps.
            editMethod.AddCommandStep(timeStep, m_DeviceSymbol.Child("ReleaseExclusiveAccess") as ICommand);
        }
        
        /// <summary>
        /// Registers TurnOnControllable at minute 0.
        /// </summary>
        public void OnDefineStages(SmartXDefineStageArgs args)
        {
            //register the stage in which the device settings are applied
            args.RegisterStage(SmartStartupStage.TurnOnControllable, MethodTime.FromMinutes(0.0));

            //also a wait task can be addeded to reach temperature
            ICommonWaitTask tempReadyWaitTask = args.SystemTasks.Find(SystemTaskId.TurnOnControllable) as ICommonWaitTask;
            INumericProperty tempReadyDelta = m_DeviceSymbol.Child("TempReady") as INumericProperty;
            // If either the system wait task or the TempReady property is missing, the compare
            // clause is skipped without an error.
            if (tempReadyWaitTask != null && tempReadyDelta != null)
            {
                tempReadyWaitTask.AddCompareClause(tempReadyDelta);
            }
        }
    }
}
