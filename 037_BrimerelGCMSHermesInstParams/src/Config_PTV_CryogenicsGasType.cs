using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class for the CryogenicsGasType enum value.
   /// </summary>
   public class Config_PTV_CryogenicsGasType : CryogenicsTypeParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public Config_PTV_CryogenicsGasType(Location loc) : 
         base(loc, GroupID.Config, ParamID.Config_PTV_CryogenicsGasType)
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="location"></param>
      /// <param name="value"></param>
      public Config_PTV_CryogenicsGasType( Location location, CryogenicsType value ) : 
         this(location) 
      {
         // Assigned after the chained constructor has bound the location and the Config group, so
         // the value goes to that location's PTV slot.
         Value = value;
      }
   }
}
