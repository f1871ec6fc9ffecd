using System.Collections.Generic;
using Brimerel.Torrerix.Sdk.Interfaces.Instruments;

namespace Brimerel.Torrerix.Sii.Interfaces
{
    /// <summary>
    /// Disposable. InjectionControl can be null, so check it before any injection work.
    /// </summary>
    public interface ISiiInstrument : System.IDisposable
    {
        /// <summary>
        /// Returns the Injection Control Interface.
        /// </summary>
        /// <remarks>This can be null if the instrumnet does not support injection.</remarks>
        ISiiInjectionControl InjectionControl { get; }

        /// <summary>
        /// Gets a list of channel handles for injection control purposes.
        /// </summary>
        /// <returns>List of channels.</returns>
        List<ISiiChannel2DProperties> GetChannel2DProperties();

        /// <summary>
        /// 3D counterpart of GetChannel2DProperties.
        /// </summary>
        List<ISiiChannel3DProperties> GetChannel3DProperties();

        /// <summary> Returns the sdk instrument. </summary>
        /// <remarks> 
        /// Using this will cripple cross-vendor support. 
        /// It is possible that an instrument does not support a certain command, so method calls will fail inside the sdkinstrument. 
        /// </remarks>
        IInstrument SdkInstrument { get; }  

        /// <summary>
        /// Gets a flag value whether this instrument supports Smart X.
        /// </summary>
        bool SupportsSmartX { get; }
        
        event AuditTrailMessagesReceivedHandler AuditTrailMessagesReceived;
    }
}
