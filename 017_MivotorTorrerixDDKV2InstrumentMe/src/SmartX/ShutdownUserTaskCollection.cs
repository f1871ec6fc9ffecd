/*
 * Collects shutdown or standby user tasks, storing each task together with its device category as
 * a UserTask in the base collection.
 */
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
using System.Collections;
using System.Collections.Generic;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.SmartX
{
    internal class ShutdownUserTaskCollection : UserTaskCollectionBase, ISmartXTaskCollection
    {
        #region ISmartXTaskCollection Members

        public void Add(ISmartXTask task, DeviceCategory category)
        {
            // Wrapping records the category, which the runtime later reads when it picks and runs
            // these tasks.
            base.Add(new UserTask(task, category));
        }
        #endregion

        #region IEnumerable<ISmartXTask> Members

        /// <summary>
        /// Hides the base enumerator under the interface's name but yields the same base sequence.
        /// </summary>
        public new IEnumerator GetEnumerator()
        {
            return base.GetEnumerator();
        }

        #endregion
    }
}
