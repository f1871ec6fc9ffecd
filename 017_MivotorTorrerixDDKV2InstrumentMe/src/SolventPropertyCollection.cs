/*
 * Wraps a host solvent-property collection, read-only on the DDK side, around a factory that
 * converts each host item. It keeps the host collection so that other code can unwrap it again.
 */
using System.Collections;
using System.Collections.Generic;
using DDKSymbols = Mivotor.Torrerix.DDK.V2.Symbols;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
	internal class SolventPropertyCollection : ReadOnlySynchronizedCollection<Mivotor.Torrerix.InstrumentMethod.Interfaces.ISolventProperty, ISolventProperty>, ISolventPropertyCollection, IEnumerable<ISolventProperty>, IEnumerable
	{
		private EditMethod m_EditMethod;
		private Mivotor.Torrerix.InstrumentMethod.Interfaces.ISolventPropertyCollection m_CoCollection;

		private ICurveProperty m_CurveProperty;

		private List<ISolventProperty> m_Solvents;

		/// <summary>
		/// PumpSubsystem.CreatePumpDescription reads this to pass the host collection to the host.
		/// </summary>
		internal Mivotor.Torrerix.InstrumentMethod.Interfaces.ISolventPropertyCollection CoCollection
		{
			get
			{
				return m_CoCollection;
			}
		}

		internal SolventPropertyCollection(EditMethod method, Mivotor.Torrerix.InstrumentMethod.Interfaces.ISolventPropertyCollection coCollection, ICurveProperty curveProperty, ObjectFactory<Mivotor.Torrerix.InstrumentMethod.Interfaces.ISolventProperty, ISolventProperty> objectFactory)
			: base(coCollection, objectFactory)
		{
			m_Solvents = new List<ISolventProperty>();
			m_EditMethod = method;
			m_CoCollection = coCollection;
			m_CurveProperty = curveProperty;
		}
	}
}
