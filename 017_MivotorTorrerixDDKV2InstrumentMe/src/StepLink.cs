/*
 * Ties a symbol to a step link node in the method tree and tracks which step wrapper that link is
 * currently connected to. One constructor creates a new link node through the edit method; the
 * other wraps a link node that already exists. Both then subscribe to the node's connect and
 * disconnect events and resolve the connected step if there is one. When the connected node is
 * live, the wrappers are found through the stage collection and that time step's symbol step
 * collection. When it is removed, a new wrapper is built and parked among the edit method's
 * preallocated steps.
 */
#region using Directives

using System;

using CoNodeLink = Mivotor.Torrerix.InstrumentMethod.Interfaces.ISymbolStepNodeLink;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

#endregion

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
	class StepLink : IStepLink
	{
		/// <summary>
		/// The link node in the tree, which supplies Position, the default-value flag and the
		/// connected node.
		/// </summary>
		CoNodeLink m_CoNodeLink;
		EditMethod m_EditMethod;

		// composite components
		ISymbolStep m_ConnectedStep;
		/// <summary>
		/// Null while unconnected and while the connected node is a removed one.
		/// </summary>
		ITimeStep m_ConnectedTimeStep;
		ISymbol m_Symbol;
		IEditorComponent m_Component;

		internal StepLink(EditMethod method, ISymbol symbol, IEditorComponent parentComponent,
				SeparationMethodStage stage, StepLinkPosition position, string identifier)
		{
			m_EditMethod = method;
			m_Symbol = symbol;

			// Both casts expect the concrete client Symbol and EditorComponent types.
			Mivotor.Torrerix.Common.Symbols.Interfaces.ISymbol coSymbol = (symbol as Torrerix.DDK.V2.Symbols.Client.Implementation.Symbol).CoSymbol;
			Mivotor.Torrerix.InstrumentMethod.Interfaces.IEditorComponent coComponent =
					(parentComponent as EditorComponent).CoComponent;
				
			// The stage is passed by its enum name, the same naming StageCollection uses.
			m_CoNodeLink = m_EditMethod.CoEditMethod.CreateStepLink(coSymbol, coComponent, stage.ToString(),
				position, identifier);

			// The wrapper for the link node's own component is looked up under the given parent
			// component.
			m_Component = (parentComponent as EditorComponent).GetComponent(m_CoNodeLink.Component);

			CommonConstruct();
		}

		// constructor for existing node links (created on instrument method load)
		internal StepLink(EditMethod method, ISymbol symbol, IEditorComponent parentComponent, CoNodeLink coLink)
		{
			m_EditMethod = method;
			m_Symbol = symbol;
			Mivotor.Torrerix.Common.Symbols.Interfaces.ISymbol coSymbol = (symbol as Torrerix.DDK.V2.Symbols.Client.Implementation.Symbol).CoSymbol;
			
			m_CoNodeLink = coLink;

			m_Component = (parentComponent as EditorComponent).GetComponent(m_CoNodeLink.Component);

			CommonConstruct();
		}

		void CommonConstruct()
		{
			// True only when the edit method is in Create mode.
			ApplyPropertyDefaultValueOnCreation = (m_EditMethod.Mode == EditMode.Create);
			m_CoNodeLink.NodeConnected += m_NodeLink_NodeConnected;
			m_CoNodeLink.NodeDisconnecting += m_CoNodeLink_NodeDisconnecting;

			// A link that is already connected at construction is resolved here without raising
			// StepConnected.
			if (m_CoNodeLink.ConnectedNode != null)
				RegisterInsertedNode();
		}

		void m_NodeLink_NodeConnected(object sender, EventArgs e)
		{
			// A removed connected node gets a fresh wrapper rather than a lookup through the stage
			// collection.
			if (m_CoNodeLink.ConnectedNode.Removed)
				RegisterRemovedNode();
			else
			{
				RegisterInsertedNode();
			}
			RaiseStepConnectedEvent();
		}

		void RegisterRemovedNode()
		{
			m_ConnectedTimeStep = null;
			m_ConnectedStep = SymbolStepFactory.CreateStep(m_EditMethod, m_CoNodeLink.ConnectedNode);
			// Parked here because SymbolStepCollection's Inserted handler asks
			// FindPreallocatedStep first, so it can reuse this wrapper instead of creating
			// another.
			m_EditMethod.PreallocatedSteps.Add(m_ConnectedStep as SymbolStep);
		}

		void RegisterInsertedNode()
		{
			ISymbolStepNode node = m_CoNodeLink.ConnectedNode;
			// The step node's parent is taken as its time step node. Both lookups compare wrapped
			// nodes by reference.
			ITimeStepNode timeNode = node.Parent as ITimeStepNode;

			StageCollection stageCol = m_EditMethod.Stages as StageCollection;
			m_ConnectedTimeStep = stageCol.FindStepForNode(timeNode);

			SymbolStepCollection stNodeCol = m_ConnectedTimeStep.SymbolSteps as SymbolStepCollection;
			m_ConnectedStep = stNodeCol.FindStepForNode(node);
		}

		void m_CoNodeLink_NodeDisconnecting(object sender, EventArgs e)
		{
			// The event is raised before clearing, so handlers can still read ConnectedStep.
			RaiseStepDisconnectingEvent();
			m_ConnectedStep = null;
		}

		#region IStepLink Members

		/// <summary>
		/// Gets or sets the value that determines whether any property will be applied to the
		/// instrument method upon creation of the connected step node.
		/// </summary>
		public bool ApplyPropertyDefaultValueOnCreation
		{
			get { return m_CoNodeLink.ApplyPropertyDefaultValueOnCreation; }
			set { m_CoNodeLink.ApplyPropertyDefaultValueOnCreation = value; }
		}

		public ISymbolStep ConnectedStep
		{
			get { return m_ConnectedStep; }
		}

		public ISymbol Symbol
		{
			get { return m_Symbol; }
		}

		public ISymbolValue PropertySymbolValue
		{
			get
			{
				CheckConnected();
				// Requires a connected step and a property symbol; otherwise
				// InvalidOperationException is thrown.
				if (!(Symbol is IProperty))
					throw new InvalidOperationException("The connected step is not a property step.");
				return (m_ConnectedStep as IPropertyStep).SymbolValue;
			}
		}

		public event EventHandler<EventArgs> StepConnected;
		void RaiseStepConnectedEvent()
		{
			if (StepConnected != null)
				StepConnected(this, EventArgs.Empty);
		}

		public event EventHandler<EventArgs> StepDisconnecting;
		void RaiseStepDisconnectingEvent()
		{
			if (StepDisconnecting != null)
				StepDisconnecting(this, EventArgs.Empty);
		}

		public StepLinkPosition Position
		{
			get { return m_CoNodeLink.Position; }
		}

		#endregion

		void CheckConnected()
		{
			if (m_ConnectedStep == null)
				throw new InvalidOperationException(
						"The step is currently not connected to the instrument method.");
		}

		public override string ToString()
		{
			if (m_ConnectedStep == null)
				return String.Format("Symbol={0}; Unconnected", Symbol.Name);
			else
			{
				// Time shows None when the connected step came from a removed node.
				return String.Format("Symbol={0}; Time={1}; Value={2}", Symbol.Name,
						m_ConnectedTimeStep != null ? (object)m_ConnectedTimeStep.Time : "None", m_ConnectedStep.ToString());
			}
		}

		#region IStepLink Members


		public IEditorComponent Component
		{
			get { return m_Component; }
		}

		#endregion
	}
}
