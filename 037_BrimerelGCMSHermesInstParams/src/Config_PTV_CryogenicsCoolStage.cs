using System;
using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Enum mapping for Config_PTV_CryogenicsCoolStage
   /// </summary>
   public class Config_PTV_CryogenicsCoolStage : EnumerationParam<PTVCryoCoolStage>
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public Config_PTV_CryogenicsCoolStage(Location loc) : 
         base(loc, GroupID.Config, ParamID.Config_PTV_CryogenicsCoolStage)
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="location"></param>
      /// <param name="value"></param>
      public Config_PTV_CryogenicsCoolStage( Location location, PTVCryoCoolStage value ) : 
         this(location) 
      {
         // Goes through Value, so the ToByte mapping below decides the byte that is sent.
         Value = value;
      }

      /// <summary>
      /// Converts the byte into an enum
      /// </summary>
      /// <param name="value"></param>
      /// <returns></returns>
      protected override PTVCryoCoolStage ToEnum(byte value)
      {
         // Only bytes 0x01 and 0x02 are recognized. Any other byte is traced and reads as
         // CoolDown.
         switch (value)
         {
            case 0x01: return PTVCryoCoolStage.CoolDown;
            case 0x02: return PTVCryoCoolStage.CryoCool;
            default:
               System.Diagnostics.Trace.WriteLine(
                  string.Format("Config_PTV_CryogenicsCoolStage: Unknown PTV cryo cool stage {0}", value));
               return PTVCryoCoolStage.CoolDown;
         }
      }

      /// <summary>
      /// Converts the enum into a byte
      /// </summary>
      /// <param name="value"></param>
      /// <returns></returns>
      protected override byte ToByte(PTVCryoCoolStage value)
      {
         // This must mirror ToEnum so that a stage round-trips.
         switch (value)
         {
            case PTVCryoCoolStage.CoolDown: return 0x01;
            case PTVCryoCoolStage.CryoCool: return 0x02;
            default:
               // An unrecognized enum value is traced and sends 0x01, the CoolDown byte.
               System.Diagnostics.Trace.WriteLine(
                  string.Format("Config_PTV_CryogenicsCoolStage: Unknown PTV cryo cool stage {0:X2}", (int)value));
               return 0x01;
         }
      }
   }
}
