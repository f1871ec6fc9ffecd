using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class for the Config_PTV_CryogenicsEnable enum value.
   /// </summary>
   public class Config_PTV_CryogenicsEnable : BooleanParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public Config_PTV_CryogenicsEnable(Location loc) : 
         base(loc, GroupID.Config, ParamID.Config_PTV_CryogenicsEnable)
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="location"></param>
      /// <param name="value"></param>
      public Config_PTV_CryogenicsEnable( Location location, bool value ) : 
         this(location) 
      {
         // Assigned after the chained constructor has bound the location and the Config group for
         // the PTV cryogenics flag.
         Value = value;
      }
   }
}
