/*
 * Registers the valve oven module as a device whose heater lines, properties and params all use
 * module index 1 through the shared auxiliary temperature base.
 */
using Mivotor.Torrerix.DDK;
using Brimerel.GCMS.Torrerix.Driver;

namespace Brimerel.GCMS.Torrerix.Hermes.Driver
{
    [Device("ValveOven_Name", "HelpText_ValveOven")]
    class ValveOvenDevice : AuxTemperatureDevice
    {
        public ValveOvenDevice(string name, IDDK ddk, HermesDriver driver)
            : base(name, ddk, driver, HermesDeviceType.ValveOven)
        {
        }

        protected override int ModuleIndex
        {
            get { return 1; }
        }
    }
}
