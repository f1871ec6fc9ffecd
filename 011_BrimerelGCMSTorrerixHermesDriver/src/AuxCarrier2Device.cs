using Mivotor.Torrerix.DDK;
using Brimerel.GCMS.Torrerix.Driver;

namespace Brimerel.GCMS.Torrerix.Hermes.Driver
{
    /// <summary>
    /// AuxCarrier2Device class.
    /// </summary>
    [Device("AuxCarrier2_Name", "HelpText_AuxCarrier")]
    internal class AuxCarrier2Device : AuxCarrierDevice
    {
        /// <summary>
        /// Initializes a new instance of the AuxCarrier2Device class. 
        /// </summary>
        public AuxCarrier2Device(string name, IDDK ddk, HermesDriver driver) : base(name, ddk, driver)
        {
        }

        /// <summary>
        /// Picks the second hardware module. AuxCarrier1Device returns 0, so the two channels
        /// control different modules.
        /// </summary>
        protected override int ModuleIndex { get { return 1; } }
    }
}
