/*
 * Registers the sampler symbol as a Pump device in both the shutdown and the standby settings,
 * then builds one SamplerDeviceComponent that is given both resulting nodes.
 */
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.WPS3000.SmartXPlugIn
{
	internal class SmartShutdown : ShutdownStandbyComponentBase
	{
		#region Constructors & Dispose

		public SmartShutdown(ISmartXPlugIn plugIn)
			: base(plugIn)
		{
			this.DeviceSymbol = plugIn.Symbol;

            // DeviceSymbol and both nodes are assigned before CreateComponents because that method
            // passes them straight into the component.
            this.ShutdownDeviceNode = base.ShutdownSettings.RegisterDevice(DeviceCategory.Pump, this.DeviceSymbol);
            this.StandbyDeviceNode = base.StandbySettings.RegisterDevice(DeviceCategory.Pump, this.DeviceSymbol);
			this.CreateComponents();
		}

		#endregion Constructors & Dispose

		#region Internal Properties

		private ISymbol DeviceSymbol { get; set; }

		private ISmartXDeviceNode ShutdownDeviceNode { get; set; }

		private ISmartXDeviceNode StandbyDeviceNode { get; set; }


		#endregion Internal Properties

        

		#region Private Members

		private void CreateComponents()
		{
            // A single component receives both the shutdown node and the standby node, rather than
            // one component being built per setting.
            SamplerDeviceComponent shutdownDevice = new SamplerDeviceComponent(
                this.PlugIn, this.DeviceSymbol, this.ShutdownDeviceNode, this.StandbyDeviceNode);
			shutdownDevice.CreateComponents();
		}

		#endregion Private Members

	}
}
