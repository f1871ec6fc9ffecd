using System;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.Hermes.Inst;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// NPD hardware serial number param class.
   /// </summary>
   public class NPD_SerialNumber : SerialNumberParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">NPD detector.</param>
      public NPD_SerialNumber(Location loc)
         :
         base(loc, GroupID.NPD_Front, ParamID.NPD_SerialNumber)
      {
      }
   }

   /// <summary>
   /// NPD hardware firmware version param class.
   /// </summary>
   public class NPD_FirmwareVersion : FirmwareVersionParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">NPD detector.</param>
      public NPD_FirmwareVersion(Location loc)
         :
         base(loc, GroupID.NPD_Front, ParamID.NPD_FirmwareVersion)
      {
      }
   }

   /// <summary>
   /// NPD temperature enable status param class - status.
   /// </summary>
   public class NPD_TemperatureOn : BooleanParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">NPD detector.</param>
      public NPD_TemperatureOn(Location loc)
         :
         base(loc, GroupID.NPD_Front, ParamID.NPD_TemperatureOn)
      {
      }
   }
   /// <summary>
   /// NPD temperature setpoint param class.
   /// </summary>
   public class NPD_TemperatureSet : TemperatureParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">NPD detector.</param>
      public NPD_TemperatureSet(Location loc)
         :
         base(loc, GroupID.NPD_Front, ParamID.NPD_TemperatureSet)
      {
      }
   }

   /// <summary>
   /// NPD temperature actual param class.
   /// </summary>
   public class NPD_TemperatureAct : TemperatureParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">NPD detector.</param>
      public NPD_TemperatureAct(Location loc)
         :
         base(loc, GroupID.NPD_Front, ParamID.NPD_TemperatureAct)
      {
      }
   }
   /// <summary>
   /// NPD Manifold temperature actual param class.
   /// </summary>
   public class NPD_ManifoldTemperatureAct : TemperatureParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">NPD detector.</param>
      public NPD_ManifoldTemperatureAct(Location loc)
         :
         base(loc, GroupID.NPD_Front, ParamID.NPD_ManifoldTemperatureAct)
      {
      }
   }

   /// <summary>
   /// NPD Hydrogen Gas Enable status param class - set status.
   /// </summary>
   public class NPD_HydrogenFlowOn : BooleanParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">NPD detector.</param>
      public NPD_HydrogenFlowOn(Location loc)
         :
         base(loc, GroupID.NPD_Front, ParamID.NPD_HydrogenFlowOn)
      {
      }
   }
   /// <summary>
   /// NPD Hydrogen Gas Flow param class - flow setpoint.
   /// </summary>
   public class NPD_HydrogenFlowSet : FlowParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">NPD detector.</param>
      public NPD_HydrogenFlowSet(Location loc)
         :
         base(loc, GroupID.NPD_Front, ParamID.NPD_HydrogenFlowSet)
      {
      }
   }
   /// <summary>
   /// NPD Hydrogen Gas Flow actual param class.
   /// </summary>
   public class NPD_HydrogenFlowAct : FlowParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">NPD detector.</param>
      public NPD_HydrogenFlowAct(Location loc)
         :
         base(loc, GroupID.NPD_Front, ParamID.NPD_HydrogenFlowAct)
      {
      }
   }

   /// <summary>
   /// NPD Air Gas Enable status param class - set status.
   /// </summary>
   public class NPD_AirFlowOn : BooleanParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">NPD detector.</param>
      public NPD_AirFlowOn(Location loc)
         :
         base(loc, GroupID.NPD_Front, ParamID.NPD_AirFlowOn)
      {
      }
   }
   /// <summary>
   /// NPD Air Gas Flow param class - flow setpoint.
   /// </summary>
   public class NPD_AirFlowSet : FlowParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">NPD detector.</param>
      public NPD_AirFlowSet(Location loc)
         :
         base(loc, GroupID.NPD_Front, ParamID.NPD_AirFlowSet)
      {
      }
   }
   /// <summary>
   /// NPD Air Gas Flow actual param class.
   /// </summary>
   public class NPD_AirFlowAct : FlowParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">NPD detector.</param>
      public NPD_AirFlowAct(Location loc)
         :
         base(loc, GroupID.NPD_Front, ParamID.NPD_AirFlowAct)
      {
      }
   }

   /// <summary>
   /// NPD Makeup Gas Enable status param class - set status.
   /// </summary>
   public class NPD_MakeupFlowOn : BooleanParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">NPD detector.</param>
      public NPD_MakeupFlowOn(Location loc)
         :
         base(loc, GroupID.NPD_Front, ParamID.NPD_MakeupFlowOn)
      {
      }
   }
   /// <summary>
   /// NPD Makeup Gas Flow param class - flow setpoint.
   /// </summary>
   public class NPD_MakeupFlowSet : FlowParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">NPD detector.</param>
      public NPD_MakeupFlowSet(Location loc)
         :
         base(loc, GroupID.NPD_Front, ParamID.NPD_MakeupFlowSet)
      {
      }
   }
   /// <summary>
   /// NPD Makeup Gas Flow actual param class.
   /// </summary>
   public class NPD_MakeupFlowAct : FlowParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">NPD detector.</param>
      public NPD_MakeupFlowAct(Location loc)
         :
         base(loc, GroupID.NPD_Front, ParamID.NPD_MakeupFlowAct)
      {
      }
   }

   /// <summary>
   /// NPD Makeup Gas Type param class - gas type.
   /// </summary>
   public class NPD_MakeupGasType : MakeupGasTypeParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">NPD detector.</param>
      public NPD_MakeupGasType(Location loc)
         :
      //See GroupID StyleCop suppression for explanation.
      base(loc, GroupID.NPD_Front, ParamID.FID_Gas3_GasType)
      {
      }
   }

   /// <summary>
   /// NPD signal level param class.
   /// </summary>
   public class NPD_SignalLevel : FloatParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">NPD detector.</param>
      public NPD_SignalLevel(Location loc)
         :
         base(loc, GroupID.NPD_Front, ParamID.NPD_SignalLevel)
      {
      }
   }
}
