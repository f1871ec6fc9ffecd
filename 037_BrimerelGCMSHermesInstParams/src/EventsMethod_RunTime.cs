using System;
using System.Diagnostics.CodeAnalysis;
using Brimerel.GCMS.Data.PhysicalQuantity;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.Hermes.Inst.Params;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class that handles converting between the <see cref="EventsMethod.Event"/>.RunTime and its
   /// byte representation for HMI communication. Can't use starti/starti+1 in a single class
   /// because need to use the class as new instances each array element, so must use param=f(i).
   /// </summary>
   internal class EventsMethod_RunTime : IntegerParam
   {
      /// <summary>
      /// Size of param in bytes
      /// </summary>
      private const byte Size = 3;

      /// <summary>
      /// The number to multiply each array index (EventIndex) to get the correct increment
      /// </summary>
      private const int Diff = 4;

      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="index"></param>
      [SuppressMessage( "Microsoft.Performance", "CA1804:RemoveUnusedLocals" )]
      public EventsMethod_RunTime(int index) : 
         base(GroupID.Events, (ParamID)((byte)ParamID.Events_EventsStart + index * 4), Size)
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="index"></param>
      /// <param name="isPrepRun"></param>
      public EventsMethod_RunTime(int index, bool isPrepRun) : 
         this(index) 
      {
         // A prep-run flag is stored in place of a time. Writing false stores 0, which reads back
         // as a run time of zero.
         IsPrepRun = isPrepRun;
      }

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="index"></param>
      /// <param name="value"></param>
      public EventsMethod_RunTime(int index, TimeSpan value) : 
         this(index) 
      {
         // The run time is slot +0 of the event's four-ID block (EventsStart + index*4) and is
         // three bytes wide.
         Value = value;
      }

      /// <summary>
      /// Is this a prep run time?
      /// </summary>
      public bool IsPrepRun
      {
         // 0x00FFFFFF is the largest three-byte value, so it marks a prep run rather than a time.
         get { return this.InnerValue == 0x00FFFFFF; }
         set { InnerValue = value ? 0x00FFFFFF : 0; }
      }

      /// <summary>
      /// The typed value of the parameter.
      /// </summary>
      public TimeSpan Value
      {
         // Raw counts are hundredths of a minute, so 150 means 1.5 min. Convert.ToInt32 rounds
         // halves to even.
         get { return TimeSpan.FromMinutes(this.InnerValue / 100.0); }
         set { this.InnerValue = Convert.ToInt32(value.TotalMinutes * 100.0); }
      }
   }
}
