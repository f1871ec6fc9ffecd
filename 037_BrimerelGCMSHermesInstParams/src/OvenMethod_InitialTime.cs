using System;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.Hermes.Inst.Params;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class for TimeParam for OvenMethod_InitialTime.
   /// </summary>
   public class OvenMethod_InitialTime : TimeParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public OvenMethod_InitialTime() : 
         base(GroupID.Oven, ParamID.Oven_InitialTime)
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="value"></param>
      public OvenMethod_InitialTime( TimeSpan value ) : 
         this() 
      {
         // Assigned after the chained constructor has bound the Oven group, so the base TimeParam
         // conversion produces the raw value.
         Value = value;
      }
   }
}
