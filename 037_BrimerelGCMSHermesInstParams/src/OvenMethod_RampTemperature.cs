using System.Diagnostics.CodeAnalysis;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.Data.PhysicalQuantity;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class that handles converting between the <see cref="OvenMethod.Ramp"/>.Temperature and its
   /// byte representation for HMI communication. Can't use starti/starti+1 in a single class
   /// because need to use the class as new instances each array element, so must use param=f(i).
   /// </summary>
   public class OvenMethod_RampTemperature : TemperatureParam
   {
      /// <summary>
      /// The number to multiply each array index (RampIndex) to get the correct increment
      /// </summary>
      private const int Diff = 4;

      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="ramp"></param>
      [SuppressMessage( "Microsoft.Performance", "CA1804:RemoveUnusedLocals" )]
      public OvenMethod_RampTemperature( int ramp ) : 
         base(GroupID.Oven, (ParamID)((byte)ParamID.Oven_RampStart + ramp*4 + 1))
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="ramp"></param>
      /// <param name="value"></param>
      public OvenMethod_RampTemperature( int ramp, Temperature value ) : 
         this(ramp) 
      {
         // This is slot +1 of the ramp's four-ID block, so ramp 2's temperature is Oven_RampStart
         // + 9. Keep it in step with the rate and hold-time classes.
         Value = value;
      }
   }
}
