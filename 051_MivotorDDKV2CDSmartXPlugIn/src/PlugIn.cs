using Mivotor.Torrerix.DDK.V2.Driver;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;

namespace Mivotor.DDK.V2.CD.SmartXPlugIn
{
    /// <summary>
    /// This class is responsible for initializing the CD SmartStartup
    /// </summary>
    [DriverIDAttribute( "CD-3000" )]
    [DriverIDAttribute( "CD-5000" )]
    [DriverIDAttribute( "CD-6000" )]
    [DriverIDAttribute( "ICS-4000-CD" )]
    [DriverIDAttribute( "ICS-4000-QD" )]
    [DriverIDAttribute( "Integrion-CD" )]
    [DriverIDAttribute( "Integrion-QD" )]
    [DriverIDAttribute( "Brimerel.IC.Inuvion.Detector.CD" )]
    public class PlugIn : IInitSmartXPlugIn
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PlugIn"/> class.
        /// </summary>
        public PlugIn()
        {
        }

        #region IInitSmartXPlugin Members
        /// <summary>
        /// Initializes the plug in.
        /// </summary>
        /// <param name="plugIn">The <see cref="ISmartXPlugIn"/> object.</param>
        public void Initialize(ISmartXPlugIn plugIn)
        {
            // The instance is not kept here. The tasks and event handlers it registers hold
            // references to it.
            new CDStartup(plugIn, plugIn.Symbol);
            // QD uses its own shutdown. It also skips the cell temperature settings in CDStartup.
            if (plugIn.DriverID == "ICS-4000-QD")
            {
                new QDShutdown(plugIn);
            }
            else
            {
                new CDShutdown(plugIn);
            }
        }
        #endregion
    }
}
