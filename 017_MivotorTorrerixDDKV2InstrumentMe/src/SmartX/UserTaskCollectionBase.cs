/*
 * Holds two task collections. StartupUserTaskCollection builds StartupUserTask entries and uses
 * StartupAndPostRun when no scope is given. SystemTaskCollection copies the platform's system
 * tasks once, at construction, into a dictionary keyed by task id, wrapping each inner task in a
 * matching DDK class. Later changes to the inner collection are therefore not seen, and Find
 * returns null for an unknown id.
 */
using System.Collections;
using System.Collections.Generic;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.SmartX
{
    internal class StartupUserTaskCollection : UserTaskCollectionBase
    , IStartupTaskCollection
    {
        public void Add(ISmartXTask task, DeviceCategory category, StartupScope scope)
        {
            Add(new StartupUserTask(task, category, scope));
        }

        public void Add(ISmartXTask task, DeviceCategory category)
        {
            Add(new StartupUserTask(task, category, StartupScope.StartupAndPostRun));
        }
        /// <summary>
        /// 'new' hides the base method for callers typed as this class. It still yields the same
        /// ISmartXTask values, through the non-generic interface.
        /// </summary>
        public new IEnumerator GetEnumerator()
        {
            return base.GetEnumerator();
        }
    }

    internal class SystemTaskCollection : ISystemTaskCollection
    {
        private readonly Torrerix.InstrumentMethod.Interfaces.SmartX.SystemTaskCollection m_CoCollection;
        private readonly Dictionary<SystemTaskId, object> m_Collection;
        private readonly SmartXRuntime m_Runtime;
        public SystemTaskCollection(SmartXRuntime runTime, Torrerix.InstrumentMethod.Interfaces.SmartX.SystemTaskCollection coCollection)
        {
            m_Collection = new Dictionary<SystemTaskId, object>();
            m_Runtime = runTime;
            m_CoCollection = coCollection;
            foreach (var task in m_CoCollection)
            {
                // Dictionary.Add throws ArgumentException if two inner tasks share an id. An inner
                // task of a type TaskFromCoTask does not recognise is stored as null.
                m_Collection.Add(task.Id, TaskFromCoTask(task.Task));
            }
        }
        private object TaskFromCoTask(Torrerix.InstrumentMethod.Interfaces.SmartX.ISmartXTask coTask)
        {
            // The wait-task check runs first, so a task that matches both types becomes a
            // CommonWaitTask.
            if (coTask is Torrerix.InstrumentMethod.Interfaces.SmartX.ICommonWaitTask)
            {
                return new CommonWaitTask(coTask as Torrerix.InstrumentMethod.Interfaces.SmartX.ICommonWaitTask, m_Runtime.SymbolFactory);
            }

            if (coTask is Torrerix.InstrumentMethod.Interfaces.SmartX.CommonPumpManualPurgeTask)
            {
                return new CommonManualPurgeTask(m_Runtime, coTask as Torrerix.InstrumentMethod.Interfaces.SmartX.CommonPumpManualPurgeTask);
            }
            return null;
        }
        public object Find(SystemTaskId id)
        {
            object task;
            // An id whose stored value is null also returns null, so callers cannot tell an
            // unrecognised task from a missing id.
            if (!m_Collection.TryGetValue(id, out task))
                return null;
            return task;
        }

        public IEnumerator<KeyValuePair<SystemTaskId, object>> GetEnumerator()
        {
            // Pairs come in the dictionary's own order, and values may be null.
            return m_Collection.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_Collection.GetEnumerator();
        }
    }
}
