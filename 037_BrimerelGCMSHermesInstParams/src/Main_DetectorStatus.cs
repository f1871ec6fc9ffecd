using System;
using System.Diagnostics;
using Brimerel.GCMS.Hermes.Inst.Params;
using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// Status information for up to four detectors.
    /// </summary>
	public class Main_DetectorStatus : ByteArrayParam
	{
		/*

        0 = Initializing.
        1 = Ready.
        2 = Not Ready, Igniting.
        3 = Not Ready, Failure.
        4 = Disabled.
        6 = Method is attempting to turn detector off while it is running.
        5 = Method is attempting to turn detector on while it is running.

		 */

		/// <summary>
		/// Constructor.
		/// </summary>
		public Main_DetectorStatus() :
			base( GroupID.Main, ParamID.Main_DetectorStatus, 4)
		{
		}


		/// <summary>
		/// loc is used as a byte index 0 to 3. Code 255 is returned both for a bad location and for
		/// no status yet, so callers must check for it before using the result as a real state.
		/// </summary>
		public DetectorState GetDetectorState( Location loc)
		{
			// Convert from the enumeration to an integer index.
			int index = (int)loc;
			
			// Is the parameter an invalid value?
			if( index < 0 || index >= 4) {
				Trace.WriteLine( "Main_DetectorStatus: Invalid detector location.");
				return (DetectorState)255;
			}

			// Do we have an actual status, other than the default of
			// zeroes? Or have we not been updated yet?
			if( ! HasValue || index >= Value.Length) {
				// This guards against a received value shorter than four bytes as well as a value
				// never set.
				Trace.WriteLine( "Main_DetectorStatus: No status for specified location.");
				return (DetectorState)255;
			}
				

			// Convert to our enumeration and return it.
			return (DetectorState)Value[ index];
		}
   }
}
