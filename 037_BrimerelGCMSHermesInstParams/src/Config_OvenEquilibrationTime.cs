using System;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class for the Config_OvenEquilibrationTime enum value.
   /// </summary>
   public class Config_OvenEquilibrationTime : TimeParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public Config_OvenEquilibrationTime() : 
         base(GroupID.Config, ParamID.Config_OvenEquilibrationTime)
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="value"></param>
      public Config_OvenEquilibrationTime( TimeSpan value ) : 
         this() 
      {
         // Assigned after the chained constructor has bound the Config group, so the TimeParam
         // conversion applies.
         Value = value;
      }
   }
}
