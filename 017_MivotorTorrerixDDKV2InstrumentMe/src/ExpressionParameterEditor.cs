/*
 * Two event-argument types carry an opaque undo state: UndoApplyObjectStateArgs gets its state at
 * construction and exposes it read-only, while UndoRecordObjectStateArgs starts empty so a handler
 * can set the state.
 */
using System;
using System.Windows.Forms;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
	public class UndoApplyObjectStateArgs : EventArgs
	{
		public UndoApplyObjectStateArgs(object state)
		{
			m_ObjectState = state;
		}

		public object ObjectState
		{
			get
			{
				return m_ObjectState;
			}
		}

		private object m_ObjectState;
	}

	public class UndoRecordObjectStateArgs : EventArgs
	{
		public UndoRecordObjectStateArgs()
		{
		}

		public object ObjectState
		{
			get
			{
				return m_ObjectState;
			}
			set
			{
				m_ObjectState = value;
			}
		}

		private object m_ObjectState;
	}
}
