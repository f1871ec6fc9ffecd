using Brimerel.GCMS.GC;
using Brimerel.GCMS.Data.PhysicalQuantity;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// FPD ignition threshold parameter class for the fixed params mechanism.
   /// </summary>
   public class DetMethod_FPD_IgnitionThreshold : FixedParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc"></param>
      public DetMethod_FPD_IgnitionThreshold( Location loc ) : 
         base(loc, GroupID.FPD, ParamID.FPD_IgnitionThreshold, 3, 0 )
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="loc"></param>
      /// <param name="value"></param>
      public DetMethod_FPD_IgnitionThreshold( Location loc, Current value ) : 
         this(loc)
      {
         // Set through Value so the picoamp conversion applies, not by writing the raw slot
         // directly.
         this.Value = value;
      }

      /// <summary>
      /// Allows implicit casting of the parameter to the PhysicalQuantityBase type.
      /// </summary>
      /// <param name="param"></param>
      /// <returns></returns>
      public static implicit operator Current( DetMethod_FPD_IgnitionThreshold param )
      {
         return param.Value;
      }

      /// <summary>
      /// The typed value of the parameter.
      /// </summary>
      public Current Value
      {
         // The raw slot holds the threshold in picoamps; reading rebuilds a Current from that
         // count.
         get { return Current.FromPicoAmps(this.InnerValue); }
         // Writing stores the Current's picoamp value as the raw figure.
         set { this.InnerValue = value.PicoAmps; }
      }
   }
}
