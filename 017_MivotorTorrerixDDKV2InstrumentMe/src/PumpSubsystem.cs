/*
 * Adapts the host pump subsystem to the DDK interfaces. Every Create method checks its required
 * arguments and unwraps each DDK wrapper to its host object. It then asks the host subsystem to
 * build the object and wraps the result with the shared EditMethod. The pump and eluent-generator
 * collections are built once, in the constructor, and use the private factory methods to wrap host
 * items. The symbol lookups convert host symbols back through EditMethod.GetSymbol.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DDKSymbols = Mivotor.Torrerix.DDK.V2.Symbols;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
	internal class PumpSubsystem : IPumpSubsystem
	{
		private EditMethod m_EditMethod;
		private Mivotor.Torrerix.InstrumentMethod.Interfaces.IPumpSubsystem m_CoPumpSubsystem;

		private PumpDescriptionCollection m_Pumps;

		private EluentGeneratorCollection m_EluentGenerators;

		public IPumpDescriptionCollection Pumps
		{
			get
			{
				return m_Pumps;
			}
		}

		public IEluentGeneratorDescriptionCollection EluentGenerators
		{
			get
			{
				return m_EluentGenerators;
			}
		}

		internal PumpSubsystem(EditMethod method, Mivotor.Torrerix.InstrumentMethod.Interfaces.IPumpSubsystem coPumpSubsystem)
		{
			m_EditMethod = method;
			m_CoPumpSubsystem = coPumpSubsystem;
			// The collections get method-group delegates. Each host item they expose is wrapped by
			// PumpDescriptionFactory or EluentGeneratorFactory, which bind it to this subsystem's
			// EditMethod.
			m_Pumps = new PumpDescriptionCollection(m_EditMethod, m_CoPumpSubsystem.Pumps, PumpDescriptionFactory);
			m_EluentGenerators = new EluentGeneratorCollection(m_EditMethod, m_CoPumpSubsystem.EluentGenerators, EluentGeneratorFactory);
		}

		private IPumpDescription PumpDescriptionFactory(Mivotor.Torrerix.InstrumentMethod.Interfaces.IPumpDescription syncObject)
		{
			return new PumpDescription(m_EditMethod, syncObject);
		}

		private IEluentGeneratorDescription EluentGeneratorFactory(Mivotor.Torrerix.InstrumentMethod.Interfaces.IEluentGenerator syncObject)
		{
			return new EluentGenerator(m_EditMethod, syncObject);
		}

		/// <summary>
		/// Passed to the solvent collections built by CreateSolventPropertyCollection. It uses the
		/// constructor without a controlling curve, so those wrappers receive no curve wrapper.
		/// </summary>
		private ISolventProperty SolventPropertyFactory(Mivotor.Torrerix.InstrumentMethod.Interfaces.ISolventProperty syncObject)
		{
			return new SolventProperty(m_EditMethod, syncObject);
		}

		public IEluentGeneratorDescription CreateEluentGeneratorDescription(Mivotor.Torrerix.DDK.V2.Symbols.Client.IDevice deviceSymbol, IGradientProperty concentrationProperty)
		{
			if (deviceSymbol == null)
			{
				throw new ArgumentNullException("deviceSymbol");
			}
			if (concentrationProperty == null)
			{
				throw new ArgumentNullException("concentrationProperty");
			}

			// The device symbol must be the Symbol implementation whose host symbol is an IDevice.
			// Otherwise the cast chain yields null or throws. The concentration property must
			// likewise be a GradientProperty.
			var coDeviceSymbol = ((deviceSymbol as Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation.Symbol).CoSymbol as Mivotor.Torrerix.Common.Symbols.Interfaces.IDevice);
			var coConcentrationProperty = (concentrationProperty as GradientProperty).CoGradientProperty;
			var coGenerator = m_CoPumpSubsystem.CreateEluentGenerator(coDeviceSymbol, coConcentrationProperty);
			return new EluentGenerator(m_EditMethod, coGenerator);
		}

		public ICurveProperty CreateCurveProperty(Mivotor.Torrerix.DDK.V2.Symbols.Client.INumericProperty curveSymbol, ICurveInterpolation interpolation)
		{
			if (curveSymbol == null)
			{
				throw new ArgumentNullException("curveSymbol");
			}
			if (interpolation == null)
			{
				throw new ArgumentNullException("interpolation");
			}

			// The caller's interpolation is wrapped in DDKCurveInterpolation before it is handed
			// to the host.
			var coInterpolation = new DDKCurveInterpolation(interpolation);
			var coSymbol = ((curveSymbol as Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation.Symbol).CoSymbol as Mivotor.Torrerix.Common.Symbols.Interfaces.INumericProperty);
			var coCurveProperty = m_CoPumpSubsystem.CreateCurveProperty(coSymbol, coInterpolation);
			return new CurveProperty(m_EditMethod, coCurveProperty);
		}

		public ICurveProperty CreateCurveProperty(Mivotor.Torrerix.DDK.V2.Symbols.Client.INumericProperty curveSymbol)
		{
			if (curveSymbol == null)
			{
				throw new ArgumentNullException("curveSymbol");
			}

			var coSymbol = ((curveSymbol as Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation.Symbol).CoSymbol as Mivotor.Torrerix.Common.Symbols.Interfaces.INumericProperty);
			var coCurveProperty = m_CoPumpSubsystem.CreateCurveProperty(coSymbol);
			return new CurveProperty(m_EditMethod, coCurveProperty);
		}

		public IGradientProperty CreateGradientProperty(Mivotor.Torrerix.DDK.V2.Symbols.Client.INumericProperty gradientSymbol, ICurveProperty controllingCurveProperty)
		{
			if (gradientSymbol == null)
			{
				throw new ArgumentNullException("gradientSymbol");
			}

			var coGradientSymbol = ((gradientSymbol as Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation.Symbol).CoSymbol as Mivotor.Torrerix.Common.Symbols.Interfaces.INumericProperty);
			// A null controlling curve gives a gradient without one, as the host allows.
			var coCurveProperty = controllingCurveProperty == null ? null : (controllingCurveProperty as CurveProperty).CoCurveProperty;
			var coGradientProperty = m_CoPumpSubsystem.CreateGradientProperty(coGradientSymbol, coCurveProperty);
			return new GradientProperty(m_EditMethod, coGradientProperty);
		}

		public ISolventProperty CreateSolventProperty(Mivotor.Torrerix.DDK.V2.Symbols.Client.IStruct solventSymbol, ICurveProperty controllingCurveProperty, int pumpHeadID)
		{
			if (solventSymbol == null)
			{
				throw new ArgumentNullException("solventSymbol");
			}
			if (controllingCurveProperty == null)
			{
				throw new ArgumentNullException("controllingCurveProperty");
			}

			var coSolventSymbol = ((solventSymbol as Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation.Symbol).CoSymbol as Mivotor.Torrerix.Common.Symbols.Interfaces.IStruct);
			var coCurveProperty = (controllingCurveProperty as CurveProperty).CoCurveProperty;
			// This catches a CurveProperty whose host object is null. It throws ArgumentException
			// here instead of passing null on to the host.
			if (coCurveProperty == null)
			{
				throw new ArgumentException("Invalid object controllingCurveProperty", "controllingCurveProperty");
			}
			var coSolventProperty = m_CoPumpSubsystem.CreateSolventProperty(coSolventSymbol, coCurveProperty, pumpHeadID);
			// This SolventProperty keeps the caller's controlling curve wrapper, not only the host
			// curve.
			return new SolventProperty(m_EditMethod, coSolventProperty, controllingCurveProperty);
		}

		public IPumpDescription CreatePumpDescription(Mivotor.Torrerix.DDK.V2.Symbols.Client.IDevice deviceSymbol)
		{
			if (deviceSymbol == null)
			{
				throw new ArgumentNullException("deviceSymbol");
			}

			var coDeviceSymbol = ((deviceSymbol as Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation.Symbol).CoSymbol as Mivotor.Torrerix.Common.Symbols.Interfaces.IDevice);
			var coPump = m_CoPumpSubsystem.CreatePumpDescription(coDeviceSymbol);
			return new PumpDescription(m_EditMethod, coPump);
		}

		public IPumpDescription CreatePumpDescription(Mivotor.Torrerix.DDK.V2.Symbols.Client.IDevice deviceSymbol, IGradientProperty flowProperty, ICurveProperty curveProperty, ISolventPropertyCollection solvents)
		{

			if (deviceSymbol == null)
			{
				throw new ArgumentNullException("deviceSymbol");
			}
			if (flowProperty == null)
			{
				throw new ArgumentNullException("flowProperty");
			}
			if (solvents == null)
			{
				throw new ArgumentNullException("solvents");
			}

			var coDeviceSymbol = ((deviceSymbol as Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation.Symbol).CoSymbol as Mivotor.Torrerix.Common.Symbols.Interfaces.IDevice);
			// The flow property and the solvents are required. The curve is optional and becomes a
			// null host curve when it is absent.
			var coFlowProperty = (flowProperty as GradientProperty).CoGradientProperty;
			Mivotor.Torrerix.InstrumentMethod.Interfaces.ICurveProperty coCurveProperty = null;
			if (curveProperty != null)
			{
				coCurveProperty = (curveProperty as CurveProperty).CoCurveProperty;
			}
			var coSolvents = (solvents as SolventPropertyCollection).CoCollection;
			var coPump = m_CoPumpSubsystem.CreatePumpDescription(coDeviceSymbol, coFlowProperty, coCurveProperty, coSolvents);
			// The pump description receives the caller's own flow, curve and solvent wrappers
			// along with the host pump. Reading them back can therefore return the same instances.
			return new PumpDescription(m_EditMethod, coPump, flowProperty, curveProperty, solvents);
		}

		public ISolventPropertyCollection CreateSolventPropertyCollection(IDictionary<string, Mivotor.Torrerix.DDK.V2.Symbols.Client.IStruct> solventSymbols, ICurveProperty controllingCurveProperty)
		{
			if (solventSymbols == null)
			{
				throw new ArgumentNullException("solventSymbols");
			}

			// The host expects a SortedList, so the input dictionary is copied into one with the
			// same keys, and each value is unwrapped to its host IStruct. Keys come out in the
			// list's comparer order, not in the caller's order.
			var coSolventSymbols = new SortedList<string, Mivotor.Torrerix.Common.Symbols.Interfaces.IStruct>();
			foreach (var item in solventSymbols)
			{
				var solvent = (item.Value as Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation.Symbol).CoSymbol as Mivotor.Torrerix.Common.Symbols.Interfaces.IStruct;
				coSolventSymbols.Add(item.Key, solvent);
			}
			Mivotor.Torrerix.InstrumentMethod.Interfaces.ICurveProperty coCurveProperty = null;
			if (controllingCurveProperty != null)
			{
				coCurveProperty = (controllingCurveProperty as CurveProperty).CoCurveProperty;
			}
			var coSolventProperties = m_CoPumpSubsystem.CreateSolventPropertyCollection(coSolventSymbols, coCurveProperty);
			// The optional controlling curve is kept by the collection. Its items are wrapped
			// through SolventPropertyFactory.
			return new SolventPropertyCollection(m_EditMethod, coSolventProperties, controllingCurveProperty, SolventPropertyFactory);
		}

		public Mivotor.Torrerix.DDK.V2.Symbols.Client.INumericProperty GetCurveSymbol(Mivotor.Torrerix.DDK.V2.Symbols.Client.IDevice deviceSymbol)
		{
			if (deviceSymbol == null)
			{
				throw new ArgumentNullException("deviceSymbol");
			}

			var coSymbol = ((deviceSymbol as Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation.Symbol).CoSymbol as Mivotor.Torrerix.Common.Symbols.Interfaces.IDevice);
			var coCurveSymbol = m_CoPumpSubsystem.GetDefaultCurveSymbol(coSymbol);
			// The host returns the default curve symbol for the device. It is mapped back to a DDK
			// symbol, and the as-cast gives null if that symbol is not an INumericProperty.
			return m_EditMethod.GetSymbol(coCurveSymbol) as Mivotor.Torrerix.DDK.V2.Symbols.Client.INumericProperty;
		}

		public IDictionary<string, Mivotor.Torrerix.DDK.V2.Symbols.Client.IStruct> GetDefaultSolventSymbols(Mivotor.Torrerix.DDK.V2.Symbols.Client.IDevice deviceSymbol)
		{
			if (deviceSymbol == null)
			{
				throw new ArgumentNullException("deviceSymbol");
			}

			var coSymbol = ((deviceSymbol as Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation.Symbol).CoSymbol as Mivotor.Torrerix.Common.Symbols.Interfaces.IDevice);
			var coSolventSymbols = m_CoPumpSubsystem.GetDefaultSolventSymbols(coSymbol);
			// The host map is rebuilt key by key as DDK symbols, so the result is ordered by key.
			var solventSymbols = new SortedList<string, Mivotor.Torrerix.DDK.V2.Symbols.Client.IStruct>();
			foreach (var item in coSolventSymbols)
			{
				// A host symbol that does not map to an IStruct is stored as null under its key
				// instead of being skipped.
				var solventSymbol = m_EditMethod.GetSymbol(item.Value) as Mivotor.Torrerix.DDK.V2.Symbols.Client.IStruct;
				solventSymbols.Add(item.Key, solventSymbol);
			}
			return solventSymbols;
		}
	}
}
