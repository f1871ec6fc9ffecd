using Mivotor.Torrerix.DDK;
using Brimerel.GCMS.Torrerix.Driver;

namespace Brimerel.GCMS.Torrerix.Hermes.Driver
{
    /// <summary>
    /// AuxCarrier1Device class.
    /// </summary>
    [Device("AuxCarrier1_Name", "HelpText_AuxCarrier")]
    internal class AuxCarrier1Device : AuxCarrierDevice
    {
        /// <summary>
        /// Initializes a new instance of the AuxCarrier1Device class. 
        /// </summary>
        public AuxCarrier1Device(string name, IDDK ddk, HermesDriver driver) : base(name, ddk, driver)
        {
        }

        /// <summary>
        /// Picks the first hardware module. This is the only member that differs from
        /// AuxCarrier2Device, which returns 1.
        /// </summary>
        protected override int ModuleIndex { get { return 0; } }
    }
}
