/*
 * Keeps an ordered list of Stage wrappers that mirrors the stage nodes among the method's
 * children. The constructor wraps each existing stage node and builds its steps. It then
 * subscribes to the children's ListChanged event, so later insertions and removals in the tree
 * update the list in tree order. Creating and removing a stage by name changes the tree first and
 * lets that handler update the list. Navigation helpers walk stages and their time steps in list
 * order, and Dispose detaches the handler.
 */
#region using Directives

using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
using System.Linq;

using CoStage = Mivotor.Torrerix.InstrumentMethod.Interfaces.IStageNode;
using CoMethod = Mivotor.Torrerix.InstrumentMethod.Interfaces.IMethod;
using CoTimeStepNode = Mivotor.Torrerix.InstrumentMethod.Interfaces.ITimeStepNode;
using System.Runtime.CompilerServices;

#endregion

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
	class StageCollection : IStageCollection, ISmartXStageCollection
	{
		/// <summary>
		/// Kept in the same order as the stage nodes in the method tree. Every entry is a Stage,
		/// since StageFromNode and RemoveStage cast to it.
		/// </summary>
		List<IStage> m_Stages = new List<IStage>();

		EditMethod m_EditMethod;
		CoMethod m_CoMethod;
		Mivotor.Torrerix.InstrumentMethod.Interfaces.IEditMethod m_CoEditMethod;

		internal StageCollection(EditMethod editMethod)
		{
			m_EditMethod = editMethod;
			m_CoEditMethod = m_EditMethod.CoEditMethod;
			m_CoMethod = m_EditMethod.CoEditMethod.Method;

			// Runs before the subscription below, so existing stages are wrapped once here and
			// later changes arrive only through Children_ListChanged.
			CreateStages();

			m_CoMethod.Children.ListChanged += Children_ListChanged;
		}

		private void CreateStages()
		{
			foreach (ISyntaxNode node in m_CoMethod.Children)
			{
				IStageNode stageNode = node as IStageNode;
				if (stageNode != null)
				{
					Stage stage = new Stage(m_EditMethod, stageNode);
					m_Stages.Add(stage);
					stage.CreateSteps();
				}
			}
		}

		#region Event Handling

		void Children_ListChanged(object sender, SyntaxTreeModificationEventArgs e)
		{
			// Only stage nodes are handled. Other modification types, such as Removed, fall
			// through the switch untouched.
			if (e.Item is IStageNode)
			{
				switch (e.ModificationType)
				{
					// The wrapper is dropped on Removing; a later Removed notification for the
					// same node is not handled.
					case SyntaxNodeListModificationType.Removing:
						HandleCoNodeRemoved(e.Item as IStageNode);
						break;

					case SyntaxNodeListModificationType.Inserted:
						HandleCoNodeInserted(e.Item as IStageNode);
						break;
				}				
			}
		}

		void HandleCoNodeRemoved(IStageNode coNode)
		{
			// When no wrapper matches, stage is null and List.Remove just returns false.
			Stage stage = StageFromNode(coNode);
			m_Stages.Remove(stage);
		}
		
		private void  HandleCoNodeInserted(IStageNode coNode)
		{
			// The next stage node in the tree decides where the wrapper goes, so the list keeps
			// tree order. For example, a node inserted just before the second stage node puts its
			// wrapper at index 1.
			IStageNode nextStageNode = coNode.NextNode(node => node is IStageNode) as IStageNode;
			Stage stage = new Stage(m_EditMethod, coNode);

			if (nextStageNode == null)
			{
				m_Stages.Add(stage);
			}
			else
			{
				IStage nextStage = StageFromNode(nextStageNode);
				int idx = m_Stages.IndexOf(nextStage);
				if (idx >= 0)
				{
					m_Stages.Insert(idx, stage);
				}
			}

			// Steps are created only after the wrapper has been placed.
			stage.CreateSteps();
		}

		private Stage StageFromNode(CoStage coNode)
		{
			// Matches by reference on the wrapped node and returns null when no wrapper wraps it.
			return m_Stages.FirstOrDefault(st => (st as Stage).CoNode == coNode) as Stage;

		}
		#endregion

		#region IStageCollection Members

		public IStage GetStage(SeparationMethodStage stage, bool createIfNotFound)
		{
			// The enum value's name is used as the stage name, so lookups by enum and by string
			// find the same stages.
			return GetStage(stage.ToString(), createIfNotFound);
		}

		public IStage GetStage(SeparationMethodStage stage)
		{
			return GetStage(stage.ToString());
		}

		public bool RemoveStage(SeparationMethodStage stage)
		{
			return RemoveStage(stage.ToString());
		}

		public ITimeStep GetFirstTimeStepOfStage(SeparationMethodStage stage, bool autoCreateStage)
		{
			IStage st = GetStage(stage, autoCreateStage);
			// Null when the stage is missing and not created, or when it has no time steps.
			return st == null ? null : st.TimeSteps.FirstOrDefault();
		}

		public IEnumerable<ITimeStep> GetAllTimeSteps()
		{
			// Lazy: it runs only when enumerated, visiting stages in order and each stage's time
			// steps in order.
			foreach (IStage stage in this)
				foreach (ITimeStep ts in stage.TimeSteps)
					yield return ts;
		}
		#endregion

		#region IEnumerable<IStage> Members

		public IEnumerator<IStage> GetEnumerator()
		{
			return m_Stages.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return m_Stages.GetEnumerator();
		}

		#endregion

		// Methods for navigating through this stage collection.
		// They are called by other classes in the DDK to navigate through the collection.

		internal IStage NextStage(IStage stage)
		{
			// With 3 stages, the last one has idx 2; 2 < 2 fails, so null is returned.
			int idx = m_Stages.IndexOf(stage);
			if (idx < (m_Stages.Count - 1))
				return m_Stages[idx + 1];
			return null;
		}

		public ITimeStep NextTimeStep(ITimeStep timeStep)
		{
			TimeStepCollection stCollection = timeStep.Stage.TimeSteps as TimeStepCollection;
			// The next step in the same stage wins. Otherwise the result is the first time step of
			// the next stage that has any, skipping empty stages.
			ITimeStep next = stCollection.Next(timeStep);
			if (next != null)
				return next;

			IStage stage = NextStage(timeStep.Stage);
			while (stage != null)
			{
				next = stage.TimeSteps.FirstOrDefault();
				if (next != null)
					return next;
				stage = NextStage(stage);
			}
			return null;
		}

		public ITimeStep FindStepForNode(ITimeStepNode timeStepNode)
		{
			// Linear search by reference on the wrapped node, returning the first match or null.
			foreach (IStage stage in m_Stages)
			{
				foreach (TimeStep timeStep in stage.TimeSteps)
				{
					if (timeStep.CoNode == timeStepNode)
						return timeStep;
				}
			}
			return null;
		}

		public override string ToString()
		{
			return String.Format("Stages={0}", m_Stages.Count);
		}

		public IStage GetStage(string stageName)
		{
			// Culture-sensitive, case-sensitive comparison. With duplicate names, the first stage
			// in list order is returned.
			return m_Stages.FirstOrDefault(st => st.Name.Equals(stageName, StringComparison.CurrentCulture));
		}

		public IStage GetStage(string stageName, bool createIfNotFound)
		{
			IStage stage = GetStage(stageName);
			if (stage != null)
				return stage;

			if (!createIfNotFound)
				return null;

			// The node is created in the tree. The returned wrapper is the one
			// HandleCoNodeInserted added for it, or null if none was added.
			CoStage stageNode = m_CoMethod.CreateAndInsertStage(stageName, m_CoEditMethod.EditContext);
			return StageFromNode(stageNode);
		}

		public bool RemoveStage(string stageName)
		{
			// Only the tree node is removed here; the wrapper leaves m_Stages through the Removing
			// notification.
			IStage stage = GetStage(stageName);
			if (stage == null)
				return false;

			(stage as Stage).CoNode.Remove();

			return true;
		}


		public void Dispose()
        {
			// After the first call unsubscribes the handler, later calls do nothing.
			lock (this)
			{
				if (!m_Disposed)
				{
					m_CoMethod.Children.ListChanged -= Children_ListChanged;
					m_Disposed = true;
				}
			}
		}
		private bool m_Disposed = false;
    }
}
