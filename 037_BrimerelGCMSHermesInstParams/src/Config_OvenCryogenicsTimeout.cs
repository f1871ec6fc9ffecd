using System;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class for the Config_OvenCryogenicsTimeout enum value.
   /// </summary>
   public class Config_OvenCryogenicsTimeout : TimeParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public Config_OvenCryogenicsTimeout() : 
         base(GroupID.Config, ParamID.Config_OvenCryogenicsTimeout)
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="value"></param>
      public Config_OvenCryogenicsTimeout( TimeSpan value ) : 
         this() 
      {
         // Assigned after the chained constructor has bound the Config group, so the TimeParam
         // conversion applies.
         Value = value;
      }
   }
}
