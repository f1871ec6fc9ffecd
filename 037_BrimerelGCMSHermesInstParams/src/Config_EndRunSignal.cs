using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class for the RemoteStopSignal enum value.
   /// </summary>
   public class Config_EndRunSignal : EdgeSignalParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public Config_EndRunSignal() : 
         base(GroupID.Config_MainFront, ParamID.InletMethod_PTV_EvapRate)
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="value"></param>
      public Config_EndRunSignal(EdgeSignal value) : 
         this()
      {
         // Assigned after the chained constructor has bound the Config_MainFront group and the
         // ParamID given there.
         Value = value;
      }
   }
}
