using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class for Config_HMISerialNumber enum value.
   /// </summary>
   public class Config_HMISerialNumber : SerialNumberParam
   {
      /// <summary>
      /// Constructor
      /// </summary>
      public Config_HMISerialNumber() : 
         base(GroupID.Config, ParamID.Config_HMISerialNumber)
      {}
   }
}
