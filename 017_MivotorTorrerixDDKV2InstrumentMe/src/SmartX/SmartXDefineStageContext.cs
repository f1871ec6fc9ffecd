/*
 * Gives SmartX user tasks the stage-definition API while one method is being generated.
 * RegisterStage checks a requested duration against the method's stage sequence. When the duration
 * is longer than the stage's current one, it moves a neighbouring stage boundary. The
 * three-argument overload also records which user task asked for which stage. The runtime later
 * reads that record through GetTasksOfStage to decide which tasks create steps for a stage.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Torrerix.DDK.V2.Symbols;
using CommonIM = Mivotor.Torrerix.InstrumentMethod.Interfaces;
using CommonSmartX = Mivotor.Torrerix.InstrumentMethod.Interfaces.SmartX;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.SmartX
{
    internal class SmartXDefineStageContext : ISmartXDefineStageContext
    {
        private EditMethod m_EditMethod;
        private ISystemTaskCollection m_SystemTasks;
        private CommonSmartX.SmartXDefineStageContext m_CoContext;

        /// <summary>
        /// Stage name to the user tasks that registered it, in registration order; a stage
        /// registered by several tasks lists all of them.
        /// </summary>
        private Dictionary<string, List<UserTask>> m_UserTasksPerStage = new Dictionary<string, List<UserTask>>();

        public SmartXDefineStageContext(EditMethod editMethod, CommonSmartX.SmartXDefineStageContext coContext, ISystemTaskCollection systemTasks)
        {
            m_EditMethod = editMethod;
            m_CoContext = coContext;
            m_SystemTasks = systemTasks;
        }

        internal EditMethod EditMethod
        {
            get { return m_EditMethod; }
        }

        #region ISmartXDefineStageContext Members

        public ISystemTaskCollection SystemTasks
        {
            get { return m_SystemTasks; }
        }

        public void RegisterStage(string stageName, MethodTime stageDuration, object task)
        {
            // The stage is validated and resized before the task is recorded, so an invalid stage
            // throws and no task is recorded.
            UserTask smartXTask = task as UserTask;
            RegisterStage(stageName, stageDuration);
            List<UserTask> tasks;
            if (!m_UserTasksPerStage.TryGetValue(stageName, out tasks))
            {
                tasks = new List<UserTask>();
                m_UserTasksPerStage.Add(stageName, tasks);
            }
            tasks.Add(smartXTask);
        }

        public IEnumerable<UserTask> GetTasksOfStage(string stageName)
        {
            List<UserTask> tasks;
            // An unknown stage yields an empty sequence rather than null, so callers can filter it
            // directly.
            m_UserTasksPerStage.TryGetValue(stageName, out tasks);
            if (tasks == null)
                return Enumerable.Empty<UserTask>();
            return tasks;
        }

        public void RegisterStage(string stageName, MethodTime stageDuration)
        {
            if(!stageDuration.Valid)
                throw new ArgumentException("Time is not valid", "stageDuration");

            // A zero duration passes this check; only negative or initial times are rejected.
            if (stageDuration.IsInitial || stageDuration < MethodTime.Zero)
                throw new ArgumentException("Time must not be negative or initial.", "stageDuration");
            if (stageName == null)
                throw new ArgumentNullException("stageName");

            CommonIM.IMethod method = m_EditMethod.CoEditMethod.Method;
            // The name must belong to the current method's stage sequence definition, otherwise
            // the call fails before anything is changed.
            if (method.StageSequenceDefinition.Find(stageName) == null)
                throw new ArgumentException("Invalid stage name for current method type", "stageName");

            Torrerix.Common.DataTypes.MethodTime duration = TypeConversionHelper.GetHostMethodTime(stageDuration);

            CommonIM.IStageNode parent = method.GetStage(stageName, true, CommonIM.SyntaxNodeEditContext.None);
            //if new stage duration is greater than the original:
            if (duration > parent.Duration)
            {
                //for stages that are executed before the Acquisition (method) start time
                if (parent.Definition.OrdinalNumber < method.StageSequenceDefinition.Origin.OrdinalNumber)
                {
                    //move the stage start back so that it ends where the following stage begins.
                    CommonIM.IStageNode child = parent.NextNode(CommonIM.SyntaxNodeFilters.IsStageNode) as CommonIM.IStageNode;
                    // Stages before the origin grow backwards: with the next stage at 0 and a
                    // duration of 2, this stage now starts at -2.
                    parent.Time = child.Time - duration;
                }
                else
                {
                    CommonIM.IStageNode child = parent.NextNode(CommonIM.SyntaxNodeFilters.IsStageNode) as CommonIM.IStageNode;
                    // Stages at or after the origin grow forwards by pushing the next stage: a
                    // stage at 3 with duration 4 moves the next stage to 7. A duration no longer
                    // than the current one leaves all times unchanged.
                    child.Time = parent.Time + duration;
                }
            }
        }

        public void AddStageMinimumDelayTime(string firstStage, string secondStage, MethodTime minimumDelayTime)
        {
            // The delay is converted to the host time type and handed to the common context
            // without further checks.
            m_CoContext.AddStageMinimumDelayTime(firstStage, secondStage, TypeConversionHelper.GetHostMethodTime(minimumDelayTime));    
        }

        #endregion
    }
}
