using Brimerel.GCMS.Data.PhysicalQuantity;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.Hermes.Inst.Params;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class for <see cref="BooleanParam"/> for OvenMethod_TemperatureOn.
   /// </summary>
   public class OvenMethod_TemperatureOn : BooleanParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public OvenMethod_TemperatureOn() : 
         base(GroupID.Oven, ParamID.Oven_TemperatureOn)
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="on"></param>
      public OvenMethod_TemperatureOn( bool on ) : 
         this() 
      {
         // Assigned after the chained constructor has bound the Oven group and Oven_TemperatureOn,
         // so the flag goes to that slot.
         Value = on;
      }
   }
}
