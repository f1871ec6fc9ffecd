using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// FPD cell temp. on/off parameter class for the fixed params mechanism.
   /// </summary>
   public class DetMethod_FPD_CellTemperatureOn : BooleanParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc"></param>
      public DetMethod_FPD_CellTemperatureOn( Location loc ) : 
         base(loc, GroupID.FPD, ParamID.FPD_CellTemperatureOn)
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="loc"></param>
      /// <param name="value"></param>
      public DetMethod_FPD_CellTemperatureOn( Location loc, bool value ) : 
         this(loc)
      {
         // Assigned after the chained constructor has bound the FPD group, the location and the
         // ParamID, so the value belongs to that slot.
         this.Value = value;
      }
   }
}
