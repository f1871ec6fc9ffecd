using Brimerel.GCMS.GC;
using Brimerel.GCMS.Hermes.Inst;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// FPD hardware serial number param class.
   /// </summary>
   public class FPD_SerialNumber : SerialNumberParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">FPD detector.</param>
      public FPD_SerialNumber(Location loc)
         :
         base(loc, GroupID.FPD_Front, ParamID.FPD_SerialNumber)
      {
      }
   }

   /// <summary>
   /// FPD hardware firmware version param class.
   /// </summary>
   public class FPD_FirmwareVersion : FirmwareVersionParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">FPD detector.</param>
      public FPD_FirmwareVersion(Location loc)
         :
         base(loc, GroupID.FPD_Front, ParamID.FPD_FirmwareVersion)
      {
      }
   }

   /// <summary>
   /// FPD temperature enable status param class - status.
   /// </summary>
   public class FPD_BaseTemperatureOn : BooleanParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">FPD detector.</param>
      public FPD_BaseTemperatureOn(Location loc)
         :
         base(loc, GroupID.FPD_Front, ParamID.FPD_BaseTemperatureOn)
      {
      }
   }
   /// <summary>
   /// FPD temperature setpoint param class.
   /// </summary>
   public class FPD_BaseTemperatureSet : TemperatureParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">FPD detector.</param>
      public FPD_BaseTemperatureSet(Location loc)
         :
         base(loc, GroupID.FPD_Front, ParamID.FPD_BaseTemperatureSet)
      {
      }
   }

   /// <summary>
   /// FPD temperature actual param class.
   /// </summary>
   public class FPD_BaseTemperatureAct : TemperatureParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">FPD detector.</param>
      public FPD_BaseTemperatureAct(Location loc)
         :
         base(loc, GroupID.FPD_Front, ParamID.FPD_BaseTemperatureAct)
      {
      }
   }
   /// <summary>
   /// FPD Manifold temperature actual param class.
   /// </summary>
   public class FPD_ManifoldTemperatureAct : TemperatureParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">FPD detector.</param>
      public FPD_ManifoldTemperatureAct(Location loc)
         :
         base(loc, GroupID.FPD_Front, ParamID.FPD_ManifoldTemperatureAct)
      {
      }
   }
   /// <summary>
   /// FPD cell temperature enable status param class - status.
   /// </summary>
   public class FPD_CellTemperatureOn : BooleanParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">FPD detector.</param>
      public FPD_CellTemperatureOn(Location loc)
         :
         base(loc, GroupID.FPD_Front, ParamID.FPD_CellTemperatureOn)
      {
      }
   }
   /// <summary>
   /// FPD cell temperature setpoint param class.
   /// </summary>
   public class FPD_CellTemperatureSet : TemperatureParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">FPD detector.</param>
      public FPD_CellTemperatureSet(Location loc)
         :
         base(loc, GroupID.FPD_Front, ParamID.FPD_CellTemperatureSet)
      {
      }
   }

   /// <summary>
   /// FPD cell temperature actual param class.
   /// </summary>
   public class FPD_CellTemperatureAct : TemperatureParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">FPD detector.</param>
      public FPD_CellTemperatureAct(Location loc)
         :
         base(loc, GroupID.FPD_Front, ParamID.FPD_CellTemperatureAct)
      {
      }
   }

   /// <summary>
   /// FPD Hydrogen Gas Enable status param class - set status.
   /// </summary>
   public class FPD_HydrogenFlowOn : BooleanParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">FPD detector.</param>
      public FPD_HydrogenFlowOn(Location loc)
         :
         base(loc, GroupID.FPD_Front, ParamID.FPD_HydrogenFlowOn)
      {
      }
   }
   /// <summary>
   /// FPD Hydrogen Gas Flow param class - flow setpoint.
   /// </summary>
   public class FPD_HydrogenFlowSet : FlowParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">FPD detector.</param>
      public FPD_HydrogenFlowSet(Location loc)
         :
         base(loc, GroupID.FPD_Front, ParamID.FPD_HydrogenFlowSet)
      {
      }
   }
   /// <summary>
   /// FPD Hydrogen Gas Flow actual param class.
   /// </summary>
   public class FPD_HydrogenFlowAct : FlowParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">FPD detector.</param>
      public FPD_HydrogenFlowAct(Location loc)
         :
         base(loc, GroupID.FPD_Front, ParamID.FPD_HydrogenFlowAct)
      {
      }
   }

   /// <summary>
   /// FPD Air Gas Enable status param class - set status.
   /// </summary>
   public class FPD_AirFlowOn : BooleanParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">FPD detector.</param>
      public FPD_AirFlowOn(Location loc)
         :
         base(loc, GroupID.FPD_Front, ParamID.FPD_AirFlowOn)
      {
      }
   }
   /// <summary>
   /// FPD Air Gas Flow param class - flow setpoint.
   /// </summary>
   public class FPD_AirFlowSet : FlowParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">FPD detector.</param>
      public FPD_AirFlowSet(Location loc)
         :
         base(loc, GroupID.FPD_Front, ParamID.FPD_AirFlowSet)
      {
      }
   }
   /// <summary>
   /// FPD Air Gas Flow actual param class.
   /// </summary>
   public class FPD_AirFlowAct : FlowParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">FPD detector.</param>
      public FPD_AirFlowAct(Location loc)
         :
         base(loc, GroupID.FPD_Front, ParamID.FPD_AirFlowAct)
      {
      }
   }

   /// <summary>
   /// FPD signal level param class.
   /// </summary>
   public class FPD_SignalLevel : FloatParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">FPD detector.</param>
      public FPD_SignalLevel(Location loc)
         :
         base(loc, GroupID.FPD_Front, ParamID.FPD_SignalLevel)
      {
      }
   }

   /// <summary>
   /// FPD Flame Ignition param class - set status.
   /// </summary>
   public class FPD_FlameOn : BooleanParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">FPD detector.</param>
      public FPD_FlameOn(Location loc)
         :
         base(loc, GroupID.FPD_Front, ParamID.FPD_FlameOn)
      {
      }
   }
}
