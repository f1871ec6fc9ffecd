using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class for the Config_RemoteStartSignal enum value.
   /// </summary>
   public class Config_RemoteStartSignal : EdgeSignalParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public Config_RemoteStartSignal() : 
         base(GroupID.Config_MainFront, ParamID.InletMethod_PTV_EvapOn)
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="value"></param>
      public Config_RemoteStartSignal(EdgeSignal value) : 
         this()
      {
         // Assigned after the chained constructor has bound the Config_MainFront group and the
         // ParamID given there.
         Value = value;
      }
   }
}
