using Brimerel.GCMS.GC;
using Brimerel.GCMS.Hermes.Inst;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// SSL hardware serial number param class.
   /// </summary>
   public class SSL_SerialNumber : SerialNumberParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">SSL inlet.</param>
      public SSL_SerialNumber(Location loc)
         :
         base(loc, GroupID.SSL, ParamID.SSL_SerialNumber)
      {
      }
   }


   /// <summary>
   /// SSL hardware firmware version param class.
   /// </summary>
   public class SSL_FirmwareVersion : FirmwareVersionParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">SSL inlet.</param>
      public SSL_FirmwareVersion(Location loc)
         :
         base(loc, GroupID.SSL, ParamID.SSL_FirmwareVersion)
      {
      }
   }


   /// <summary>
   /// SSL carrier gas type param class.
   /// </summary>
   public class SSL_CarrierGasType : CarrierGasTypeParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">SSL inlet.</param>
      public SSL_CarrierGasType(Location loc)
         :
         base(loc, GroupID.SSL, ParamID.SSL_CarrierGasType)
      {
      }
   }

   /// <summary>
   /// SSL carrier mode param class.
   /// </summary>
   public class SSL_CarrierModeStatus : CarrierModeStatusParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">SSL inlet.</param>
      public SSL_CarrierModeStatus(Location loc)
         :
         base(loc, GroupID.SSL, ParamID.SSL_CarrierModeStatus)
      {
      }
   }

   /// <summary>
   /// SSL temperature enable parameter class - status.
   /// </summary>
   public class SSL_TemperatureOn : BooleanParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">SSL inlet.</param>
      public SSL_TemperatureOn(Location loc)
         :
         base(loc, GroupID.SSL, ParamID.SSL_TemperatureOn)
      {
      }
   }

   /// <summary>
   /// SSL temperature setpoint parameter class.
   /// </summary>
   public class SSL_TemperatureSet : TemperatureParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">SSL inlet.</param>
      public SSL_TemperatureSet(Location loc)
         :
         base(loc, GroupID.SSL, ParamID.SSL_TemperatureSet)
      {
      }
   }

   /// <summary>
   /// SSL temperature actual parameter class.
   /// </summary>
   public class SSL_TemperatureAct : TemperatureParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">SSL inlet.</param>
      public SSL_TemperatureAct(Location loc)
         :
         base(loc, GroupID.SSL, ParamID.SSL_TemperatureAct)
      {
      }
   }

   /// <summary>
   /// SSL Manifold temperature actual parameter class.
   /// </summary>
   public class SSL_ManifoldTemperatureAct : TemperatureParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">SSL inlet.</param>
      public SSL_ManifoldTemperatureAct(Location loc)
         :
         base(loc, GroupID.SSL, ParamID.SSL_ManifoldTemperatureAct)
      {
      }
   }

   /// <summary>
   /// SSL pressure enable param class - set status.
   /// </summary>
   public class SSL_PressureOn : BooleanParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">SSL inlet.</param>
      public SSL_PressureOn(Location loc)
         :
         base(loc, GroupID.SSL, ParamID.SSL_PressureOn)
      {
      }
   }

   /// <summary>
   /// SSL pressure setpoint param class.
   /// </summary>
   public class SSL_PressureSet : PressureParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">SSL inlet.</param>
      public SSL_PressureSet(Location loc)
         :
         base(loc, GroupID.SSL, ParamID.SSL_PressureSet)
      {
      }
   }

   /// <summary>
   /// SSL pressure actual param class.
   /// </summary>
   public class SSL_PressureAct : PressureParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">SSL inlet.</param>
      public SSL_PressureAct(Location loc)
         :
         base(loc, GroupID.SSL, ParamID.SSL_PressureAct)
      {
      }
      /// <summary>
      ///     Constructor.
      /// </summary>
      /// <param name="loc">The loc associated to this object.</param>
      public SSL_PressureAct(InletLocation loc)
         :
         this((Location)loc)
      { }
   }

   /// <summary>
   /// SSL Split Flow enable param class - set status.
   /// </summary>
   public class SSL_SplitFlowOn : BooleanParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">SSL inlet.</param>
      public SSL_SplitFlowOn(Location loc)
         :
         base(loc, GroupID.SSL, ParamID.SSL_SplitFlowOn)
      {
      }
   }

   /// <summary>
   /// SSL Split Flow setpoint param class.
   /// </summary>
   public class SSL_SplitFlowSet : FlowParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">SSL inlet.</param>
      public SSL_SplitFlowSet(Location loc)
         :
         base(loc, GroupID.SSL, ParamID.SSL_SplitFlowSet)
      {
      }
   }

   /// <summary>
   /// SSL Split Flow actual param class.
   /// </summary>
   public class SSL_SplitFlowAct : FlowParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">SSL inlet.</param>
      public SSL_SplitFlowAct(Location loc)
         :
         base(loc, GroupID.SSL, ParamID.SSL_SplitFlowAct)
      {
      }
   }

   /// <summary>
   /// SSL Purge Flow enable param class - set status.
   /// </summary>
   public class SSL_PurgeFlowOn : BooleanParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">SSL inlet.</param>
      public SSL_PurgeFlowOn(Location loc)
         :
         base(loc, GroupID.SSL, ParamID.SSL_PurgeFlowOn)
      {
      }
   }

   /// <summary>
   /// SSL Purge Flow setpoint param class.
   /// </summary>
   public class SSL_PurgeFlowSet : FlowParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">SSL inlet.</param>
      public SSL_PurgeFlowSet(Location loc)
         :
         base(loc, GroupID.SSL, ParamID.SSL_PurgeFlowSet)
      {
      }
   }

   /// <summary>
   /// SSL Purge Flow actual param class.
   /// </summary>
   public class SSL_PurgeFlowAct : FlowParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">SSL inlet.</param>
      public SSL_PurgeFlowAct(Location loc)
         :
         base(loc, GroupID.SSL, ParamID.SSL_PurgeFlowAct)
      {
      }
   }

   /// <summary>
   /// SSL Column Flow enable param class - set status.
   /// </summary>
   public class SSL_ColumnFlowOn : BooleanParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">SSL inlet.</param>
      public SSL_ColumnFlowOn(Location loc)
         :
         base(loc, GroupID.SSL, ParamID.SSL_ColumnFlowOn)
      {
      }
   }

   /// <summary>
   /// SSL Column Flow setpoint param class.
   /// </summary>
   public class SSL_ColumnFlowSet : FlowParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">SSL inlet.</param>
      public SSL_ColumnFlowSet(Location loc)
         :
         base(loc, GroupID.SSL, ParamID.SSL_ColumnFlowSet)
      {
      }
   }

   /// <summary>
   /// SSL Column Flow actual param class.
   /// </summary>
   public class SSL_ColumnFlowAct : FlowParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">SSL inlet.</param>
      public SSL_ColumnFlowAct(Location loc)
         :
         base(loc, GroupID.SSL, ParamID.SSL_ColumnFlowAct)
      {
      }
   }
}
