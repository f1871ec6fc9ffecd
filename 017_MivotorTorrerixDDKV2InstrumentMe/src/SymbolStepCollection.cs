/*
 * Holds the ordered symbol step wrappers of one time step, limited to the property and command
 * step nodes among that time step node's children. CreateSteps wraps the existing children. A
 * ListChanged handler mirrors later insertions and removals made elsewhere, placing each new
 * wrapper before the wrapper of the next host node so the order matches the tree. Add and Insert
 * change the tree and the list directly, with notifications suspended so the handler does not add
 * the same step twice.
 */
#region using Directives

using System;
using System.Collections;
using System.Collections.Generic;

using Mivotor.Torrerix.InstrumentMethod.Interfaces;

using SyntaxNodeListModificationType = Mivotor.Torrerix.InstrumentMethod.Interfaces.SyntaxNodeListModificationType;

#endregion

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
	class SymbolStepCollection : ISymbolStepCollection
	{
		List<ISymbolStep> m_Steps = new List<ISymbolStep>();
		TimeStep m_TimeStep;
		EditMethod m_EditMethod;

		/// <summary>
		/// Set while this class wraps existing children or changes the tree itself, so
		/// Children_ListChanged ignores those changes.
		/// </summary>
		bool m_SuspendNotification = false;
		
		internal SymbolStepCollection(EditMethod editMethod, TimeStep timeStep)
		{
			m_EditMethod = editMethod;
			m_TimeStep = timeStep;

			m_TimeStep.CoNode.Children.ListChanged += Children_ListChanged;
		}

		internal void CreateSteps()
		{
			try
			{
				m_SuspendNotification = true;
				foreach (ISyntaxNode node in m_TimeStep.CoNode.Children)
				{
					if (IsValidHostSymbolStep(node))
					{
						ISymbolStepNode coStep = node as ISymbolStepNode;
						SymbolStep step = SymbolStepFactory.CreateStep(m_EditMethod, coStep);
						// Nodes the factory does not recognise yield null and are left out.
						if (step != null)
						{
							m_Steps.Add(step);
							step.AttachTimeStep(m_TimeStep);
						}
					}
				}
			}
			finally
			{
				m_SuspendNotification = false;
			}		
		}

		#region Event Handling

		void Children_ListChanged(object sender, SyntaxTreeModificationEventArgs args)
		{
			if (m_SuspendNotification)
				return;

			// Ignores changes under other parents and children that are not property or command
			// step nodes.
			if (args.Parent != m_TimeStep.CoNode)
				return;

			if (!IsValidHostSymbolStep(args.Item as ISyntaxNode))
				return;

			ISymbolStepNode coNode = args.Item as ISymbolStepNode;
			SyntaxNodeListModificationType modificationType = args.ModificationType;

			switch (modificationType)
			{
				case SyntaxNodeListModificationType.Inserted:
					// A wrapper parked by StepLink for this node is reused before a new one is
					// made.
					SymbolStep newStep = m_EditMethod.FindPreallocatedStep(coNode);
					if (newStep == null)
					{
						newStep = SymbolStepFactory.CreateStep(m_EditMethod, coNode);
					}
					if (newStep == null)
						return;

					ISyntaxNode followingHostNode = null;
					ISyntaxNodeCollection parentChildren = args.Parent.Children;
					// Example: the children after the insert are P, N, X, C, with N at Index 1. X
					// is not a host node, so C is the following host and N's wrapper goes at C's
					// index in m_Steps.
					for (int i = args.Index + 1; i < parentChildren.Count; i++)
					{
						if (IsValidHostSymbolStep(parentChildren[i]))
						{
							followingHostNode = parentChildren[i];
							break;
						}
					}
					// No later host node means the new step belongs at the end.
					if (followingHostNode == null)
					{
						m_Steps.Add(newStep);
						newStep.AttachTimeStep(m_TimeStep);
					}
					else
					{
						int followingHostNodeIndex = GetIndexForNode(followingHostNode as ISymbolStepNode);
						if (followingHostNodeIndex < 0) return;
						m_Steps.Insert(followingHostNodeIndex, newStep);
						newStep.AttachTimeStep(m_TimeStep);
					}
					break;

				case SyntaxNodeListModificationType.Removed:
					ISymbolStep stepToRemove = null;
					foreach (ISymbolStep step in m_Steps)
					{
						if ((step as SymbolStep).CoNode == coNode)
						{
							stepToRemove = step;
							break;
						}
					}
					// Nodes without a wrapper are ignored. A found wrapper is detached from the
					// time step before it leaves the list.
					if (stepToRemove == null) return;
					(stepToRemove as SymbolStep).DetachTimeStep();
					m_Steps.Remove(stepToRemove);
					break;

				case SyntaxNodeListModificationType.Removing:
					// Removing is ignored; the list is updated only on Removed.
					break;

				default:
					// Invalid modification type
					throw new InvalidOperationException("Unknown SyntaxNodeListModificationType");
			}
		}
		#endregion

		bool IsValidHostSymbolStep(ISyntaxNode node)
		{
			return node is IPropertyStepNode || node is ICommandStepNode;
		}

		#region ISymbolStepCollection Members

		public void Add(ISymbolStep newStep)
		{
			// The session check runs before the null check, so a closed session is reported even
			// for a null argument.
			m_EditMethod.AssertSessionOpen();
			
			try
			{
				if (newStep == null)
					throw new ArgumentNullException("newStep");

				m_SuspendNotification = true;

				// The node is appended to the tree, then the wrapper to the list, keeping both in
				// the same order.
				m_TimeStep.CoNode.Children.Add((newStep as SymbolStep).CoNode);
				m_Steps.Add(newStep);
				(newStep as SymbolStep).AttachTimeStep(m_TimeStep);
			}
			finally
			{
				m_SuspendNotification = false;
			}
		}

		/// <summary>
		/// Gets the number of steps in the collection.
		/// </summary>
		public int Count
		{
			get { return this.m_Steps.Count; }
		}

		public void Insert(ISymbolStep newStep, ISymbolStep before)
		{
			if (newStep == null)
				throw new ArgumentNullException("newStep");

			if (before == null)
				throw new ArgumentNullException("before");

			int index = m_Steps.IndexOf(before);

			// before must already be in this collection.
			if (index < 0)
				throw new ArgumentException(
						"Step doesn't exist in the collection of steps.", "before");

			InsertCore(index, newStep, before);
		}

		public void Insert(int index, ISymbolStep newStep)
		{
			// Valid indexes run from 0 to Count, and Count appends through Add. Out of range
			// throws IndexOutOfRangeException.
			if (index > this.Count || index < 0)
				throw new IndexOutOfRangeException();

			if (newStep == null)
				throw new ArgumentNullException("newStep");

			if (index == this.Count)
			{
				Add(newStep);
				return;
			}
			ISymbolStep before = m_Steps[index];

			InsertCore(index, newStep, before);
		}

		public ISymbolStep this[int index]
		{
			get { return m_Steps[index]; }
		}

		public int IndexOf(ISymbolStep item)
		{
			return m_Steps.IndexOf(item);
		}

		#endregion

		#region IEnumerable<ISymbolStep> Members

		public IEnumerator<ISymbolStep> GetEnumerator()
		{
			return m_Steps.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion

		private void InsertCore(int index, ISymbolStep newStep, ISymbolStep before)
		{
			m_EditMethod.AssertSessionOpen();

			try
			{
				m_SuspendNotification = true;

				// The tree node goes before before's node and the wrapper goes at the same list
				// index, so tree and list stay aligned.
				m_TimeStep.CoNode.Children.Insert((newStep as SymbolStep).CoNode, (before as SymbolStep).CoNode);
				m_Steps.Insert(index, newStep);
				(newStep as SymbolStep).AttachTimeStep(m_TimeStep);
			}
			finally
			{
				m_SuspendNotification = false;
			}
		}

		int GetIndexForNode(ISymbolStepNode node)
		{
			// Finds the position by reference on the wrapped node, or returns -1 when no wrapper
			// wraps it.
			for (int i = 0; i < m_Steps.Count; ++i)
			{
				if ((m_Steps[i] as SymbolStep).CoNode == node)
				{
					return i;
				}
			}
			return -1;
		}

		internal ISymbolStep FindStepForNode(ISymbolStepNode node)
		{
			foreach (ISymbolStep step in this.m_Steps)
			{
				if ((step as SymbolStep).CoNode == node)
					return step;
			}
			return null;
		}

		public override string ToString()
		{
			return String.Format("Count={0}", Count);
		}

		public void Dispose()
        {
			// Only detaches the handler; the step wrappers are not disposed here.
			m_TimeStep.CoNode.Children.ListChanged -= Children_ListChanged;
		}
    }
}
