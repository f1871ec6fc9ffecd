using Brimerel.GCMS.GC;
using Brimerel.GCMS.Data.PhysicalQuantity;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class for TemperatureParam for OvenMethod_InitialTemperature
   /// </summary>
   public class OvenMethod_InitialTemperature : TemperatureParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public OvenMethod_InitialTemperature() : 
         base(GroupID.Oven, ParamID.Oven_InitialTemperature)
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="value"></param>
      public OvenMethod_InitialTemperature( Temperature value ) : 
         this() 
      {
         // Assigned after the chained constructor has bound the Oven group, so the base
         // temperature conversion produces the raw value.
         Value = value;
      }
   }
}
