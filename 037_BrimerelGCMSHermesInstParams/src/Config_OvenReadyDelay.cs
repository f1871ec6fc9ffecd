using System;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class for the Config_OvenReadyDelay enum value.
   /// </summary>
   public class Config_OvenReadyDelay : TimeParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public Config_OvenReadyDelay() : 
         base(GroupID.Config, ParamID.Config_OvenReadyDelay)
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="value"></param>
      public Config_OvenReadyDelay( TimeSpan value ) : 
         this() 
      {
         // Assigned after the chained constructor has bound the Config group, so the TimeParam
         // conversion applies.
         Value = value;
      }
   }
}
