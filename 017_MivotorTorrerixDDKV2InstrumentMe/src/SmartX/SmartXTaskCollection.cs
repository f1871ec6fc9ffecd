/*
 * Keeps SmartX tasks in a plain list and enumerates them in the order they were added. The device
 * category passed to Add is not stored, so enumeration returns only the tasks themselves.
 */
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
using System.Collections;
using System.Collections.Generic;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.SmartX
{
    internal class SmartXTaskCollection : ISmartXTaskCollection
    {
        private List<ISmartXTask> m_Tasks = new List<ISmartXTask>();

        #region ISmartXTaskCollection Members

        public void Add(ISmartXTask task, DeviceCategory category)
        {
            m_Tasks.Add(task);
        }

        #endregion

        #region IEnumerable<ISmartXTask> Members

        public IEnumerator<ISmartXTask> GetEnumerator()
        {            
            return m_Tasks.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// The non-generic enumerator walks the same list as the generic one.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_Tasks.GetEnumerator();
        }
        #endregion
    }
}
