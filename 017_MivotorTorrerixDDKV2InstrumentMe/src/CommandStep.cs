using Mivotor.Torrerix.InstrumentMethod.Interfaces;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
	/// <summary>
	/// Object that represents a command step in a method
	/// </summary>
	internal class CommandStep : SymbolStep, ICommandStep
	{
		private readonly CommandStepParameterCollection m_StepParameters;
		private readonly ParameterListExpression m_Expression;
		private EditMethod m_EditMethod;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="method">Method object with which this object is associated</param>
		/// <param name="node">Native object that represents this command symbolstep</param>
		internal CommandStep( EditMethod method, ISymbolStepNode node ) :
			base( method, node )
		{
			m_EditMethod = method;
			// node must be an ICommandStepNode. Otherwise commandNode is null and the next line
			// throws.
			var commandNode = node as ICommandStepNode;
			m_StepParameters = new CommandStepParameterCollection( method,commandNode.StepParameters );
			m_Expression = new ParameterListExpression( commandNode.ParameterListExpression );
		}

		#region ICommandStep Members

		/// <summary>
		/// Associated parameters
		/// </summary>
		public ICommandStepParameterCollection Parameters
		{
			get { return m_StepParameters; }
		}

		/// <summary>
		/// List of parameters displayed
		/// </summary>
		public IParameterListExpression ParameterListExpression
		{
			get { return m_Expression; }
		}

		#endregion

		/**
		 * Retrieves string representation
		 */
		public override string ToString()
		{
			// Count comes from the host parameter collection, not from the wrapped parameter list.
			return string.Format("Command={0}; Parameter Count={1}", Symbol.Name, m_StepParameters.Count);
		}

		/// <summary>
		/// Implementation of dispose logic goes here
		/// </summary>
		protected override void OnDispose()
		{
			// Disposing the collection unhooks each parameter from its host PropertyChanged event.
			if (m_StepParameters != null)
			{
				m_StepParameters.Dispose();
			}
		}
	}
}
