/*
 * Base wrapper for a symbol step node, keeping the node, the symbol resolved from it and the time
 * step it is attached to. Collections set and clear that time step through AttachTimeStep and
 * DetachTimeStep; Remove deletes the node from the tree and clears it too. Script protection lives
 * in the node's script editor data, which is created only when a protection other than None is
 * set. Each instance registers with the edit method for disposal, and Dispose runs the subclass's
 * OnDispose once.
 */
using System;
using System.Xml;

using CoNode = Mivotor.Torrerix.InstrumentMethod.Interfaces.ISymbolStepNode;
using IEditorData = Mivotor.Torrerix.InstrumentMethod.Interfaces.IEditorData;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
	abstract class SymbolStep : ISymbolStep
	{
		ITimeStep m_TimeStep;
		readonly CoNode m_CoNode;
		readonly EditMethod m_EditMethod;
		readonly ISymbol m_Symbol;
		bool m_Disposed = false;

		internal SymbolStep(EditMethod method, CoNode node)
		{
			m_EditMethod = method;
			m_CoNode = node;
			m_Symbol = m_EditMethod.GetSymbol(m_CoNode.Symbol);

			// Registers for disposal with the edit method as soon as the wrapper is built.
			m_EditMethod.ObjectsToDispose.Add(this);
		}

        internal CoNode CoNode
		{
			get { return m_CoNode; }
		}

		protected EditMethod EditMethod
		{
			get { return m_EditMethod; }
		}

		internal void AttachTimeStep(ITimeStep timeStep)
		{
			m_TimeStep = timeStep;
		}

		internal void DetachTimeStep()
		{
			m_TimeStep = null;
		}

		#region ISymbolStep Members

		public bool Removed
		{
			get
			{
				// A wrapper without a node counts as removed.
				if (m_CoNode == null) return true;
				return m_CoNode.Removed;
			}
		}

		public bool Connected
		{
			get { return m_CoNode != null; }
		}

		public ISymbol Symbol
		{
            get { return m_Symbol; }
		}

		public void Remove()
		{
			// The session check happens before any node or field changes.
			m_EditMethod.AssertSessionOpen();

			if (m_CoNode != null)
				m_CoNode.Remove();

			m_TimeStep = null;
		}

		public ITimeStep TimeStep
		{
			get { return m_TimeStep; }
		}

		public XmlNode StepData
		{
			// Reads and writes the plug-in data of the node's dialog editor data.
			get { return m_CoNode.StepData.DialogEditorData.PlugInData; }
			set { m_CoNode.StepData.DialogEditorData.PlugInData = value; }
		}

		#endregion

		#region IScriptable Members

		public ScriptEditorProtection ScriptEditorProtection
		{
			get
			{
				if (m_CoNode.StepData.ScriptEditorData == null)
					return ScriptEditorProtection.None;

				return m_CoNode.StepData.ScriptEditorData.Protection;
			}
			set
			{
				// Setting None when no script editor data exists returns early, so no data is
				// created just to hold the default.
				if (m_CoNode.StepData.ScriptEditorData == null)
					if (value == ScriptEditorProtection.None)
						return;

				// Automatically create the script editor data if the user
				// sets a protection other than none.
				IEditorData editorData = m_CoNode.StepData.GetOrCreateScriptEditorData();
				editorData.Protection = value;
			}
		}

		public object CustomData { get; set; }

		#endregion
		public override string ToString()
		{
			return Connected
					? String.Format("Symbol={0}; Time={1}", m_CoNode.Symbol, m_TimeStep != null ? (object)m_TimeStep.Time : null)
					: "Unconnected";
		}

		#region IDisposable Members

		public void Dispose()
        {
			lock (this)
			{
				// OnDispose runs at most once, under a lock on this instance.
				if (!m_Disposed)
				{
					OnDispose();
					m_Disposed = true;
					GC.SuppressFinalize(this);
				}
			}
		}

		protected abstract void OnDispose();
		#endregion
	}
}
