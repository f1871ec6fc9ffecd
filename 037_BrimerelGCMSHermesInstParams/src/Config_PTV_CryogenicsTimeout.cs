using System;
using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class for the Config_PTV_CryogenicsTimeout enum value.
   /// </summary>
   public class Config_PTV_CryogenicsTimeout : TimeParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public Config_PTV_CryogenicsTimeout(Location loc) : 
         base(loc, GroupID.Config, ParamID.Config_PTV_CryogenicsTimeout)
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="location"></param>
      /// <param name="value"></param>
      public Config_PTV_CryogenicsTimeout( Location location, TimeSpan value ) : 
         this(location) 
      {
         // Assigned after the chained constructor has bound the location and the Config group, so
         // the TimeParam conversion applies.
         Value = value;
      }
   }
}
