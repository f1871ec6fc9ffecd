using Brimerel.GCMS.GC;
using Brimerel.GCMS.Hermes.Inst;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Oven hardware firmware version param class.
   /// </summary>
   public class Oven_FirmwareVersion : FirmwareVersionParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public Oven_FirmwareVersion()
         :
         base(GroupID.Oven, ParamID.Oven_FirmwareVersion)
      {
      }
   }

   /// <summary>
   /// Oven temperature parameter class.
   /// </summary>
   public class Oven_TemperatureSet : TemperatureParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public Oven_TemperatureSet()
         :
         base(GroupID.Oven, ParamID.Oven_TemperatureSet)
      {
      }
   }

   /// <summary>
   /// Oven temperature enable parameter class.
   /// </summary>
   public class Oven_TemperatureOn : BooleanParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public Oven_TemperatureOn()
         :
         base(GroupID.Oven, ParamID.Oven_TemperatureOn)
      {
      }
   }

   /// <summary>
   /// Oven actual temperature parameter class (read-only).
   /// </summary>
   public class Oven_TemperatureAct : TemperatureParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public Oven_TemperatureAct()
         :
         base(GroupID.Oven, ParamID.Oven_TemperatureAct)
      {
      }
   }

   /// <summary>
   /// Oven actual power level (read-only).
   /// </summary>
   public class Oven_PowerLevelActual : FixedParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public Oven_PowerLevelActual()
         :
         base(GroupID.Oven, ParamID.Oven_PowerLevelActual, (byte)2, 3)
      {
      }
   }

   /// <summary>
   /// Oven flap position param class. Like Oven_PowerLevelActual, it passes (byte)2 and 3 to
   /// FixedParam. It takes no location, because the oven params are addressed by GroupID alone.
   /// </summary>
   public class Oven_FlapPosition : FixedParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public Oven_FlapPosition()
         :
         base(GroupID.Oven, ParamID.Oven_FlapPosition, (byte)2, 3)
      {
      }
   }

   /// <summary>
   /// Main hardware firmware version param class.
   /// </summary>
   public class Main_FirmwareVersion : FirmwareVersionParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public Main_FirmwareVersion()
         :
         base(GroupID.Main, ParamID.Main_FirmwareVersion)
      {
      }
   }
}
