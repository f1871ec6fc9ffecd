using System.Diagnostics.CodeAnalysis;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.Hermes.Inst.Params;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// The parameter class to use to convert between the <see cref="EventsMethod.Event"/>.EventType and its
   /// byte representation for HMI communication. Can't use starti/starti+1 in a single class
   /// because need to use the class as new instances each array element, so must use param=f(i).
   /// <remarks><para>The enumeration order for this class is crucial because it maps to specific
   /// command groups in the BrimerelSoft application, so do not modify it without a good understanding
   /// of how this and BrimerelSoft are interacting.
   /// </para></remarks>
   /// </summary>
   internal class EventsMethod_EventType : EnumerationParam<EventsMethod_EventType.EventType>
   {
      /// <summary>
      /// The number to multiply each array index (EventIndex) to get the correct increment
      /// </summary>
      private const int Diff = 4;

      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="index"></param>
      [SuppressMessage( "Microsoft.Performance", "CA1804:RemoveUnusedLocals" )]
      public EventsMethod_EventType( int index ) : 
         base(GroupID.Events, (ParamID)((byte)ParamID.Events_EventsStart + index*4 + 1))
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="index"></param>
      /// <param name="value"></param>
      public EventsMethod_EventType( int index, EventType value ) : 
         this(index) 
      {
         // The event type is slot +1 of the event's four-ID block, so event 3 uses EventsStart +
         // 13.
         Value = value;
      }

      /// <summary>
      /// This ordering is very important for indexing valve groups!!
      /// </summary>
      public enum EventType
      {
         /// <summary>
         /// Detector event
         /// </summary>
         DetectorFront = 1,
         /// <summary>
         /// These numbers go to the instrument as they are and select valve groups there, so never
         /// renumber them.
         /// </summary>
         DetectorBack = 2,
         DetectorAuxRight = 4,

         DetectorAuxLeft = 5,

         /// <summary>
         /// External event
         /// </summary>
         External = 8,

         /// <summary>
         /// Aux oven event
         /// </summary>
         ValveOven = 9,

         /// <summary>
         /// First aux carrier event
         /// </summary>
         AuxCarrier1 = 16,

         /// <summary>
         /// Second aux carrier event
         /// </summary>
         AuxCarrier2 = 17,

         /// <summary>
         /// Aux carrier events of the first and second aux carrier module
         /// </summary>
         AuxCarrierModule1 = AuxCarrier1,
         AuxCarrierModule2 = AuxCarrier2,
         
         /// <summary>
         /// Invalid event type.
         /// </summary>
         Invalid = -1
      }

      /// <summary>
      /// True iff this event involves a detector
      /// </summary>
      public bool IsDetectorEvent
      {
         // All four detector positions count; the enum numbers themselves are not contiguous.
         get { return Value == EventType.DetectorFront || Value == EventType.DetectorBack ||
                      Value == EventType.DetectorAuxRight || Value == EventType.DetectorAuxLeft ; }
      }

      /// <summary>
      /// True iff this event is for an external event
      /// </summary>
      public bool IsExternalEvent
      {
         get { return Value == EventType.External; }
      }

      /// <summary>
      /// True iff this event is for an aux. oven event
      /// </summary>
      public bool IsValveOvenEvent
      {
         get { return Value == EventType.ValveOven; }
      }

      /// <summary>
      /// True iff this event is for an aux carrier event
      /// </summary>
      public bool IsAuxCarrierEvent
      {
         get { return Value == EventType.AuxCarrier1 || Value == EventType.AuxCarrier2; }
      }

      /// <summary>
      /// The <see cref="Location"/> object
      /// </summary>
      public Location DetectorLocation
      {
         get 
         { 
            // Only the four detector types map to a position.
            switch (Value)
            {
               case EventType.DetectorFront: return Location.Front;
               case EventType.DetectorBack: return Location.Back;
               case EventType.DetectorAuxRight: return Location.AuxRight;
               case EventType.DetectorAuxLeft: return Location.AuxLeft;
            }

            // Every non-detector type, including Invalid, yields Location.Invalid.
            return Location.Invalid;
         }
      }

      /// <summary>
      /// The aux carrier module of this event
      /// </summary>
      public int AuxCarrierModule
      {
         get 
         { 
            // AuxCarrier1 is module 0 and AuxCarrier2 is module 1.
            switch (Value)
            {
               case EventType.AuxCarrier1: return 0;
               case EventType.AuxCarrier2: return 1;
            }

            // Non-aux-carrier types also return 0, which matches AuxCarrier1. Check
            // IsAuxCarrierEvent before relying on this value.
            return 0;
         }
      }
   }
}
