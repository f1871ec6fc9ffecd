/*
 * Wraps a host device that must report ready before injection. Both of its symbols are resolved
 * through the EditMethod on each read and are not stored.
 */
using DDKSymbols = Mivotor.Torrerix.DDK.V2.Symbols;
using DDKSymbolsClient = Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
	internal class ReadyForInjectDevice : IReadyForInjectDevice
	{
		private EditMethod m_EditMethod;
		private Mivotor.Torrerix.InstrumentMethod.Interfaces.IReadyForInjectDevice m_CoWaitForReadyDevice;

		internal Mivotor.Torrerix.InstrumentMethod.Interfaces.IReadyForInjectDevice CoDevice
		{
			get
			{
				return m_CoWaitForReadyDevice;
			}
		}

		public DDKSymbolsClient.INumericProperty ReadyProperty
		{
			get
			{
				// The as-cast returns null when the host's ready symbol does not map to an
				// INumericProperty.
				return m_EditMethod.GetSymbol(m_CoWaitForReadyDevice.ReadyProperty) as DDKSymbolsClient.INumericProperty;
			}
		}

		public DDKSymbolsClient.ISymbol Symbol
		{
			get
			{
				return m_EditMethod.GetSymbol(m_CoWaitForReadyDevice.Symbol);
			}
		}

		public ReadyForInjectDevice(EditMethod editMethod, Mivotor.Torrerix.InstrumentMethod.Interfaces.IReadyForInjectDevice coWaitForReadyDevice)
		{
			m_EditMethod = editMethod;
			m_CoWaitForReadyDevice = coWaitForReadyDevice;
		}

		public override string ToString()
		{
			return m_CoWaitForReadyDevice.ToString();
		}
	}
}
