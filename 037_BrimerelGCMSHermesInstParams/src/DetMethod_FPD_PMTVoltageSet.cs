using Brimerel.GCMS.GC;
using Brimerel.GCMS.Data.PhysicalQuantity;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// FPD PMT Voltage parameter class for the fixed params mechanism.
   /// </summary>
   public class DetMethod_FPD_PMTVoltageSet : FixedParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc"></param>
      public DetMethod_FPD_PMTVoltageSet( Location loc ) : 
         base(loc, GroupID.FPD, ParamID.FPD_PMTVoltageSet, 2, 0 )
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="loc"></param>
      /// <param name="value"></param>
      public DetMethod_FPD_PMTVoltageSet( Location loc, Voltage value ) : 
         this(loc)
      {
         // Set through Value so the volts conversion applies, not by writing the raw slot
         // directly.
         this.Value = value;
      }

      /// <summary>
      /// Allows implicit casting of the parameter to the PhysicalQuantityBase type.
      /// </summary>
      /// <param name="param"></param>
      /// <returns></returns>
      public static implicit operator Voltage( DetMethod_FPD_PMTVoltageSet param )
      {
         return param.Value;
      }

      /// <summary>
      /// The typed value of the parameter.
      /// </summary>
      public Voltage Value
      {
         // The raw slot holds the PMT voltage in volts; reading rebuilds a Voltage from it.
         get { return Voltage.FromVolts(this.InnerValue); }
         // Writing stores the Voltage's Volts value as the raw figure.
         set { this.InnerValue = value.Volts; }
      }
   }
}
