using System;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.Hermes.Inst;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// ECD temperature setpoint param class.
   /// </summary>
   public class ECD_TemperatureSet : TemperatureParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">ECD detector.</param>
      public ECD_TemperatureSet(Location loc)
         :
         base(loc, GroupID.ECD_Front, ParamID.ECD_TemperatureSet)
      {
      }
   }


   /// <summary>
   /// ECD temperature actual param class.
   /// </summary>
   public class ECD_TemperatureAct : TemperatureParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">ECD detector.</param>
      public ECD_TemperatureAct(Location loc)
         :
         base(loc, GroupID.ECD_Front, ParamID.ECD_TemperatureAct)
      {
      }
   }
   /// <summary>
   /// ECD Manifold temperature actual param class.
   /// </summary>
   public class ECD_ManifoldTemperatureAct : TemperatureParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">ECD detector.</param>
      public ECD_ManifoldTemperatureAct(Location loc)
         :
         base(loc, GroupID.ECD_Front, ParamID.ECD_ManifoldTemperatureAct)
      {
      }
   }

   /// <summary>
   /// ECD Makeup Gas Enable status param class - set status.
   /// </summary>
   public class ECD_MakeupFlowOn : BooleanParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">ECD detector.</param>
      public ECD_MakeupFlowOn(Location loc)
         :
         base(loc, GroupID.ECD_Front, ParamID.ECD_MakeupFlowOn)
      {
      }
   }
   /// <summary>
   /// ECD Makeup Gas Flow param class - flow setpoint.
   /// </summary>
   public class ECD_MakeupFlowSet : FlowParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">ECD detector.</param>
      public ECD_MakeupFlowSet(Location loc)
         :
         base(loc, GroupID.ECD_Front, ParamID.ECD_MakeupFlowSet)
      {
      }
   }
   /// <summary>
   /// ECD Makeup Gas Flow actual param class.
   /// </summary>
   public class ECD_MakeupFlowAct : FlowParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">ECD detector.</param>
      public ECD_MakeupFlowAct(Location loc)
         :
         base(loc, GroupID.ECD_Front, ParamID.ECD_MakeupFlowAct)
      {
      }
   }

   /// <summary>
   /// ECD Makeup Gas Type param class - gas type.
   /// </summary>
   public class ECD_MakeupGasType : MakeupGasTypeParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">ECD detector.</param>
      public ECD_MakeupGasType(Location loc)
         :
      //See GroupID StyleCop suppression for explanation.
      base(loc, GroupID.ECD_Front, ParamID.ECD_Gas1_GasType)
      {
      }
   }

   /// <summary>
   /// ECD signal level param class.
   /// </summary>
   public class ECD_SignalLevel : FloatParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="loc">ECD detector.</param>
      public ECD_SignalLevel(Location loc)
         :
         base(loc, GroupID.ECD_Front, ParamID.ECD_SignalLevel)
      {
      }
   }
}
