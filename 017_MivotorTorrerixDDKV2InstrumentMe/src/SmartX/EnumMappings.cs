/*
 * Translates device categories between the DDK enum and the host SmartX enum by matching member
 * names in two switch statements. Both switches list the same 19 names, so each of those maps to
 * the host and back to itself. Values outside that list take each method's default branch: values
 * going to the host become Int32.MaxValue cast to the host enum, and values coming back become
 * Unknown. Because the matching goes by name, the two enums need not share numeric values.
 */
using System;
using Mivotor.Torrerix.InstrumentMethod.Interfaces.SmartX;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.SmartX
{
	/// <summary>
	/// A category added to either enum must be added to both switches, or it silently takes the
	/// default branch, since nothing here makes the compiler report a missing case.
	/// </summary>
	internal static class EnumMappings
	{
		/// <summary>
		/// Maps DDK categories to host categories by name. A value with no case here, including the
		/// DDK's Unknown, becomes (DeviceCategory)Int32.MaxValue instead of
		/// throwing. Callers should expect that value when a category has not been listed.
		/// </summary>
		public static DeviceCategory GetHostDeviceCategory(Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory deviceCategory)
		{
			// Each case returns at once, so no case falls through into the next and the order of
			// the cases changes no result.
			switch (deviceCategory)
			{
				// Example: the DDK Detector returns the host Detector here, and
				// GetDDKDeviceCategory turns that host value back into the DDK Detector.
				case Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.Detector: return InstrumentMethod.Interfaces.SmartX.DeviceCategory.Detector;
				case Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.Pump: return InstrumentMethod.Interfaces.SmartX.DeviceCategory.Pump;
				case Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.TemperatureControl: return InstrumentMethod.Interfaces.SmartX.DeviceCategory.TemperatureControl;
				case Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.Valve: return InstrumentMethod.Interfaces.SmartX.DeviceCategory.Valve;
				case Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.Autosampler: return InstrumentMethod.Interfaces.SmartX.DeviceCategory.Autosampler;
				case Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.AutosamplerCoolingBox: return InstrumentMethod.Interfaces.SmartX.DeviceCategory.AutosamplerCoolingBox;
				case Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.AutosamplerTray: return InstrumentMethod.Interfaces.SmartX.DeviceCategory.AutosamplerTray;
				case Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.SwitchingValve: return InstrumentMethod.Interfaces.SmartX.DeviceCategory.SwitchingValve;
				case Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.DeviceSimulation: return InstrumentMethod.Interfaces.SmartX.DeviceCategory.DeviceSimulation;
				case Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.ContactClosureOutput: return InstrumentMethod.Interfaces.SmartX.DeviceCategory.ContactClosureOutput;
				case Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.ContactClosureInput: return InstrumentMethod.Interfaces.SmartX.DeviceCategory.ContactClosureInput;
				case Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.Chromatography: return InstrumentMethod.Interfaces.SmartX.DeviceCategory.Chromatography;
				case Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.AnalogIn: return InstrumentMethod.Interfaces.SmartX.DeviceCategory.AnalogIn;
				case Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.SwitchableAnalogIn: return InstrumentMethod.Interfaces.SmartX.DeviceCategory.SwitchableAnalogIn;
				case Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.VCAD: return InstrumentMethod.Interfaces.SmartX.DeviceCategory.VCAD;
				// Flow and Temperature are separate names next to TemperatureControl, and each
				// maps only to the member with the identical name.
				case Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.Flow: return InstrumentMethod.Interfaces.SmartX.DeviceCategory.Flow;
				case Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.Temperature: return InstrumentMethod.Interfaces.SmartX.DeviceCategory.Temperature;
				case Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.Monitoring: return InstrumentMethod.Interfaces.SmartX.DeviceCategory.Monitoring;
				case Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.Sampler: return InstrumentMethod.Interfaces.SmartX.DeviceCategory.Sampler;
				// Casting an integer to an enum never throws in C#, even when no member has that
				// value, so callers get a value that matches none of the names listed above and
				// must test for it explicitly.
				default: return (InstrumentMethod.Interfaces.SmartX.DeviceCategory)Int32.MaxValue;
			}
		}

		/// <summary>
		/// The reverse mapping. It includes a host SwitchingValve case, as the method above does,
		/// so the two are inverses for that value. Every unlisted host value maps to the DDK's
		/// Unknown.
		/// </summary>
		public static Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory GetDDKDeviceCategory(DeviceCategory hostCategory)
		{
			// Host values cast from arbitrary integers, including ones no member defines, reach
			// the default branch here instead of throwing.
			switch (hostCategory)
			{
				case DeviceCategory.Detector: return Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.Detector;
				case DeviceCategory.Pump: return Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.Pump;
				case DeviceCategory.TemperatureControl: return Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.TemperatureControl;
				case DeviceCategory.Valve: return Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.Valve;
				case DeviceCategory.Autosampler: return Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.Autosampler;
				case DeviceCategory.AutosamplerCoolingBox: return Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.AutosamplerCoolingBox;
				case DeviceCategory.AutosamplerTray: return Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.AutosamplerTray;
				case DeviceCategory.SwitchingValve: return Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.SwitchingValve;
				case DeviceCategory.DeviceSimulation: return Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.DeviceSimulation;
				case DeviceCategory.ContactClosureOutput: return Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.ContactClosureOutput;
				case DeviceCategory.ContactClosureInput: return Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.ContactClosureInput;
				case DeviceCategory.Chromatography: return Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.Chromatography;
				case DeviceCategory.AnalogIn: return Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.AnalogIn;
				case DeviceCategory.SwitchableAnalogIn: return Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.SwitchableAnalogIn;
				case DeviceCategory.VCAD: return Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.VCAD;
				case DeviceCategory.Flow: return Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.Flow;
				case DeviceCategory.Temperature: return Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.Temperature;
				case DeviceCategory.Monitoring: return Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.Monitoring;
				case DeviceCategory.Sampler: return Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.Sampler;
				// Every unlisted host value lands on Unknown, so which host value came in is lost
				// at this point, and sending that Unknown back through GetHostDeviceCategory
				// yields the Int32.MaxValue value rather than the original category.
				default: return Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.DeviceCategory.Unknown;
			}
		}
	}
}
