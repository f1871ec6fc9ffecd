using System;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class for the CryogenicsGasType enum value.
   /// </summary>
   public class Config_OvenCryogenicsGasType : CryogenicsTypeParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public Config_OvenCryogenicsGasType() : 
         base(GroupID.Config, ParamID.Config_OvenCryogenicsGasType)
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="value"></param>
      public Config_OvenCryogenicsGasType( GC.CryogenicsType value ) : 
         this() 
      {
         // Assigned after the chained constructor has bound the Config group, so the
         // CryogenicsTypeParam conversion applies.
         Value = value;
      }
   }
}
