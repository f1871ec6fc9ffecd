namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class for the Config_OvenAutoPrepRunEnable enum value.
   /// </summary>
   public class Config_OvenAutoPrepRunEnable : BooleanParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public Config_OvenAutoPrepRunEnable() : 
         base(GroupID.Config, ParamID.Config_OvenAutoPrepRunEnable)
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="value"></param>
      public Config_OvenAutoPrepRunEnable( bool value ) : 
         this() 
      {
         // Assigned after the chained constructor has bound the Config group and this ParamID.
         Value = value;
      }
   }
}
