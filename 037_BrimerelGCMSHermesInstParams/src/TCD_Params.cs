using Brimerel.GCMS.GC;
using Brimerel.GCMS.Hermes.Inst;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// TCD hardware serial number param class.
   /// </summary>
   public class TCD_SerialNumber : SerialNumberParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">TCD detector.</param>
      public TCD_SerialNumber(Location loc)
         :
         base(loc, GroupID.TCD_Front, ParamID.TCD_SerialNumber)
      {
      }
   }

   /// <summary>
   /// TCD hardware firmware version param class.
   /// </summary>
   public class TCD_FirmwareVersion : FirmwareVersionParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">TCD detector.</param>
      public TCD_FirmwareVersion(Location loc)
         :
         base(loc, GroupID.TCD_Front, ParamID.TCD_FirmwareVersion)
      {
      }
   }

   /// <summary>
   /// TCD temperature enable status param class - status.
   /// </summary>
   public class TCD_TemperatureOn : BooleanParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">TCD detector.</param>
      public TCD_TemperatureOn(Location loc)
         :
         base(loc, GroupID.TCD_Front, ParamID.TCD_TemperatureOn)
      {
      }
   }
   /// <summary>
   /// TCD temperature setpoint param class.
   /// </summary>
   public class TCD_TemperatureSet : TemperatureParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">TCD detector.</param>
      public TCD_TemperatureSet(Location loc)
         :
         base(loc, GroupID.TCD_Front, ParamID.TCD_TemperatureSet)
      {
      }
   }

   /// <summary>
   /// TCD temperature actual param class.
   /// </summary>
   public class TCD_TemperatureAct : TemperatureParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">TCD detector.</param>
      public TCD_TemperatureAct(Location loc)
         :
         base(loc, GroupID.TCD_Front, ParamID.TCD_TemperatureAct)
      {
      }
   }
   /// <summary>
   /// TCD Manifold temperature actual param class.
   /// </summary>
   public class TCD_ManifoldTemperatureAct : TemperatureParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">TCD detector.</param>
      public TCD_ManifoldTemperatureAct(Location loc)
         :
         base(loc, GroupID.TCD_Front, ParamID.TCD_ManifoldTemperatureAct)
      {
      }
   }

   /// <summary>
   /// TCD Reference Gas Enable status param class - set status.
   /// </summary>
   public class TCD_ReferenceFlowOn : BooleanParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">TCD detector.</param>
      public TCD_ReferenceFlowOn(Location loc)
         :
         base(loc, GroupID.TCD_Front, ParamID.TCD_ReferenceFlowOn)
      {
      }
   }
   /// <summary>
   /// TCD Reference Gas Flow param class - flow setpoint.
   /// </summary>
   public class TCD_ReferenceFlowSet : FlowParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">TCD detector.</param>
      public TCD_ReferenceFlowSet(Location loc)
         :
         base(loc, GroupID.TCD_Front, ParamID.TCD_ReferenceFlowSet)
      {
      }
   }
   /// <summary>
   /// TCD Reference Gas Flow actual param class.
   /// </summary>
   public class TCD_ReferenceFlowAct : FlowParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">TCD detector.</param>
      public TCD_ReferenceFlowAct(Location loc)
         :
         base(loc, GroupID.TCD_Front, ParamID.TCD_ReferenceFlowAct)
      {
      }
   }

   /// <summary>
   /// TCD Reference Gas Type param class - gas type.
   /// </summary>
   public class TCD_ReferenceGasType : MakeupGasTypeParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">TCD detector.</param>
      public TCD_ReferenceGasType(Location loc)
         :
      //See GroupID StyleCop suppression for explanation.
      base(loc, GroupID.TCD_Front, ParamID.TCD_Gas1_GasType)
      {
      }
   }

   /// <summary>
   /// TCD signal level param class.
   /// </summary>
   public class TCD_SignalLevel : FloatParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">TCD detector.</param>
      public TCD_SignalLevel(Location loc)
         :
         base(loc, GroupID.TCD_Front, ParamID.TCD_SignalLevel)
      {
      }
   }
}
