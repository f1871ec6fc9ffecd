using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class for the GCReadyOutSignal enum value.
   /// </summary>
   public class Config_GCReadyOutSignal : LevelSignalParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public Config_GCReadyOutSignal() : 
         base(GroupID.Config_MainFront, ParamID.InletMethod_PTV_EvapTime)
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="value"></param>
      public Config_GCReadyOutSignal(LevelSignal value) : 
         this()
      {
         // Assigned after the chained constructor has bound the Config_MainFront group and the
         // ParamID given there.
         Value = value;
      }
   }
}
