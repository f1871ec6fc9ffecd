using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class for the Config_InhibitReadySignal enum value.
   /// </summary>
   public class Config_InhibitReadySignal : LevelSignalParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public Config_InhibitReadySignal() : 
         base(GroupID.Config_MainFront, ParamID.Config_InhibitReadySignal)
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="value"></param>
      public Config_InhibitReadySignal(LevelSignal value) : 
         this()
      {
         // Assigned after the chained constructor has bound the Config_MainFront group and the
         // ParamID given there.
         Value = value;
      }
   }
}
