using System;
using System.Diagnostics.CodeAnalysis;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.Data.PhysicalQuantity;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class that handles converting between the <see cref="EventsMethod.Event"/>.EventValue and its
   /// byte representation for HMI communication. Can't use starti/starti+1 in a single class
   /// because need to use the class as new instances each array element, so must use param=f(i).
   /// </summary>
   internal class EventsMethod_EventValue : IntegerParam
   {
      /// <summary>
      /// The number to multiply each array index (EventAttributesInfoIndex) to get the correct increment
      /// </summary>
      private const int Diff = 4;

      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="index"></param>
      [SuppressMessage( "Microsoft.Performance", "CA1804:RemoveUnusedLocals" )]
      public EventsMethod_EventValue(int index) : 
         base(GroupID.Events, (ParamID)((byte)ParamID.Events_EventsStart + index * 4 + 3), 4)
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="index"></param>
      /// <param name="value"></param>
      public EventsMethod_EventValue( int index, Current value ) : 
         this(index) 
      {
         // The event value is slot +3 of the event's four-ID block and is four bytes wide. One raw
         // integer holds whichever unit the event type uses.
         Current = value;
      }

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="index"></param>
      /// <param name="value"></param>
      public EventsMethod_EventValue( int index, bool value ) : 
         this(index) 
      {
         Enable = value;
      }

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="index"></param>
      /// <param name="value"></param>
      public EventsMethod_EventValue( int index, Pressure value ) : 
         this(index) 
      {
         Pressure = value;
      }

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="index"></param>
      /// <param name="value"></param>
      public EventsMethod_EventValue( int index, VolumeFlow value ) : 
         this(index) 
      {
         Flow = value;
      }

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="index"></param>
      /// <param name="value"></param>
      public EventsMethod_EventValue( int index, TimeSpan value ) : 
         this(index) 
      {
         Duration = value;
      }

      /// <summary>
      /// The typed value of the parameter.
      /// </summary>
      public bool Enable
      {
         // Any nonzero raw value reads as enabled; writing stores exactly 1 or 0.
         get { return Value != 0; }
         set { Value = value ? 1 : 0; }
      }

      /// <summary>
      /// The typed value of the parameter.
      /// </summary>
      public Current Current
      {
         // Raw counts are units of 0.0001 A, so 25 means 2.5 mA. Convert.ToInt32 throws
         // OverflowException outside the int range.
         get { return Current.FromAmps(Value * 0.0001); }
         set { this.Value = Convert.ToInt32(value.Amps * 10000.0); }
      }

      /// <summary>
      /// The typed value of the parameter.
      /// </summary>
      public Pressure Pressure
      {
         // Raw counts are hundredths of a kPa, so 12345 means 123.45 kPa.
         get { return Pressure.FromKPA(Value / 100.0); }
         set { this.Value = Convert.ToInt32(value.KPA * 100.0); }
      }

      /// <summary>
      /// The typed value of the parameter.
      /// </summary>
      public VolumeFlow Flow
      {
         // Raw counts are thousandths of a MilPerMinute unit, so 1500 means 1.5.
         get { return VolumeFlow.FromMilPerMinute(Value / 1000.0); }
         set { this.Value = Convert.ToInt32(value.MilPerMinute * 1000.0); }
      }

      /// <summary>
      /// The typed value of the parameter.
      /// </summary>
      public TimeSpan Duration
      {
         // This uses the same hundredths-of-a-minute scale as EventsMethod_RunTime, so 250 means
         // 2.5 minutes.
         get { return TimeSpan.FromMinutes(Value / 100.0); }
         set { this.Value = Convert.ToInt32(value.TotalMinutes * 100.0); }
      }
   }
}
