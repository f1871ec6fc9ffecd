using Brimerel.GCMS.GC;
using Brimerel.GCMS.Data.PhysicalQuantity;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class that handles converting between the Config_PTV_CryogenicsThreshold and its
   /// byte representation for HMI communication.
   /// </summary>
   public class Config_PTV_CryogenicsThreshold : TemperatureParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public Config_PTV_CryogenicsThreshold(Location loc) : 
         base(loc, GroupID.Config, ParamID.Config_PTV_CryogenicsThreshold)
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="location"></param>
      /// <param name="value"></param>
      public Config_PTV_CryogenicsThreshold( Location location, Temperature value ) : 
         this(location) 
      {
         // Assigned after the chained constructor has bound the location and the Config group, so
         // the base temperature conversion applies.
         Value = value;
      }
   }
}
