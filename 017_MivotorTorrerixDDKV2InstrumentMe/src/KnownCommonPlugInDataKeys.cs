/*
 * Supplies the well-known plug-in data keys. Each getter builds a new CommonPlugInDataKey from two
 * fixed strings on every access. Callers therefore receive equal keys, but never a shared
 * instance.
 */
using DDKInstrumentMethodEditor = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using DDKSymbolsClient = Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
	internal class KnownCommonPlugInDataKeys : DDKInstrumentMethodEditor.Extensions.CommonPlugInData.IKnownCommonPlugInDataKeys
	{
		public DDKInstrumentMethodEditor.Extensions.CommonPlugInData.CommonPlugInDataKey InverseGradient
		{
			get
			{
				// The second part of this key is empty, unlike the other two keys, which name a
				// context as their second part.
				return new DDKInstrumentMethodEditor.Extensions.CommonPlugInData.CommonPlugInDataKey(@"Mivotor.InverseGradient", string.Empty);
			}
		}

		public DDKInstrumentMethodEditor.Extensions.CommonPlugInData.CommonPlugInDataKey TandemContext
		{
			get
			{
				return new DDKInstrumentMethodEditor.Extensions.CommonPlugInData.CommonPlugInDataKey(@"Brimerel.Tandem", @"TandemContext");
			}
		}

		public DDKInstrumentMethodEditor.Extensions.CommonPlugInData.CommonPlugInDataKey WizardPageCreationContext
		{
			get
			{
				return new DDKInstrumentMethodEditor.Extensions.CommonPlugInData.CommonPlugInDataKey(@"Brimerel.SystemSolutions", "WizardPageCreationContext");
			}
		}
	}
}
