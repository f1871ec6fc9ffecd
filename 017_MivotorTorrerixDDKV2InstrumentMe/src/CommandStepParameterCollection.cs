using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
	/// <summary>
	/// Object that represents the collection of CommandStepParameter
	/// </summary>
	internal class CommandStepParameterCollection : ICommandStepParameterCollection
	{
		private InstrumentMethod.Interfaces.ICommandStepParameterCollection m_CoParameterCollection;
        private EditMethod m_EditMethod;
        private bool m_Disposed;
        /// <summary>
        /// Holds only the host parameters whose symbol resolved to an IParameter, in host order.
        /// </summary>
        private List<ICommandStepParameter> m_StepParameters = new List<ICommandStepParameter>();
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="editMethod">Method object with which this object is associated</param>
		/// <param name="coParameterCollection">Native object of this command step parameter</param>
		internal CommandStepParameterCollection( EditMethod editMethod, InstrumentMethod.Interfaces.ICommandStepParameterCollection coParameterCollection )
		{
			m_EditMethod = editMethod;
			m_CoParameterCollection = coParameterCollection;
			foreach ( InstrumentMethod.Interfaces.ICommandStepParameter coStepParameter in m_CoParameterCollection )
			{
				// Host parameters whose symbol does not resolve to an IParameter are skipped. The
				// wrapped list can therefore be shorter than the host collection.
				IParameter parameter = (m_EditMethod.GetSymbol(coStepParameter.Symbol)) as IParameter;
                if ( parameter != null )
                {
                    m_StepParameters.Add( new CommandStepParameter( m_EditMethod, coStepParameter, parameter ) );
                }
			}
		}

		#region ICommandStepParameterCollection Members

		/// <summary>
		/// Number of CommandStepParameter wrapped by this class
		/// </summary>
		public int Count
		{
			// Taken from the wrapped list, so it matches the number of items reachable by
			// index or enumeration.
			get { return m_StepParameters.Count; }
		}

		/// <summary>
		/// Access method of this indexer
		/// </summary>
		/// <param name="parameter">Symbol object that defines meta-properties of this parameter</param>
		/// <returns>Returns CommandStepParameter associated with the specified symbol</returns>
		public ICommandStepParameter this[IParameter parameter]
		{
			get {
                foreach ( CommandStepParameter commandParameter in m_StepParameters )
                {
                    // Symbols are compared by reference, so the caller must pass the same
                    // IParameter instance this collection holds.
                    if ( commandParameter.Symbol == parameter )
                        return commandParameter;
                }
                // A missing parameter throws IndexOutOfRangeException; null is never returned.
                throw new IndexOutOfRangeException();
			}
		}

		/// <summary>
		/// Access method of this indexer
		/// </summary>
		/// <param name="index">index of the enumeration</param>
		/// <returns>Returns CommadStepParameter at the specified index</returns>
		public ICommandStepParameter this[Int32 index]
		{
			get
			{
				// The index counts only wrapped parameters, not host positions.
				return m_StepParameters[index];
			}
		}

		#endregion

		#region IEnumerable<ICommandStepParameter> Members

		public IEnumerator<ICommandStepParameter> GetEnumerator()
		{
			return m_StepParameters.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return m_StepParameters.GetEnumerator();
		}

		#endregion

		#region Public Method

		/// <summary>
		/// Returns string that has formatted information about the list of CommandStepParameters
		/// </summary>
		/// <returns>Formatted information</returns>
		public override string ToString()
		{
			return string.Format("Count={0}", Count);
		}

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Releases unmanaged resources
		/// </summary>
        public void Dispose()
        {
            lock ( this )
            {
                if ( !m_Disposed )
                {
                    // Each parameter is disposed so it unhooks from its host PropertyChanged
                    // event.
                    foreach ( CommandStepParameter parameter in m_StepParameters.OfType<CommandStepParameter>() )
                    {
                        parameter.Dispose();
                    }
#pragma warning disable 219
                    GC.SuppressFinalize( this );
#pragma warning restore 219
                    m_Disposed = true;
                }
			}
		}

		#endregion
	}
}
