/*
 * Registers the auxiliary control module as a device whose heater lines, properties and params all
 * use module index 0 through the shared auxiliary temperature base.
 */
using Mivotor.Torrerix.DDK;
using Brimerel.GCMS.Torrerix.Driver;

namespace Brimerel.GCMS.Torrerix.Hermes.Driver
{
    [Device("AuxControl_Name", "HelpText_AuxControl")]
    class AuxControlDevice : AuxTemperatureDevice
    {
        public AuxControlDevice(string name, IDDK ddk, HermesDriver driver)
            : base(name, ddk, driver, HermesDeviceType.AuxControl)
        {
        }

        protected override int ModuleIndex
        {
            get { return 0; }
        }
    }
}
