using System;
using System.ComponentModel;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
	/// <summary>
	/// Object that represents a parameter belonging to a command step
	/// </summary>
	internal class CommandStepParameter : ICommandStepParameter
	{
		private IParameter m_Parameter;
		private SymbolValue m_SymbolValue;
        private InstrumentMethod.Interfaces.ICommandStepParameter m_CoCommandStepParameter;
        private EditMethod m_EditMethod;
		private ValueExpression m_Expression;
		#region Constructor Methods

		/// <summary>
		///  Constructor 
		/// </summary>
		/// <param name="editMethod">Method object with which this object is associated</param>
		/// <param name="coCommandStepParameter">Native object of this command step parameter</param>
		/// <param name="parameter">Symbol object that defines meta-properties of this parameter</param>
		internal CommandStepParameter( EditMethod editMethod, InstrumentMethod.Interfaces.ICommandStepParameter coCommandStepParameter, IParameter parameter )
		{
			m_EditMethod = editMethod;
			m_CoCommandStepParameter = coCommandStepParameter;
			m_Parameter = parameter;
			Common.Symbols.Interfaces.ISymbolValue coSymbolValue = m_CoCommandStepParameter.SymbolValue;
			// The value wrapper is chosen by parameter type. For a parameter that is neither
			// string nor numeric, m_SymbolValue stays null and SymbolValue returns null.
			if (m_Parameter is IStringParameter)
			{
				m_SymbolValue = new StringSymbolValue(coSymbolValue as Common.Symbols.Interfaces.IStringSymbolValue, m_Parameter);
			}
			if (m_Parameter is INumericParameter)
			{
				m_SymbolValue = new NumericSymbolValue(coSymbolValue as Common.Symbols.Interfaces.INumericSymbolValue, m_Parameter);
			}

			// Subscribes to the host parameter's changes. Dispose removes this handler so the host
			// object no longer references this wrapper.
			m_CoCommandStepParameter.PropertyChanged += m_CoCommandStepParameter_PropertyChanged;
			m_Expression = new ValueExpression(m_EditMethod, coCommandStepParameter.Expression);
		}

		private void m_CoCommandStepParameter_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Host notifications are re-raised with this wrapper as sender and the same property
			// name.
			RaisePropertyChangedEvent( e.PropertyName );
		}
		#endregion

		#region ICommandStepParameter Members

		/// <summary>
		/// Returns the string representing the value (which is not converted into actual type)
		/// </summary>
		public string BindingValue
		{
			get
			{
				// This is the raw host string, passed both ways without conversion to the
				// parameter's type.
				return m_CoCommandStepParameter.BindingValue;
			}

			set
			{
				m_CoCommandStepParameter.BindingValue = value;
			}
		}

		/// <summary>
		/// Symbol that defines meta-properties of this parameter
		/// </summary>
		public IParameter Symbol
		{
			get { return m_Parameter; }
		}

		/// <summary>
		/// Value object of this parameter
		/// </summary>
		public ISymbolValue SymbolValue
		{
			get { return m_SymbolValue; }
		}

		public IValueExpression ValueExpression
		{
			get { return m_Expression; }
		}

		#endregion

		#region Event Methods

		/// <summary>
		/// Notifies all PropertyChange event listeners
		/// </summary>
		/// <param name="propertyName"></param>
		private void RaisePropertyChangedEvent( String propertyName )
		{
			// ensure that there are any event listeners
			if ( PropertyChanged != null )
			{
				var eventargs = new PropertyChangedEventArgs( propertyName );
				PropertyChanged( this , eventargs );
			}
		}

		#endregion

		/// <summary>
		/// Retrieves a string to display for debug purposes
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return string.Format("Name={0}, Value={1}", Symbol.Name, BindingValue);
		}

		#region INotifyPropertyChanged Members

		/// <summary>
		/// Event notifying that one of the properties have been changed
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region IDisposable Members

		private bool m_Disposed;

		/// <summary>
		/// Releases unmanaged resources
		/// </summary>
		public void Dispose()
        {
            // The lock and the flag make Dispose run its cleanup once; any later call does
            // nothing.
            lock ( this )
            {
                if ( !m_Disposed )
                {
                    m_CoCommandStepParameter.PropertyChanged -= m_CoCommandStepParameter_PropertyChanged;
                    if ( m_SymbolValue != null )
                    {
                        m_SymbolValue.Dispose();
                    }               
#pragma warning disable 219
                    GC.SuppressFinalize( this );
#pragma warning restore 219
					// The flag is set only after cleanup. If disposing the value throws, a later
					// call repeats the cleanup, and removing the handler a second time leaves no
					// subscription behind.
					m_Disposed = true;
				}
			}
		}

		#endregion
	}
}
