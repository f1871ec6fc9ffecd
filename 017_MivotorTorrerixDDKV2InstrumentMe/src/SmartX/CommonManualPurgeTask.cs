/*
 * Adapts a common-layer manual purge task to the host-managed purge task interface. The
 * constructor subscribes to the common task's three events. Each handler re-raises its event to
 * host subscribers with host-side argument types, then copies the answers back into the common
 * arguments. Step creation maps the common time-step nodes onto the time steps of the runtime's
 * current SmartX method. With no host subscribers, every handler returns without touching the
 * common arguments.
 */
using System;
using System.Linq;

using CommonInterfaces = Mivotor.Torrerix.InstrumentMethod.Interfaces.SmartX;
using HostManagedInterfaces = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.SmartX
{
    internal class CommonManualPurgeTask : HostManagedInterfaces.ICommonPumpManualPurgeTask
    {
        /// <summary>
        /// Runtime whose current SmartX method supplies the method and time steps passed to
        /// step-creation subscribers.
        /// </summary>
        private SmartXRuntime m_Runtime;
        private CommonInterfaces.CommonPumpManualPurgeTask m_CoTask;

        internal CommonManualPurgeTask(SmartXRuntime runTime, CommonInterfaces.CommonPumpManualPurgeTask coTask)
        {
            m_Runtime = runTime;
            m_CoTask = coTask;
            // Forwarding starts as soon as the wrapper is built, so host handlers can be attached
            // any time before the common task raises its events.
            m_CoTask.OnSubTaskCreateSteps += CoTask_OnSubTaskCreateSteps;
            m_CoTask.OnSubTaskCanCreateSteps += CoTask_OnSubTaskCanCreateSteps;
            m_CoTask.OnSubTaskGetPumpProperties += CoTask_OnSubTaskGetPumpProperties;
        }

        private void CoTask_OnSubTaskGetPumpProperties(object sender, CommonInterfaces.PumpManualPurgeGetPumpPropertiesArgs e)
        {
            if (OnSubTaskGetPumpProperties != null)
            {
                // Each subscriber is invoked on its own with fresh arguments, so each one
                // contributes exactly one pump; two subscribers add two PumpPurgeProperties
                // entries.
                foreach (EventHandler<HostManagedInterfaces.PumpManualPurgeGetPumpPropertiesArgs> handler in OnSubTaskGetPumpProperties.GetInvocationList())
                {
                    HostManagedInterfaces.PumpManualPurgeGetPumpPropertiesArgs args = new HostManagedInterfaces.PumpManualPurgeGetPumpPropertiesArgs();
                    handler.Invoke(this, args);
                    CommonInterfaces.PumpPurgeProperties p = new CommonInterfaces.PumpPurgeProperties();
                    p.PumpName = args.PumpName;
                    // FlowType is optional; when set it must be the TypeNumeric implementation,
                    // whose CoType is what the common layer receives, otherwise the common
                    // FlowType keeps its default.
                    if (args.FlowType != null)
                    {
                        p.FlowType = (args.FlowType as Torrerix.DDK.V2.Symbols.Client.Implementation.TypeNumeric).CoType;
                    }
                    p.PurgeFlow = args.PurgeFlow;
                    p.NeedSecondPurgeStep = args.NeedSecondPurgeStep;
                    e.AddPump(p);
                }
            }
        }

        private void CoTask_OnSubTaskCanCreateSteps(object sender, CommonInterfaces.PumpManualPurgeCanCreateStepsArgs e)
        {
            if (OnSubTaskCanCreateSteps != null)
            {
                HostManagedInterfaces.PumpManualPurgeCanCreateStepsArgs args = new HostManagedInterfaces.PumpManualPurgeCanCreateStepsArgs(e.Id);
                OnSubTaskCanCreateSteps(this, args);
                // The flag is only ever raised here, never cleared, so a true value set by another
                // common-side listener survives a host answer of false.
                if (args.CanCreateSteps)
                {
                    e.CanCreateSteps = true;
                }
            }
        }

        private void CoTask_OnSubTaskCreateSteps(object sender, CommonInterfaces.PumpManualPurgeCreateStepsArgs e)
        {
            if (OnSubTaskCreateSteps != null)
            {
                // CurrentSmartXMethod is only set between the runtime's BeginCreateMethod and
                // EndCreateMethod, so this event is expected inside that window.
                EditMethod method = m_Runtime.CurrentSmartXMethod;
                HostManagedInterfaces.PumpManualPurgeCreateStepsArgs args = new HostManagedInterfaces.PumpManualPurgeCreateStepsArgs(m_Runtime.CurrentSmartXMethod, TimeStepFromNode(method, e.BeginTimeStep), TimeStepFromNode(method, e.EndTimeStep), e.Id, e.MethodType);
                OnSubTaskCreateSteps(this, args);
            }
        }

        public event EventHandler<HostManagedInterfaces.PumpManualPurgeCreateStepsArgs> OnSubTaskCreateSteps;

        public event EventHandler<HostManagedInterfaces.PumpManualPurgeCanCreateStepsArgs> OnSubTaskCanCreateSteps;

        public event EventHandler<HostManagedInterfaces.PumpManualPurgeGetPumpPropertiesArgs> OnSubTaskGetPumpProperties;

        /// <summary>
        /// Finds the stage that owns the node by its definition name, then returns the first editor
        /// time step wrapping that same node object, or null if none does.
        /// </summary>
        private ITimeStep TimeStepFromNode(HostManagedInterfaces.IEditSmartXMethod method, Mivotor.Torrerix.InstrumentMethod.Interfaces.ITimeStepNode node)
        {
            Mivotor.Torrerix.InstrumentMethod.Interfaces.IStageNode parentStage = node.Parent as Mivotor.Torrerix.InstrumentMethod.Interfaces.IStageNode;
            return method.Stages.GetStage(parentStage.Definition.Name).TimeSteps.FirstOrDefault(step => (step as TimeStep).CoNode == node);
        }
    }
}
