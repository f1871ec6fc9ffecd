using System;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class for the Config_OvenPrepRunTimeout enum value.
   /// </summary>
   public class Config_OvenPrepRunTimeout : TimeParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public Config_OvenPrepRunTimeout() : 
         base(GroupID.Config, ParamID.Config_OvenPrepRunTimeout)
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="value"></param>
      public Config_OvenPrepRunTimeout( TimeSpan value ) : 
         this() 
      {
         // Assigned after the chained constructor has bound the Config group, so the TimeParam
         // conversion applies.
         Value = value;
      }
   }
}
