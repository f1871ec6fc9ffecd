using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class for the Config_MakeupGasType enum value.
   /// </summary>
   public class Config_MakeupGasType : MakeupGasTypeParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public Config_MakeupGasType(Location loc) : 
         base(loc, GroupID.Config_MainFront, ParamID.Config_MakeupGasType)
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="location"></param>
      /// <param name="value"></param>
      public Config_MakeupGasType( Location location, MakeupGasType value ) : 
         this(location) 
      {
         // Assigned after the chained constructor has bound the location, the Config_MainFront
         // group and the ParamID given there.
         Value = value;
      }
   }
}
