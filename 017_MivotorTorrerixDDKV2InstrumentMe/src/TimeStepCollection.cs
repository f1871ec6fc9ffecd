/*
 * Keeps a list of TimeStep wrappers that mirrors, in order, the time step nodes directly under one
 * host stage node. CreateSteps fills it from the stage's current children. After that, ListChanged
 * events from the host children add or drop wrappers as host nodes are inserted or removed. Insert
 * and GetOrCreateTimeStep ask the host stage to create the node, then look up the wrapper that the
 * insert event produced. Dispose only unsubscribes from the host list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    internal class TimeStepCollection : ITimeStepCollection, IEnumerable<ITimeStep>, IDisposable
    {
        private Stage m_Stage;
        private EditMethod m_EditMethod;
        private IMethod m_CoMethod;
        private List<ITimeStep> m_TimeSteps = new List<ITimeStep>();

        public TimeStepCollection(EditMethod editMethod, Stage stage)
        {
            m_EditMethod = editMethod;
            m_Stage = stage;

            m_CoMethod = m_EditMethod.CoEditMethod.Method;

            // Subscribed at construction and removed only in Dispose.
            m_Stage.CoNode.Children.ListChanged += Children_ListChanged;
        }

        internal void CreateSteps()
        {
            // Children that are not time step nodes are skipped, so list indexes can differ from
            // host child indexes; GetHostInsertIndex maps between them.
            foreach (ISyntaxNode syntaxNode in m_Stage.CoNode.Children)
            {
                if (syntaxNode is ITimeStepNode)
                {
                    // Each wrapper is attached and added to the list before its symbol steps are
                    // created.
                    TimeStep timeStep = new TimeStep(m_EditMethod, syntaxNode as ITimeStepNode);
                    timeStep.AttachToStage(m_Stage);
                    m_TimeSteps.Add(timeStep);

                    timeStep.CreateSteps();
                }
            }
        }

        private void Children_ListChanged(object sender, SyntaxTreeModificationEventArgs args)
        {
            // Only direct time step children of this stage are handled; other node kinds and
            // events reported for other parents are ignored.
            if (!(args.Item is ITimeStepNode))
                return;

            if (args.Parent != m_Stage.CoNode)
                return;

            if (args.ModificationType == SyntaxNodeListModificationType.Inserted)
                HandleCoNodeInserted(args.Item as ITimeStepNode);
            else if (args.ModificationType == SyntaxNodeListModificationType.Removed)
                HandleCoNodeRemoved(args.Item as ITimeStepNode);
        }

        private void HandleCoNodeRemoved(ITimeStepNode coNode)
        {
            var ts = TimeStepFromNode(coNode);
            if (ts == null)
                return;

            // The wrapper is detached so its Stage reads null, but it is not disposed here. A node
            // with no wrapper in the list is ignored.
            m_TimeSteps.Remove(ts);

            ts.DetachFromStage();
        }

        private void HandleCoNodeInserted(ITimeStepNode coNode)
        {
            // The new wrapper goes in front of the wrapper of the next time step node after it, so
            // list order matches host order. When no later time step node exists, it is appended.
            // If that next node has no wrapper in the list, the new wrapper is not added.
            ITimeStepNode nextTimeStepNode = coNode.NextNode(node => node is ITimeStepNode) as ITimeStepNode;

            var ts = new TimeStep(m_EditMethod, coNode);
            ts.AttachToStage(m_Stage);

            if (nextTimeStepNode == null)
                m_TimeSteps.Add(ts);
            else
            {
                var target = TimeStepFromNode(nextTimeStepNode);
                var index = m_TimeSteps.IndexOf(target);
                if (index >= 0)
                    m_TimeSteps.Insert(index, ts);
            }

            ts.CreateSteps();
        }

        private TimeStep TimeStepFromNode(ITimeStepNode coNode)
        {
            return m_TimeSteps.FirstOrDefault(st => (st as TimeStep).CoNode == coNode) as TimeStep;
        }

        private int GetHostInsertIndex(int index)
        {
            // Maps a list index to a host child index. With children [X, T0, T1], where X is not a
            // time step, index 1 gives 2, the position of T1, and index 2 (the count) gives 3, the
            // end of the children. Indexes outside 0 to Count throw ArgumentOutOfRangeException.
            if (index < 0 || index > m_TimeSteps.Count)
                throw new ArgumentOutOfRangeException("index");

            return (index == this.Count) ? m_Stage.CoNode.Children.Count :
                m_Stage.CoNode.Children.IndexOf((m_TimeSteps[index] as TimeStep).CoNode);
        }
    
        #region ITimeStepCollection Members

        /// <summary cref="ITimeStepCollection.GetOrCreateTimeStep" />
        public ITimeStep GetOrCreateTimeStep(DDK.V2.Symbols.MethodTime time)
        {
            Common.DataTypes.MethodTime hostTime = TypeConversionHelper.GetHostMethodTime(time);
            // The wrapper is taken from the list whether the node is new or already present. The
            // list is filled by the insert event, and if no wrapper matches, null is returned.
            ITimeStepNode coNode = m_Stage.CoNode.GetOrCreateTimeStepNode(hostTime, true, m_EditMethod.CoEditMethod.EditContext);
            return this.TimeStepFromNode(coNode);
        }

        /// <summary cref="ITimeStepCollection.CanInsert" />
        public bool CanInsert(int index, Symbols.MethodTime time, out string errorMessage)
        {
            int hostIndex = GetHostInsertIndex(index);
            Common.DataTypes.MethodTime hostTime = TypeConversionHelper.GetHostMethodTime(time);
            InsertTimeStepValidationResult result = m_Stage.CoNode.CanCreateAndInsertTimeStepNode(hostTime, hostIndex); ;
            // No exception from the host result means true and an empty message; otherwise the
            // exception's message is returned with false.
            Exception ex = result.GetException(true, false, false);
            if (ex == null)
            {
                errorMessage = string.Empty;
                return true;
            }
            else
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        #endregion

        #region IList<ITimeStep> Members

        /// <summary cref="ITimeStepCollection.Count" />
        public int Count
        { 
            get { return m_TimeSteps.Count; }
        }

        /// <summary cref="ITimeStepCollection.IndexOf" />
        public int IndexOf(ITimeStep timeStep)
        {
            // Null throws, and a step not in this collection gives -1.
            if (timeStep == null)
                throw new System.ArgumentNullException("timeStep");

            return m_TimeSteps.IndexOf(timeStep);
        }

        /// <summary cref="ITimeStepCollection.Insert" />
        public ITimeStep Insert(int index, DDK.V2.Symbols.MethodTime time)
        {
            int hostIndex = GetHostInsertIndex(index);
            Common.DataTypes.MethodTime hostTime = TypeConversionHelper.GetHostMethodTime(time);
            ITimeStepNode timeStepNode = m_Stage.CoNode.CreateAndInsertTimeStepNode(hostTime,
                hostIndex, true, m_EditMethod.CoEditMethod.EditContext);

            return TimeStepFromNode(timeStepNode);
        }

        /// <summary cref="ITimeStepCollection.Item" />
        public ITimeStep this[int index]
        {
            get { return m_TimeSteps[index]; }
        }

        internal ITimeStep Next(ITimeStep timeStep)
        {
            // Returns null for the last step. A step not in the list gives IndexOf -1, so the
            // first step, if any, is returned.
            int nextIndex = m_TimeSteps.IndexOf(timeStep) + 1;
            if (nextIndex < m_TimeSteps.Count)
                return m_TimeSteps[nextIndex];
            else
                return null;
        }

        #endregion

        #region IEnumerable<ITimeStep> Members

        /// <summary cref="IEnumerable<ITimeStep>.GetEnumerator" />
        public IEnumerator<ITimeStep> GetEnumerator()
        {
            return m_TimeSteps.GetEnumerator();
        }

        #region IEnumerable Members

        /// <summary cref="IEnumerable.GetEnumerator" />
        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_TimeSteps.GetEnumerator();
        }

        #endregion

        #endregion

        #region IDisposable Members

        /// <summary cref="IDisposable.Dispose" />
        public void Dispose()
        {
            // Stops mirroring host changes; the TimeStep wrappers in the list are not disposed
            // here.
            m_Stage.CoNode.Children.ListChanged -= Children_ListChanged;
        }

        #endregion
    }
}
