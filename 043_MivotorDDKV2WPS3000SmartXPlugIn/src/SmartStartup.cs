/*
 * Registers the sampler symbol as a Pump device in the SmartStartup settings and builds a
 * SamplerDeviceComponent from it, passing the purge sampler type and the default speed dictionary
 * chosen in PlugIn.Initialize. All of this work happens in the constructor.
 */
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using System.Collections.Generic;

namespace Mivotor.DDK.V2.WPS3000.SmartXPlugIn
{
	class SmartStartup
	{
		#region Constructors & Dispose
       public SmartStartup(ISmartXPlugIn plugIn, Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents.SamplerPurgeTask.SamplerType samplerType,
            IDictionary<string, double> defaultPropertyValues)
		{

			ISmartXDeviceNode deviceNode = plugIn.SmartStartup.Settings.RegisterDevice(DeviceCategory.Pump, plugIn.Symbol);
			SamplerDeviceComponent sampler = new SamplerDeviceComponent(plugIn.SmartStartup, plugIn.Symbol, deviceNode, samplerType, defaultPropertyValues);
			sampler.CreateComponents();
		}
		#endregion Constructors & Dispose

	}
}
