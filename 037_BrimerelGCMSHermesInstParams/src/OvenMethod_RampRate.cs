using System.Diagnostics.CodeAnalysis;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.Data.PhysicalQuantity;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class that handles converting between the <see cref="OvenMethod.Ramp"/>.Rate and its
   /// byte representation for HMI communication. Can't use starti/starti+1 in a single class
   /// because need to use the class as new instances each array element, so must use param=f(i).
   /// </summary>
   public class OvenMethod_RampRate : TemperatureRateParam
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
      public OvenMethod_RampRate( int ramp ) : 
         base(GroupID.Oven, (ParamID)((byte)ParamID.Oven_RampStart + ramp * 4))
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="ramp"></param>
      /// <param name="value"></param>
      public OvenMethod_RampRate( int ramp, TemperatureRate value ) : 
         this(ramp) 
      {
         // Each ramp owns four consecutive IDs from Oven_RampStart: rate at +0, temperature at +1
         // and hold time at +2. For example, ramp 2's rate is Oven_RampStart + 8.
         Value = value;
      }
   }
}
