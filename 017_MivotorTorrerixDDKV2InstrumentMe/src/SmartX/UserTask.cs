/*
 * Pairs a SmartX task with a device category, and lets the task define stages and create steps
 * only when its CanCreateSteps flag is set. CreateSteps returns whether it ran the task, so
 * callers can tell skipped tasks apart. UserTaskCollectionBase stores the pairs but enumerates
 * only their tasks, which drops the category.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.SmartX
{
    internal class UserTask
    {
        public ISmartXTask Task
        {
            get;
            private set;
        }
        public DeviceCategory DeviceCategory
        {
            get;
            private set;
        }

        public UserTask(ISmartXTask task, DeviceCategory category)
        {
            // Null is rejected here because every other member reads Task without a check.
            if (task == null)
                throw new ArgumentNullException("task");
            Task = task;
            DeviceCategory = category;
        }

        internal void DefineStages(SmartXDefineStageContext context)
        {
            // When CanCreateSteps is false, no stage arguments are built and the task is never
            // called.
            if (Task.CanCreateSteps)
            {
                var args = new SmartXDefineStageArgs(context, this);
                Task.OnDefineStages(args);
            }
        }

        internal bool CreateSteps(SmartXCreateStepsArgs args)
        {
            if (Task.CanCreateSteps)
            {
                Task.OnCreateSteps(args);
                return true;
            }
            return false;
        }

        public virtual StartupScope Scope
        {
            get
            {
                // The base scope is the enum default, the member with value zero. Derived types
                // can override this.
                return default(StartupScope);
            }
        }
    }

    internal class UserTaskCollectionBase : IEnumerable<ISmartXTask>, IEnumerable
    {
        public IList<UserTask> UserTasks
        {
            get;
            private set;
        }

        public UserTaskCollectionBase()
        {
            UserTasks = new List<UserTask>();
        }

        public void Add(UserTask userTask)
        {
            UserTasks.Add(userTask);
        }

        public IEnumerator<ISmartXTask> GetEnumerator()
        {
            // Enumeration is deferred and reads the list as it goes, so adding a UserTask during a
            // foreach makes the List enumerator throw InvalidOperationException.
            foreach (var task in GetTaskEnumerable())
            {
                yield return task;
            }
        }

        protected IEnumerable<ISmartXTask> GetTaskEnumerable()
        {
            foreach (var task in UserTasks)
            {
                yield return task.Task;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetTaskEnumerable().GetEnumerator();
        }
    }
}
