using System;
using System.Linq;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.CommonTasks.SmartXPlugIn
{
    /// <summary>
    /// Waits in the startup's Equilibration stage until a state of the device holds: the symbol
    /// table's system command Wait with "&lt;device&gt;.&lt;path&gt;" as its parameter, while the condition holds.
    /// </summary>
    public class SystemWaitTask : ISmartXTask
    {
        private const string WaitCommand = "Wait";

        private readonly ISymbol m_Device;
        private readonly string m_Path;
        private readonly Func<bool> m_Condition;

        public SystemWaitTask(ISymbol device, string path, Func<bool> condition)
        {
            if (device == null)
                throw new ArgumentNullException("device");
            m_Device = device;
            m_Path = path;
            m_Condition = condition;
        }

        public bool CanCreateSteps
        {
            get { return m_Condition(); }
        }

        public void OnDefineStages(SmartXDefineStageArgs args)
        {
            args.RegisterStage(SmartStartupStage.Equilibration, MethodTime.Zero);
        }

        public void OnCreateSteps(SmartXCreateStepsArgs args)
        {
            var wait = args.Method.SymbolTable.Child(WaitCommand) as ICommand;
            var step = (ICommandStep)args.Method.CreateStep(wait);
            step.ParameterListExpression.Parse(m_Device.Path + "." + m_Path, false);
            args.Stage.TimeSteps.First().SymbolSteps.Add(step);
        }
    }
}
