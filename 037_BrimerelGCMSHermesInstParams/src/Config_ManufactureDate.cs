using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class for Config_ManufactureDate enum value.
   /// </summary>
   public class Config_ManufactureDate : DateTextParam
   {
      /// <summary>
      /// Constructor
      /// </summary>
      public Config_ManufactureDate() : 
         base(GroupID.Config_MainFront, ParamID.Config_ManufactureDate)
      {
      }
   }
}
