using Brimerel.GCMS.GC;
using Brimerel.GCMS.Data.PhysicalQuantity;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class that handles converting between the Config_OvenCryogenicsThreshold and its
   /// byte representation for HMI communication.
   /// </summary>
   public class Config_OvenCryogenicsThreshold : TemperatureParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public Config_OvenCryogenicsThreshold() : 
         base(GroupID.Config, ParamID.Config_OvenCryogenicsThreshold)
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="value"></param>
      public Config_OvenCryogenicsThreshold( Temperature value ) : 
         this() 
      {
         // Assigned after the chained constructor has bound the Config group, so the base
         // temperature conversion produces the raw value.
         Value = value;
      }
   }
}
