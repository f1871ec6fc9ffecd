namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class for the Config_OvenAutoStartEnable enum value.
   /// </summary>
   public class Config_OvenAutoStartEnable : BooleanParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public Config_OvenAutoStartEnable() : 
         base(GroupID.Config, ParamID.Config_OvenAutoStartEnable)
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="value"></param>
      public Config_OvenAutoStartEnable( bool value ) : 
         this() 
      {
         // Assigned after the chained constructor has bound the Config group and this ParamID.
         Value = value;
      }
   }
}
