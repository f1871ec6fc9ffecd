/*
 * A user task that also carries the startup scope, which the runtime compares with the method type
 * to decide whether the task runs.
 */
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
using System;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.SmartX
{
    internal class StartupUserTask : UserTask
    {
        private StartupScope m_StartupScope;
        public StartupUserTask(ISmartXTask task, DeviceCategory category, StartupScope scope)
            : base(task, category)
        {
            // The base constructor has already received the task when this check runs.
            if (task == null)
                throw new ArgumentNullException("task");

            m_StartupScope = scope;
        }

        /// <summary>
        /// Overrides the base scope with the value given at construction.
        /// </summary>
        public override StartupScope Scope
        {
            get { return m_StartupScope; }
        }
    }
}
