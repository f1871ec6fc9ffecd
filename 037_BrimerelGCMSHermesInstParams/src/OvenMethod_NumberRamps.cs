using Brimerel.GCMS.GC;
using Brimerel.GCMS.Hermes.Inst.Params;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class for <see cref="IntegerParam"/> for OvenMethod_NumberRamps.
   /// </summary>
   public class OvenMethod_NumberRamps : IntegerParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public OvenMethod_NumberRamps() : 
         base(GroupID.Oven, ParamID.Oven_NumberRamps, 1)
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="value"></param>
      public OvenMethod_NumberRamps( int value ) : 
         this() 
      {
         // The chained constructor gives the ramp count a one-byte slot, so the count must fit in
         // one byte.
         Value = value;
      }
   }
}
