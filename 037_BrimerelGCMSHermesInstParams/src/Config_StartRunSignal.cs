using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class for the Config_StartRunSignal enum value.
   /// </summary>
   public class Config_StartRunSignal : EdgeSignalParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public Config_StartRunSignal() : 
         base(GroupID.Config_MainFront, ParamID.InletMethod_PTV_EvapTemperature)
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="value"></param>
      public Config_StartRunSignal(EdgeSignal value) : 
         this()
      {
         // Assigned after the chained constructor has bound the Config_MainFront group and the
         // ParamID given there.
         Value = value;
      }
   }
}
