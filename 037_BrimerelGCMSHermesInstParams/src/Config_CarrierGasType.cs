using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class for the Config_CarrierGasType enum value.
   /// </summary>
   public class Config_CarrierGasType : CarrierGasTypeParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public Config_CarrierGasType(Location loc) : 
         base(loc, GroupID.Config, ParamID.Config_CarrierGasType)
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="location"></param>
      /// <param name="value"></param>
      public Config_CarrierGasType( Location location, CarrierGasType value ) : 
         this(location) 
      {
         // Assigned after the chained constructor has bound the location and the Config group, so
         // the gas type goes to that location's slot.
         Value = value;
      }
   }
}
