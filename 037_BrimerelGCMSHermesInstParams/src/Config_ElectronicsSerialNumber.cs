using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class for Config_ElectronicsSerialNumber enum value.
   /// </summary>
   public class Config_ElectronicsSerialNumber : SerialNumberParam
   {
      /// <summary>
      /// Constructor
      /// </summary>
      public Config_ElectronicsSerialNumber() : 
         base(GroupID.Config, ParamID.Config_ElectronicsSerialNumber)
      {}
   }
}
