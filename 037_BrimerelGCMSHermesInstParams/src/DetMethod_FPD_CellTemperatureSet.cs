using Brimerel.GCMS.GC;
using Brimerel.GCMS.Data.PhysicalQuantity;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// FPD cell temp. parameter class for the fixed params mechanism.
   /// </summary>
   public class DetMethod_FPD_CellTemperatureSet : TemperatureParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc"></param>
      public DetMethod_FPD_CellTemperatureSet( Location loc ) : 
         base(loc, GroupID.FPD, ParamID.FPD_CellTemperatureSet)
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="loc"></param>
      /// <param name="value"></param>
      public DetMethod_FPD_CellTemperatureSet( Location loc, Temperature value ) : 
         this(loc)
      {
         // Assigned after the chained constructor has bound the FPD group, the location and the
         // ParamID, so the base temperature conversion applies to this slot.
         Value = value;
      }
   }
}
