/*
 * Builds DDK symbol types, values and ranges. Each method creates the host-side object and wraps
 * it in the matching DDK client implementation, or delegates to a static CreateType. The overload
 * that takes a minimum and a maximum routes through CreateRange, so both numeric-type overloads
 * end in the same CreateType call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using DDKSymbols = Mivotor.Torrerix.DDK.V2.Symbols;
using DDKSymbolsClient = Mivotor.Torrerix.DDK.V2.Symbols.Client;
using DDKInstrumentMethodEditor = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
	internal class TorrerixTypes : ITorrerixTypes
	{
		public Mivotor.Torrerix.DDK.V2.Symbols.INumericSymbolValue CreateNumericSymbolValue(Mivotor.Torrerix.DDK.V2.Symbols.Client.ITypeNumeric typeNumeric, bool allowNullValue)
		{
			// The direct cast requires the concrete TypeNumeric and throws InvalidCastException
			// for any other ITypeNumeric. Its host type is used to build the value, so the value
			// shares that type.
			return new Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation.NumericSymbolValue(new Mivotor.Torrerix.Common.Symbols.Implementation.NumericPropertySymbolValue(((Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation.TypeNumeric)typeNumeric).CoType, allowNullValue));
		}

		public Mivotor.Torrerix.DDK.V2.Symbols.Client.ITypeNumeric CreateNumericType(Mivotor.Torrerix.DDK.V2.Symbols.IRange<double> range, int digits, string unit, IEnumerable<KeyValuePair<string, double>> discreteValues)
		{
			return Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation.TypeNumeric.CreateType(range, digits, unit, discreteValues);
		}

		public Mivotor.Torrerix.DDK.V2.Symbols.Client.ITypeNumeric CreateNumericType(double minimum, double maximum, int digits, string unit, IEnumerable<KeyValuePair<string, double>> discreteValues)
		{
			// Example: CreateNumericType(0, 100, 2, unit, null) is the same as calling
			// CreateType(CreateRange(0, 100), 2, unit, null).
			return Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation.TypeNumeric.CreateType(CreateRange(minimum, maximum), digits, unit, discreteValues);
		}

		public Mivotor.Torrerix.DDK.V2.Symbols.IStringSymbolValue CreateStringSymbolValue(Mivotor.Torrerix.DDK.V2.Symbols.Client.ITypeString typeString, bool allowNullValue)
		{
			return new Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation.StringSymbolValue(new Mivotor.Torrerix.Common.Symbols.Implementation.StringPropertySymbolValue(((Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation.TypeString)typeString).CoType, allowNullValue));
		}

		public Mivotor.Torrerix.DDK.V2.Symbols.Client.ITypeString CreateStringType(IEnumerable<KeyValuePair<string, string>> discreteValues)
		{
			return Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation.TypeString.CreateType(discreteValues);
		}

		public Mivotor.Torrerix.DDK.V2.Symbols.Client.ITypeString CreateStringType()
		{
			return Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation.TypeString.CreateType();
		}

		public Mivotor.Torrerix.DDK.V2.Symbols.IRange<double> CreateRange(double minimum, double maximum)
		{
			// The minimum and maximum are passed to the host range unchecked, so any ordering rule
			// is enforced there if anywhere.
			return new Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation.Range<double>(new Mivotor.Torrerix.Common.DataTypes.Range<double>(minimum, maximum));
		}
	}
}
