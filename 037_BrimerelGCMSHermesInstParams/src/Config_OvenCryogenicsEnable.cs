namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class for the Config_OvenCryogenicsEnable enum value.
   /// </summary>
   public class Config_OvenCryogenicsEnable : BooleanParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public Config_OvenCryogenicsEnable() : 
         base(GroupID.Config, ParamID.Config_OvenCryogenicsEnable)
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="value"></param>
      public Config_OvenCryogenicsEnable( bool value ) : 
         this() 
      {
         // Assigned after the chained constructor has bound the Config group and this ParamID.
         Value = value;
      }
   }
}
