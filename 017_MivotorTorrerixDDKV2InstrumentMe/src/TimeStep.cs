/*
 * Wraps one host time step node of an edit method as a DDK time step, owning the collection of
 * symbol steps under it and a link to its current stage. The owning collection creates it,
 * attaches it to a stage and then calls CreateSteps. Detaching clears the stage but leaves the
 * wrapper usable. The extension methods build if/else and while blocks from the host method, add
 * the host nodes of the given symbol steps into them and place the block under this time step's
 * node. Dispose releases the symbol step collection once.
 */
using System;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.Symbols;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    internal class TimeStep : ITimeStep, ITimeStepExtensions, IDisposable
    {
        private ITimeStepNode m_CoNode;
        private EditMethod m_EditMethod;
        private SymbolStepCollection m_SymbolSteps;
        private IStage m_Stage;
        private bool m_Disposed;

        /// <summary>
        /// Adds itself to the edit method's ObjectsToDispose list, so the edit method keeps a
        /// reference to it. The symbol step collection is created here but stays empty until
        /// CreateSteps runs.
        /// </summary>
        internal TimeStep(EditMethod editMethod, ITimeStepNode node)
        {
            m_EditMethod = editMethod;
            m_CoNode = node;
            m_SymbolSteps = new SymbolStepCollection(editMethod, this);
            m_EditMethod.ObjectsToDispose.Add(this);
        }

        internal void CreateSteps()
        {
            m_SymbolSteps.CreateSteps();
        }

        internal void AttachToStage(IStage stage)
        {
            m_Stage = stage;
        }

        internal void DetachFromStage()
        {
            m_Stage = null;
        }

        internal ITimeStepNode CoNode
        {
            get { return m_CoNode; }
        }

        #region ITimeStep Members

        /// <summary cref="ITimeStep.SymbolSteps" />
        public ISymbolStepCollection SymbolSteps
        {
            get { return m_SymbolSteps; }
        }

        /// <summary cref="ITimeStep.Time" />
        public MethodTime Time
        {
            // Converted from the host node's time on every read, so it reflects later host
            // changes.
            get { return TypeConversionHelper.GetDdkMethodTime(m_CoNode.Time); }
        }

        /// <summary cref="ITimeStep.Stage" />
        public IStage Stage
        {
            get { return m_Stage; }
        }

        /// <summary cref="ITimeStep.Remove" />
        public void Remove()
        {
            if (m_CoNode != null)
                m_CoNode.Remove();
        }

        /// <summary cref="ITimeStep.Removed" />
        public bool Removed
        {
            get { return m_CoNode.Removed; }
        }

        /// <summary cref="ITimeStep.StageDisplayName" />
        public string StageDisplayName
        {
            get
            {
                // A time step whose parent is not a stage node yields an empty name instead of
                // throwing.
                IStageNode stageNode = m_CoNode.Parent as IStageNode;
                if (stageNode == null)
                    return string.Empty;
                return stageNode.Definition.DisplayName;
            }
        }

        public override string ToString()
        {
            // Once the step has been detached, m_Stage is null, and string.Format prints the Stage
            // part as empty.
            return string.Format("Time={0}; Stage={1}", Time, this.Stage);
        }

        #endregion

        #region ITimeStepExtensions Members

        public void AddIfBlock(string conditionExpression, System.Collections.Generic.IEnumerable<ISymbolStep> ifSteps, System.Collections.Generic.IEnumerable<ISymbolStep> elseSteps)
        {
            // The if branch needs at least one step. The condition is not checked here, and the
            // else branch may be null or empty.
            if (ifSteps == null)
                throw new ArgumentNullException("ifSteps");
            if (!System.Linq.Enumerable.Any(ifSteps))
                throw new ArgumentException("Must provide at least one if step", "ifSteps");

            IIfBlockNode ifBlockNode = CreateIfBlock(conditionExpression, ifSteps, elseSteps);

            this.CoNode.Children.Add(ifBlockNode);
        }

        public void InsertIfBlock(int index, string conditionExpression, System.Collections.Generic.IEnumerable<ISymbolStep> ifSteps, System.Collections.Generic.IEnumerable<ISymbolStep> elseSteps)
        {
            if (ifSteps == null)
                throw new ArgumentNullException("ifSteps");
            if (!System.Linq.Enumerable.Any(ifSteps))
                throw new ArgumentException("Must provide at least one if step", "ifSteps");
            // Valid indexes run from 0 up to the number of symbol steps inclusive. With three
            // symbol steps, index 3 appends the block to the node's children, while index 1 places
            // it at the host node of symbol step 1 through Children.Insert.
            if (index < 0 || index > m_SymbolSteps.Count)
                throw new IndexOutOfRangeException();

            IIfBlockNode ifBlockNode = CreateIfBlock(conditionExpression, ifSteps, elseSteps);

            if (index == m_SymbolSteps.Count)
                this.CoNode.Children.Add(ifBlockNode);
            else
            {
                // The step at the index must be a SymbolStep so its host node can serve as the
                // insert target.
                ISymbolStepNode target = (m_SymbolSteps[index] as SymbolStep).CoNode;
                this.CoNode.Children.Insert(ifBlockNode, target);
            }
        }

        public void AddWhileBlock(string conditionExpression, System.Collections.Generic.IEnumerable<ISymbolStep> steps)
        {
            if (steps == null)
                throw new ArgumentNullException("steps");
            if (!System.Linq.Enumerable.Any(steps))
                throw new ArgumentException("Must provide at least one if step", "steps");

            // The while node's condition is parsed with localized options and the steps are added
            // beneath it; only then is the node placed under this time step.
            IWhileNode whileNode = CoMethod.CreateConditional(NodeType.WhileBlock) as IWhileNode;
            whileNode.ConditionExpression.Parse(conditionExpression, Torrerix.Common.Symbols.Expressions.ExpressionParseOptions.Localized);

            AddStepsToBlock(whileNode, steps);

            this.CoNode.Children.Add(whileNode);
        }

        #endregion

        private IIfBlockNode CreateIfBlock(string conditionExpression, System.Collections.Generic.IEnumerable<ISymbolStep> ifSteps, System.Collections.Generic.IEnumerable<ISymbolStep> elseSteps)
        {
            // Builds an if-block node whose first child is the if node holding the if steps,
            // optionally followed by an else node holding the else steps. The if node is attached
            // to the block before its steps are added.
            IIfBlockNode ifBlockNode = this.CoMethod.CreateIfBlock();

            IIfNode ifNode = this.CoMethod.CreateConditional(NodeType.If) as IIfNode;
            ifNode.ConditionExpression.Parse(conditionExpression, Torrerix.Common.Symbols.Expressions.ExpressionParseOptions.Localized);

            ifBlockNode.Children.Add(ifNode);
            this.AddStepsToBlock(ifNode, ifSteps);

            // No else node is created when elseSteps is null or has no elements.
            if (elseSteps != null && System.Linq.Enumerable.Any(elseSteps))
            {
                IElseNode elseNode = this.CoMethod.CreateConditional(NodeType.Else) as IElseNode;

                ifBlockNode.Children.Add(elseNode);
                this.AddStepsToBlock(elseNode, elseSteps);
            }

            return ifBlockNode;
        }

        private void AddStepsToBlock(ISyntaxNode parentNode, System.Collections.Generic.IEnumerable<ISymbolStep> steps)
        {
            // Each step must be a SymbolStep; its existing host node is added as a child of the
            // given block node, in enumeration order.
            foreach (ISymbolStep step in steps)
            {
                SymbolStep ss = step as SymbolStep;
                ISymbolStepNode ssn = ss.CoNode;

                parentNode.Children.Add(ssn);
            }
        }

        private IMethod CoMethod
        {
            get { return m_EditMethod.CoEditMethod.Method; }
        }

        #region IDisposable Members

        /// <summary cref="IDisposable.Dispose" />
        public void Dispose()
        {
            // m_Disposed makes every call after the first do nothing, so the symbol step
            // collection is disposed only once.
            lock (this)
            {
                if (!m_Disposed)
                {
                    m_SymbolSteps.Dispose();

                    m_Disposed = true;
                    GC.SuppressFinalize(this);
                }
            }
        }

        #endregion
    }

}
