using Brimerel.GCMS.GC;
using Brimerel.GCMS.Hermes.Inst;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// PTV hardware serial number param class.
   /// </summary>
   public class PTV_SerialNumber : SerialNumberParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">PTV inlet.</param>
      public PTV_SerialNumber(Location loc)
         :
         base(loc, GroupID.PTV, ParamID.PTV_SerialNumber)
      {
      }
   }

   /// <summary>
   /// PTV hardware firmware version param class.
   /// </summary>
   public class PTV_FirmwareVersion : FirmwareVersionParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">PTV inlet.</param>
      public PTV_FirmwareVersion(Location loc)
         :
         base(loc, GroupID.PTV, ParamID.PTV_FirmwareVersion)
      {
      }
   }

   /// <summary>
   /// PTV carrier gas type param class.
   /// </summary>
   public class PTV_CarrierGasType : CarrierGasTypeParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">PTV inlet.</param>
      public PTV_CarrierGasType(Location loc)
         :
         base(loc, GroupID.PTV, ParamID.PTV_CarrierGasType)
      {
      }
   }

   /// <summary>
   /// PTV carrier mode param class.
   /// </summary>
   public class PTV_CarrierModeStatus : CarrierModeStatusParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">PTV inlet.</param>
      public PTV_CarrierModeStatus(Location loc)
         :
         base(loc, GroupID.PTV, ParamID.PTV_CarrierModeStatus)
      {
      }
   }

   /// <summary>
   /// PTV temperature enable parameter class - status.
   /// </summary>
   public class PTV_TemperatureOn : BooleanParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">PTV inlet.</param>
      public PTV_TemperatureOn(Location loc)
         :
         base(loc, GroupID.PTV, ParamID.PTV_TemperatureOn)
      {
      }
   }

   /// <summary>
   /// PTV temperature setpoint parameter class.
   /// </summary>
   public class PTV_TemperatureSet : TemperatureParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">PTV inlet.</param>
      public PTV_TemperatureSet(Location loc)
         :
         base(loc, GroupID.PTV, ParamID.PTV_TemperatureSet)
      {
      }
   }

   /// <summary>
   /// PTV temperature actual parameter class.
   /// </summary>
   public class PTV_TemperatureAct : TemperatureParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">PTV inlet.</param>
      public PTV_TemperatureAct(Location loc)
         :
         base(loc, GroupID.PTV, ParamID.PTV_TemperatureAct)
      {
      }
   }

   /// <summary>
   /// PTV Manifold temperature actual parameter class.
   /// </summary>
   public class PTV_ManifoldTemperatureAct : TemperatureParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">PTV inlet.</param>
      public PTV_ManifoldTemperatureAct(Location loc)
         :
         base(loc, GroupID.PTV, ParamID.PTV_ManifoldTemperatureAct)
      {
      }
   }

   /// <summary>
   /// PTV pressure enable param class - set status.
   /// </summary>
   public class PTV_PressureOn : BooleanParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">PTV inlet.</param>
      public PTV_PressureOn(Location loc)
         :
         base(loc, GroupID.PTV, ParamID.PTV_PressureOn)
      {
      }
   }

   /// <summary>
   /// PTV pressure setpoint param class.
   /// </summary>
   public class PTV_PressureSet : PressureParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">PTV inlet.</param>
      public PTV_PressureSet(Location loc)
         :
         base(loc, GroupID.PTV, ParamID.PTV_PressureSet)
      {
      }
   }

   /// <summary>
   /// PTV pressure actual param class.
   /// </summary>
   public class PTV_PressureAct : PressureParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">PTV inlet.</param>
      public PTV_PressureAct(Location loc)
         :
         base(loc, GroupID.PTV, ParamID.PTV_PressureAct)
      {
      }
      /// <summary>
      ///     Constructor.
      /// </summary>
      /// <param name="loc">The loc associated to this object.</param>
      public PTV_PressureAct(InletLocation loc)
         :
         this((Location)loc)
      { }
   }

   /// <summary>
   /// PTV Split Flow enable param class - set status.
   /// </summary>
   public class PTV_SplitFlowOn : BooleanParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">PTV inlet.</param>
      public PTV_SplitFlowOn(Location loc)
         :
         base(loc, GroupID.PTV, ParamID.PTV_SplitFlowOn)
      {
      }
   }

   /// <summary>
   /// PTV Split Flow setpoint param class.
   /// </summary>
   public class PTV_SplitFlowSet : FlowParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">PTV inlet.</param>
      public PTV_SplitFlowSet(Location loc)
         :
         base(loc, GroupID.PTV, ParamID.PTV_SplitFlowSet)
      {
      }
   }

   /// <summary>
   /// PTV Split Flow actual param class.
   /// </summary>
   public class PTV_SplitFlowAct : FlowParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">PTV inlet.</param>
      public PTV_SplitFlowAct(Location loc)
         :
         base(loc, GroupID.PTV, ParamID.PTV_SplitFlowAct)
      {
      }
   }

   /// <summary>
   /// PTV Purge Flow enable param class - set status.
   /// </summary>
   public class PTV_PurgeFlowOn : BooleanParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">PTV inlet.</param>
      public PTV_PurgeFlowOn(Location loc)
         :
         base(loc, GroupID.PTV, ParamID.PTV_PurgeFlowOn)
      {
      }
   }

   /// <summary>
   /// PTV Purge Flow setpoint param class.
   /// </summary>
   public class PTV_PurgeFlowSet : FlowParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">PTV inlet.</param>
      public PTV_PurgeFlowSet(Location loc)
         :
         base(loc, GroupID.PTV, ParamID.PTV_PurgeFlowSet)
      {
      }
   }

   /// <summary>
   /// PTV Purge Flow actual param class.
   /// </summary>
   public class PTV_PurgeFlowAct : FlowParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">PTV inlet.</param>
      public PTV_PurgeFlowAct(Location loc)
         :
         base(loc, GroupID.PTV, ParamID.PTV_PurgeFlowAct)
      {
      }
   }

   /// <summary>
   /// PTV Column Flow enable param class - set status.
   /// </summary>
   public class PTV_ColumnFlowOn : BooleanParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">PTV inlet.</param>
      public PTV_ColumnFlowOn(Location loc)
         :
         base(loc, GroupID.PTV, ParamID.PTV_ColumnFlowOn)
      {
      }
   }

   /// <summary>
   /// PTV Column Flow setpoint param class.
   /// </summary>
   public class PTV_ColumnFlowSet : FlowParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">PTV inlet.</param>
      public PTV_ColumnFlowSet(Location loc)
         :
         base(loc, GroupID.PTV, ParamID.PTV_ColumnFlowSet)
      {
      }
   }

   /// <summary>
   /// PTV Column Flow actual param class.
   /// </summary>
   public class PTV_ColumnFlowAct : FlowParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">PTV inlet.</param>
      public PTV_ColumnFlowAct(Location loc)
         :
         base(loc, GroupID.PTV, ParamID.PTV_ColumnFlowAct)
      {
      }
   }
}
