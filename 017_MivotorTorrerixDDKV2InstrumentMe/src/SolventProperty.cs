/*
 * Extends the gradient wrapper with a pump head id for solvent properties. It keeps a typed
 * reference to the host solvent property, which the base class does not expose.
 */
using DDKSymbols = Mivotor.Torrerix.DDK.V2.Symbols;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
	internal class SolventProperty : GradientProperty, ISolventProperty, IGradientProperty
	{
		private Mivotor.Torrerix.InstrumentMethod.Interfaces.ISolventProperty m_CoSolventProperty;

		public int PumpHeadId
		{
			get
			{
				return m_CoSolventProperty.PumpHeadId;
			}
			set
			{
				// The value is written straight to the host with no range check here.
				m_CoSolventProperty.PumpHeadId = value;
			}
		}

		internal SolventProperty(EditMethod method, Mivotor.Torrerix.InstrumentMethod.Interfaces.ISolventProperty coSolventProperty)
			: base(method, coSolventProperty)
		{
			m_CoSolventProperty = coSolventProperty;
		}

		internal SolventProperty(EditMethod method, Mivotor.Torrerix.InstrumentMethod.Interfaces.ISolventProperty coSolventProperty, ICurveProperty curveProperty)
			: base(method, coSolventProperty, curveProperty)
		{
			m_CoSolventProperty = coSolventProperty;
		}
	}
}
