using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class for the prep run out signal.
   /// </summary>
   public class Config_PrepRunOutSignal : LevelSignalParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public Config_PrepRunOutSignal() : 
         base(GroupID.Config_MainFront, ParamID.InletMethod_PTV_EvapFlow)
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="value"></param>
      public Config_PrepRunOutSignal(LevelSignal value) : 
         this()
      {
         // Assigned after the chained constructor has bound the Config_MainFront group and the
         // ParamID given there.
         Value = value;
      }
   }
}
