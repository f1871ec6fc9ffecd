using System;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.AS.SmartXPlugIn
{
    /// <summary>
    /// Builds the sampler steps for shutdown and standby in a fixed order: acquire the device, set
    /// cycle time and the wait flag, set the tray temperature, wait for ready, then release.
    /// </summary>
    class ASShutdownTask: ISmartXTask
    {
        private readonly ISmartXValueNode m_SettingsNode;
        private readonly IProperty m_Property;
        private readonly ISymbol m_DeviceSymbol;
        private readonly Func<bool> m_Enabler;

        public ASShutdownTask(ISymbol deviceSymbol, ISmartXPropertyNode settingsNode, Func<bool> enabler)
        {
            if (deviceSymbol == null)
            {
                throw new ArgumentNullException("deviceSymbol");
            }

            if (settingsNode == null)
            {
                throw new ArgumentNullException("settingsNode");
            }

            m_DeviceSymbol = deviceSymbol;
            m_SettingsNode = settingsNode;
            m_Property = settingsNode.Property;
            m_Enabler = enabler;
        }

        /// <summary>
        /// Goes through the enabler on every read, so the result changes when the user toggles the
        /// category.
        /// </summary>
        public bool CanCreateSteps
        {
            get
            {
                return m_Enabler();
            }
        }

        public void OnCreateSteps(SmartXCreateStepsArgs args)
        {
            //device specific tasks
            //first the device connection is stated
            IEditSmartXMethod method = args.Method;            
            // Acquire, cycle time and wait-for-temperature all go into the first time step of the
            // stage given in args.
            ITimeStep timeStep = args.Stage.TimeSteps[0];
            method.AddCommandStep(timeStep, m_DeviceSymbol.Child("AcquireExclusiveAccess") as ICommand);
            
            //cycle time is 0 cycletime=0
            ASTaskHelper.AddCycleTimeCommand(args, timeStep, m_DeviceSymbol);            
            
            //waitForTemp is set to false
            ASTaskHelper.AddWaitForTemperatureCommand(args, timeStep, m_DeviceSymbol);
            
            //now get the shutdown stage for temperature, in this stage the
            //tray temperature is added to the shutdown process

            IStage stage = args.Method.GetShutdownStage(SmartShutdownStage.TurnOffControllable);
            // The step's value is bound to the settings node, so the temperature entered in the
            // settings is the value the method sets.
            IPropertyStep propertyStep =
                args.Method.CreateStep(m_Property) as IPropertyStep;
            //assign the property from the symbolbrowser
            propertyStep.SymbolValue.BindingValue = m_SettingsNode.Value.BindingValue;
            //add ste to the timestep in stage. The Timestep currently holds the shutdown hold for all comands
            stage.TimeSteps[0].SymbolSteps.Add(propertyStep);

            // The SampleReady wait in FinishShutdown follows the temperature change made in
            // TurnOffControllable.
            timeStep = args.Method.GetShutdownStage(SmartShutdownStage.FinishShutdown).TimeSteps[0];

            //waitSampleReady command
            ASTaskHelper.AddWaitSampleReadyCommand(args, timeStep, m_DeviceSymbol);
            //ReleaseExclusiveAccess command, the end or the stage is the instruction to release the device
            timeStep = args.Method.GetShutdownStage(SmartShutdownStage.FinishOptional).TimeSteps[0];
            // Release goes into FinishOptional, so the device stays claimed through every step
            // added above.
            method.AddCommandStep(timeStep, m_DeviceSymbol.Child("ReleaseExclusiveAccess") as ICommand);
        }

        /// <summary>
        /// Registering TurnOffControllable at minute 0 makes that stage available before
        /// OnCreateSteps reads its first time step.
        /// </summary>
        public void OnDefineStages(SmartXDefineStageArgs args)
        {
            //stage cration, here we add device specific stages
            //in this case, the temperature has to be changed
            args.RegisterStage(SmartShutdownStage.TurnOffControllable, MethodTime.FromMinutes(0));
        }
    }
}
