using System.Diagnostics.CodeAnalysis;
using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class that handles converting between the <see cref="PressureUnits"/> enum and its
   /// byte representation for HMI communication.
   /// </summary>
   [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
   public class Config_PressureUnits : EnumerationParam<PressureUnits>
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public Config_PressureUnits() : 
         base(GroupID.Config, ParamID.Config_PressureUnits)
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="value"></param>
      public Config_PressureUnits( PressureUnits value ) :
         this()
      {
         // Goes through Value, so the ToByte table below decides the byte that is sent.
         Value = value;
      }
      
      /// <summary>
      /// Mapping to HMI representation
      /// </summary>
      /// <param name="value"></param>
      /// <returns></returns>
      protected override PressureUnits ToEnum(byte value)
      {
         // KO, KK or PSI
         switch (value)
         {
            // The wire bytes are 0 = ATM, 1 = BAR and 2 = PSI. ToByte must use the same table so
            // that units round-trip.
            case 0x00: 
               return PressureUnits.ATM;
            case 0x01:
               return PressureUnits.BAR;
            case 0x02:
               return PressureUnits.PSI;
            // An unknown byte is traced and falls back to BAR.
            default:
               System.Diagnostics.Trace.WriteLine(string.Format("PressureUnitsParam: Invalid value {0}.", value));
               return PressureUnits.BAR;
         }
      }

      /// <summary>
      /// Mapping to HMI representation
      /// </summary>
      /// <param name="units"></param>
      /// <returns></returns>
      protected override byte ToByte(PressureUnits units)
      {
         // KO, KK or PSI
         switch (units)
         {
            case PressureUnits.ATM:
               return 0x00;
            case PressureUnits.BAR:
               return 0x01;
            case PressureUnits.PSI:
               return 0x02;
            // Units outside the table are traced and send 0x01, the BAR byte, which matches the
            // ToEnum fallback.
            default:
               System.Diagnostics.Trace.WriteLine(string.Format("PressureUnitsParam: Invalid pressure units {0}.", units));
               return 0x01;
         }
      }
   }
}
