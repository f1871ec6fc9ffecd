using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class for Config_MainUnitSerialNumber enum value.
   /// </summary>
   public class Config_MainUnitSerialNumber : SerialNumberParam
   {
      /// <summary>
      /// Constructor
      /// </summary>
      public Config_MainUnitSerialNumber() : 
         base(GroupID.Config, ParamID.Config_MainUnitSerialNumber)
      {}
   }
}
